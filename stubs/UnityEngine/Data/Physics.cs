// Stand-in for Unity's physics types (Rigidbody, colliders, wheel colliders, joints, Collision,
// RaycastHit, Physics): data only, no physics simulation. Values are kept; forces change the
// velocity they would give at once; nothing moves. Collisions and triggers are delivered by the
// host through SendMessage("OnCollisionEnter", new Collision(...)) and the like. Rays are tested
// against the scene's active box colliders.
using System;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    public enum CollisionDetectionMode
    {
        Discrete = 0,
        Continuous = 1,
        ContinuousDynamic = 2
    }

    public class Rigidbody : Component
    {
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool isKinematic { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        /// <summary>Changes the velocity by what the force gives over one physics step (or at
        /// once for Impulse and VelocityChange). A kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
                case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        /// <summary>The linear part only: there is no inertia tensor to turn the torque into spin.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
        }

        /// <summary>Pushes away from the explosion, fading linearly to nothing at the radius.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Vector3 away = worldCenterOfMass - explosionPosition;
            float distance = away.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = distance > 0f ? away / distance : Vector3.up;
            AddForce(direction * (explosionForce * scale), ForceMode.Force);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>Where along the ray (in its units) it enters the box placed by the transform;
        /// false when it misses or starts inside, as Unity's rays do not hit such a collider.</summary>
        internal bool Enter(Ray ray, out float distance)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float half = Math.Abs(size[i]) / 2f;
                if (d[i] == 0f)
                {
                    if (Math.Abs(o[i]) > half)
                        near = float.PositiveInfinity;
                    continue;
                }
                float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near >= 0f && near <= far;
        }
    }

    public class MeshCollider : Collider
    {
    }

    public class WheelCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public Vector3 center { get; set; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float steerAngle { get; set; }
        /// <summary>The pose of a wheel in the air: suspension fully extended, turned by the
        /// steer angle, not spinning.</summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center) - transform.up * suspensionDistance;
            quat = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f);
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
    }

    /// <summary>A point where two colliders touch; thisCollider is the collider of the object the
    /// message went to (a child collider of its rigidbody, say).</summary>
    public struct ContactPoint
    {
        public ContactPoint(Collider thisCollider)
        {
            this.thisCollider = thisCollider;
        }

        public Collider thisCollider { get; private set; }
    }

    /// <summary>What OnCollisionEnter receives. The constructor is the host's (not Unity's) way
    /// to deliver a collision with the other collider, the relative velocity and the contacts.
    /// As in Unity, the host sends it to the rigidbody's GameObject, not to a child collider's.</summary>
    public class Collision
    {
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        public Collider collider { get; private set; }
        public Vector3 relativeVelocity { get; private set; }
        public ContactPoint[] contacts { get; private set; }

        public Rigidbody rigidbody
        {
            get { return collider ? collider.GetComponentInParent<Rigidbody>() : null; }
        }

        public GameObject gameObject
        {
            get { return rigidbody ? rigidbody.gameObject : collider ? collider.gameObject : null; }
        }

        public Transform transform
        {
            get { GameObject go = gameObject; return go ? go.transform : null; }
        }
    }

    /// <summary>A ray hits the nearest enabled box collider on an active object (triggers too, as
    /// Unity's queriesHitTriggers is on by default) within the distance; other colliders are not hit.</summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, float.PositiveInfinity);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float distance;
            foreach (BoxCollider box in Object.FindObjectsOfType<BoxCollider>())
                if (box.enabled && box.Enter(ray, out distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    hitInfo = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance, collider = box };
                    found = true;
                }
            return found;
        }
    }

    public enum ConfigurableJointMotion
    {
        Locked = 0,
        Limited = 1,
        Free = 2
    }

    public enum JointProjectionMode
    {
        None = 0,
        PositionAndRotation = 1
    }

    public struct JointLimits
    {
        public float min { get; set; }
        public float max { get; set; }
        public float bounciness { get; set; }
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    /// <summary>Adding a joint adds the Rigidbody it needs, as in Unity. Breaking is the host's
    /// to deliver (SendMessage("OnJointBreak", force)).</summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public bool enableCollision { get; set; }
        public float breakForce { get; set; } = float.PositiveInfinity;
        public bool enablePreprocessing { get; set; } = true;
    }

    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
        public bool useSpring { get; set; }
        public JointSpring spring { get; set; }
    }

    public class FixedJoint : Joint
    {
    }

    public class ConfigurableJoint : Joint
    {
        public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
        public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
        public JointProjectionMode projectionMode { get; set; }
        public float projectionDistance { get; set; } = 0.1f;
    }
}
