/*
 * Tracks the health of one breakable car part, saves it in FPlayerPrefs under the car name plus
 * the part name, and shares it over Photon. SetDetachPart makes a hidden clone with no mesh that
 * carries a HingeJoint to the chassis. When the part is damaged, the clone is shown on its hinge,
 * the original is hidden, and the damaged model follows the clone's pose. TakeDamage turns
 * collisions into health loss with a one-second cooldown. It and OnJointBreak rely on the root
 * components cached by Start or SetDetachablePartHealth.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

public class DetachablePart : Photon.MonoBehaviour
{
    /// <summary>
    /// Values match ProtectiveCarcass.CarcassType by integer; None (5) has no counterpart there, so
    /// a part set to None never receives a carcass.
    /// </summary>
    public enum CarcassType
    {
        Front = 1,
        Back = 2,
        Right = 3,
        Left = 4,
        None = 5
    }

    Transform tr;

    [HideInInspector]
    public Rigidbody rb;

    [HideInInspector]
    public Rigidbody parentBody;

    [HideInInspector]
    public Rigidbody chassis;

    [NonSerialized]
    public HingeJoint hinge;

    Vector3 BasePos;
    Quaternion BaseRot;
    Vector3 initialAnchor;

    [NonSerialized]
    public Vector3 displacedAnchor;

    PartJoint chosenJoint;

    /// <summary>
    /// Drag and angularDrag are copied onto the Rigidbody that SetDetachPart adds.
    /// </summary>
    public float drag;

    public float angularDrag = 0.05f;

    public float breakForce = 25f;

    /// <summary>
    /// Local position at the moment SetDetachPart ran, used to place the hinge's connected anchor.
    /// </summary>
    [NonSerialized]
    public Vector3 initialPos;

    /// <summary>
    /// Candidate hinges; SetDetachPart picks one at random, so the array needs at least one entry.
    /// </summary>
    public PartJoint[] joints;

    /// <summary>
    /// baseGameObject is the intact model and destroyedGameObject the damaged one; a part without a
    /// damaged model skips the hinged stage and is replaced by loose debris when destroyed.
    /// </summary>
    public GameObject baseGameObject;
    public GameObject destroyedGameObject;

    public int maxHealth = 100;
    public int currentHealth;
    /// <summary>
    /// Seconds after a counted hit during which further hits are ignored; FixedUpdate runs hitTime
    /// back down to zero.
    /// </summary>
    float collisionTimeGap = 1f;

    [HideInInspector]
    public string condition = "Normal";

    public bool detached;

    float hitTime;

    public ShatterPart glass;

    /// <summary>
    /// Assigned by ProtectiveCarcass; while it is active, TakeDamage ignores hits.
    /// </summary>
    [HideInInspector]
    public GameObject protectiveCarcass;

    [HideInInspector]
    public CarcassType protectiveCarcassType;

    /// <summary>
    /// The clone made by CreateDuplicate; on that clone, parentDuplicateGO points back to the part
    /// it was copied from.
    /// </summary>
    [HideInInspector]
    public GameObject duplicateGO;

    [HideInInspector]
    public DetachablePart parentDuplicateGO;
    Transform trRoot;
    CarUpgrade carUpgrade;
    PhotonView photonView;
    VehicleDamage vd;


    /// <summary>
    /// Caches components from the vehicle's root, which TakeDamage and the destroy and repair
    /// routines read.
    /// </summary>
    void Start()
    {
        trRoot = transform.root;
        carUpgrade = trRoot.GetComponent<CarUpgrade>();
        photonView = trRoot.GetComponent<PhotonView>();
        vd = trRoot.GetComponent<VehicleDamage>();
        chassis = trRoot.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Loads saved health for this part, defaulting to maxHealth. It first fills any root lookup
    /// still missing, so it works even if called before Start. Online, only the owning client reads
    /// the save, so other clients keep their current value.
    /// </summary>
    public void SetDetachablePartHealth()
    {
        if (trRoot == null) {
            trRoot = transform.root;
        }
        if (carUpgrade == null)
        {
            carUpgrade = trRoot.GetComponent<CarUpgrade>();
        }
        if (photonView == null)
        {
            photonView = trRoot.GetComponent<PhotonView>();
        }
        if (vd == null)
        {
            vd = trRoot.GetComponent<VehicleDamage>();
        }
        if (chassis == null)
        {
            chassis = trRoot.GetComponent<Rigidbody>();
        }
        if (PhotonNetwork.connected)
        {
            if (trRoot.GetComponent<PhotonView>().isMine)
                currentHealth = FPlayerPrefs.GetInt(carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name, maxHealth);
        }
        else
        {
            currentHealth = FPlayerPrefs.GetInt(carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name, maxHealth);
        }
        Debug.Log("Установка detachable part по playerprefs key: " + carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name + " value: " + currentHealth);
    }

    public void SetDetachPart()
    {
        if (!gameObject || !transform)
            return;
        tr = transform;
        initialPos = tr.localPosition;
        Destroy(GetComponent<FixedJoint>());
        rb = gameObject.AddComponent<Rigidbody>();
        if (!rb)
            return;
        rb.mass = 1;
        rb.drag = drag;
        rb.angularDrag = angularDrag;
        rb.velocity = chassis.GetPointVelocity(tr.localPosition);
        rb.angularVelocity = chassis.angularVelocity;

        PartJoint tempJoint = joints[UnityEngine.Random.Range(0, joints.Length)];
        initialAnchor = tempJoint.hingeAnchor;
        displacedAnchor = initialAnchor;

        hinge = gameObject.AddComponent<HingeJoint>();
        hinge.connectedBody = chassis;
        hinge.anchor = tempJoint.hingeAnchor;
        hinge.axis = tempJoint.hingeAxis;
        // The connected anchor is set by hand, offset from the part's resting local position;
        // autoConfigureConnectedAnchor is switched off below so Unity keeps this value.
        hinge.connectedAnchor = initialPos + tempJoint.hingeAnchor;
        hinge.enableCollision = false;
        hinge.useLimits = tempJoint.useLimits;
        hinge.breakForce = 1000f;

        JointLimits limits = new JointLimits();
        limits.min = tempJoint.minLimit;
        limits.max = tempJoint.maxLimit;
        limits.bounciness = tempJoint.bounciness;
        hinge.limits = limits;

        hinge.useSpring = tempJoint.useSpring;

        JointSpring spring = new JointSpring();
        spring.targetPosition = tempJoint.springTargetPosition;
        spring.spring = tempJoint.springForce;
        spring.damper = tempJoint.springDamper;
        hinge.spring = spring;
        hinge.autoConfigureConnectedAnchor = false;
        // Create duplicate
        CreateDuplicate();
        Destroy(hinge);

        Destroy(rb);


        // Any loss of health hides the glass; if the glass has no renderer yet, SetShatterPart
        // sets one up first.
        if (currentHealth < maxHealth || currentHealth <= 0)
        {
            if (glass)
            {
                if (glass.rend)
                {
                    glass.rend.enabled = false;
                }
                else
                {
                    glass.SetShatterPart();
                    glass.rend.enabled = false;
                }
            }
        }

        // A partly damaged part goes straight to the hinged stage. A destroyed one, such as a
        // saved health of 0, is hidden without spawning debris.
        if (currentHealth < maxHealth && currentHealth > 0)
        {
            detachablePartDamaged();
        }
        else if (currentHealth <= 0)
        {
            baseGameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clones this object under the same parent, inactive, then strips its renderer, mesh filter
    /// and every child. The name is reset because Instantiate appends "(Clone)", and both the save
    /// key and the RPC use the name.
    /// </summary>
    void CreateDuplicate()
    {
        duplicateGO = Instantiate(gameObject, gameObject.transform.position, gameObject.transform.rotation, gameObject.transform.parent);
        duplicateGO.name = gameObject.name;
        duplicateGO.GetComponent<DetachablePart>().parentDuplicateGO = GetComponent<DetachablePart>();
        duplicateGO.SetActive(false);
        Destroy(duplicateGO.GetComponent<Renderer>());
        Destroy(duplicateGO.GetComponent<MeshFilter>());

        foreach (Transform t in duplicateGO.GetComponentsInChildren<Transform>())
        {
            if (!duplicateGO.transform.Equals(t))
            {
                Destroy(t.gameObject);
            }
        }
    }

   

    /// <summary>
    /// Returns early for the clone while it still hangs on its hinge, for destroyed parts, for
    /// parts owned by another client and for parts behind an active carcass.
    /// </summary>
    public void TakeDamage(Collision col = null, int Damage = 0)
    {
        //Определение получения повреждения деталью. Сравнивается время между столкновениями и величина получаемого импульса.
        if (GetComponent<HingeJoint>() || condition == "Destroyed")
            return;
        if (PhotonNetwork.connected && !photonView.isMine) {
            return;
        }

        if (protectiveCarcass && protectiveCarcass.GetActive())
        {
            return;
        }

        if (col != null)
        {
            // Damage is a tenth of the squared impact speed, truncated. A 15 m/s hit gives 225 /
            // 10 = 22, while anything under about 10.5 m/s gives 10 or less and is ignored below.
            Damage = (int)(col.relativeVelocity.sqrMagnitude) / 10;
        }

        // hitTime is zero only once FixedUpdate has run through a full collisionTimeGap since the
        // last counted hit.
        if (hitTime == 0 && Damage > 10)
        {
            hitTime = collisionTimeGap;

            currentHealth -= Damage;

            if (glass)
            {
                if (!glass.shattered)
                {
                    glass.Shatter();
                }
            }

            if (currentHealth <= 0)
            {
                detachablePartDestroyed();
            }
            else if ((currentHealth * 100 / maxHealth) < 90 && !detached && destroyedGameObject)
            {
                detachablePartDamaged();
            }

            // Online, the owner reports the loss and broadcasts the new health to every client,
            // itself included; offline, the loss is only reported.
            if (PhotonNetwork.connected && photonView.isMine)
            {
                vd.VehicleDamaged(Damage);
                photonView.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, gameObject.name, currentHealth, false);
            }
            if (!PhotonNetwork.connected)
            {
                vd.VehicleDamaged(Damage);
            }
        }
    }

    /// <summary>
    /// Replaces the part with a loose copy of its damaged model, or of the base model if there is
    /// none. The copy gets a 20 kg body and a box collider and is removed after 5 seconds; the part
    /// is then hidden and marked Destroyed.
    /// </summary>
    void detachablePartDestroyed()
    {
        GameObject go;
        Rigidbody rb2 = null;
        if (destroyedGameObject)
        {
            go = Instantiate(destroyedGameObject, transform.position, transform.rotation);
            go.transform.localScale = destroyedGameObject.transform.lossyScale;
            destroyedGameObject.SetActive(false);
            if (go)
            {
                rb2 = go.AddComponent<Rigidbody>();
            }
            // SetDetachPart runs when rb is missing so that rb exists for the lines below. Destroy
            // only takes effect at the end of the frame, so rb's velocity can still be read here.
            if (!rb)
            {
                SetDetachPart();
            }
            if (rb2)
            {
                rb2.velocity += rb.velocity;
            }
            if(rb2)
            {
                rb2.angularVelocity += rb.angularVelocity;
            }
        }
        else
        {
            go = Instantiate(baseGameObject, transform.position, transform.rotation);
            go.transform.localScale = baseGameObject.transform.lossyScale;
            rb2 = go.AddComponent<Rigidbody>();
        }

        go.layer = 0;
        rb2.mass = 20;
        rb2.interpolation = RigidbodyInterpolation.Interpolate;

        go.AddComponent<BoxCollider>();
        go.AddComponent<DestroyObjectAfterSpawn>().TimeDestroy = 5f;

        baseGameObject.SetActive(false);
        gameObject.SetActive(false);

        condition = "Destroyed";

        // Tutorial runs neither save nor broadcast the loss.
        if (photonView.isMine && !PlayerData.isTutorial)
        {
            FPlayerPrefs.SetInt(carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name, currentHealth);
            photonView.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, this.gameObject.name, currentHealth, false);
        }
    }

    /// <summary>
    /// Swaps the base model for the damaged one and shows the hinged duplicate in place of this
    /// object. Passing true leaves the duplicate hidden. A part with no damaged model keeps its
    /// base model, as TakeDamage leaves it.
    /// </summary>
    public void detachablePartDamaged(bool destroyDuplicateGO = false)
    {
        if (!destroyedGameObject)
            return;
        baseGameObject.SetActive(false);
        destroyedGameObject.SetActive(true);
        if (!destroyDuplicateGO && duplicateGO)
        {
            duplicateGO.SetActive(true);
            duplicateGO.GetComponent<DetachablePart>().detached = true;
            duplicateGO.GetComponent<DetachablePart>().maxHealth = currentHealth;
            duplicateGO.name = gameObject.name;
        }
        gameObject.SetActive(false);
        condition = "Damaged";
        carUpgrade.setColor();
        if (photonView.isMine && !PlayerData.isTutorial)
        {
            FPlayerPrefs.SetInt(trRoot.GetComponent<CarUpgrade>().carName + "_DetachablePartHealth_" + gameObject.name, currentHealth);
        }
    }

    /// <summary>
    /// Restores full health and the intact model and discards the clone. When a damaged model
    /// exists, SetDetachPart builds a fresh clone for the next damage. Nothing is saved in the
    /// tutorial or when isSave is false. Online, only the owner saves; in the Garage scene the
    /// value is written regardless of connection.
    /// </summary>
    public void Repair(bool isSave = true)
    {
        baseGameObject.SetActive(true);
        currentHealth = maxHealth;
        gameObject.SetActive(true);
        Destroy(duplicateGO);
        if (destroyedGameObject)
        {
            destroyedGameObject.SetActive(false);
            SetDetachPart();
        }
        if (glass)
        {
            glass.Repair();
        }

        condition = "Normal";
        if (!PlayerData.isTutorial && isSave)
        {
            if (PhotonNetwork.connected)
            {
                if (photonView.isMine)
                {
                    FPlayerPrefs.SetInt(carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name, maxHealth);
                }
            }
            else
            {
                FPlayerPrefs.SetInt(carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name, maxHealth);
                Debug.Log("восстановление машины, запись в playerprefs key: " + carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name + " value: " + maxHealth);
            }
            if (SceneManager.GetActiveScene().name == "Garage")
            {
                FPlayerPrefs.SetInt(carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name, maxHealth);
                Debug.Log("восстановление машины, запись в playerprefs key: " + carUpgrade.carName + "_DetachablePartHealth_" + gameObject.name + " value: " + maxHealth);
            }
        }
    }
    
    public float timerForUpdate;

    /// <summary>
    /// About once a second, a detached clone whose hinge is gone is unparented together with the
    /// damaged model so both fall free of the car. Every frame, a detached clone moves the damaged
    /// model to its own pose, because the clone has no renderer of its own.
    /// </summary>
    void Update()
    {
        if (timerForUpdate > 1f)
        {
            timerForUpdate = 0;
            if (detached && !GetComponent<HingeJoint>())
            {
                if (destroyedGameObject.transform.parent != null)
                {
                    destroyedGameObject.transform.parent = null;
                }
                if (transform.parent != null)
                {
                    transform.parent = null;
                }
            }
        }
        else
        {
            timerForUpdate += Time.deltaTime;
        }
        if (detached)
        {
            destroyedGameObject.transform.position = transform.position;
            destroyedGameObject.transform.rotation = transform.rotation;
        }
    }

    /// <summary>
    /// Counts the hit cooldown down in physics steps, clamped at zero so the exact zero test in
    /// TakeDamage can pass.
    /// </summary>
    void FixedUpdate()
    {
        hitTime = Mathf.Max(0, hitTime - Time.fixedDeltaTime);
    }

    /// <summary>
    /// Editor view of every joint: a red 0.2 m line along the hinge axis and a small sphere at the
    /// anchor, both converted from the part's local space.
    /// </summary>
    void OnDrawGizmosSelected()
    {

        if (!tr)
        {
            tr = transform;
        }

        if (joints.Length > 0)
        {
            Gizmos.color = Color.red;

            foreach (PartJoint joint in joints)
            {
                Gizmos.DrawRay(tr.TransformPoint(joint.hingeAnchor), tr.TransformDirection(joint.hingeAxis).normalized * 0.2f);
                Gizmos.DrawWireSphere(tr.TransformPoint(joint.hingeAnchor), 0.02f);
            }

        }

    }

    /// <summary>
    /// Applies a health value received from the network. Full health repairs a part that is not
    /// Normal. Partial health shows the damaged stage, first building the clone through
    /// SetDetachPart when isStartGame is true.
    /// </summary>
    public void SynchronizeDetachablePart(int _currentHealth, bool isStartGame)
    {
        if (_currentHealth == maxHealth && condition != "Normal")
        {
            Repair();
        }
        else if (_currentHealth < maxHealth && _currentHealth > 0)
        {
            if (isStartGame)
            {
                SetDetachPart();
            }
            detachablePartDamaged();
        }
        // The owner's TakeDamage and destroy routine both send a loss, so a part already lost is
        // left as it is.
        else if (_currentHealth <= 0 && condition != "Destroyed")
        {
            // At game start, a lost part is simply hidden. Later, a part with a damaged model
            // loses its clone's hinge so the clone falls off, and one without a damaged model
            // spawns debris.
            if (isStartGame)
            {                
                baseGameObject.SetActive(false);
                gameObject.SetActive(false);
                condition = "Destroyed";
            }
            else if (destroyedGameObject)
            {
                if (duplicateGO && duplicateGO.GetComponent<HingeJoint>())
                {
                    Destroy(duplicateGO.GetComponent<HingeJoint>());
                }
            }
            else
            {
                detachablePartDestroyed();
            }
        }
    }

    /// <summary>
    /// Unity calls this when the hinge breaks. Only the clone has a parentDuplicateGO, so the
    /// original returns at once. The clone marks itself and the original Destroyed, saves and
    /// broadcasts zero health, then unparents itself and the damaged model. The clone is destroyed
    /// and the model deactivated after 10 seconds.
    /// </summary>
    void OnJointBreak(float breakForce)
    {
        if(parentDuplicateGO == null)
        {
            return;
        }
        currentHealth = 0;
        if (photonView.isMine && !PlayerData.isTutorial)
        {
            FPlayerPrefs.SetInt(carUpgrade.carName + "_DetachablePartHealth_" + this.gameObject.name, currentHealth);
        }
        condition = "Destroyed";
        parentDuplicateGO.condition = "Destroyed";
        vd.VehicleDamaged(currentHealth);
        photonView.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, this.gameObject.name, currentHealth, false);

        transform.parent = null;
        gameObject.AddComponent<DestroyObjectAfterSpawn>().TimeDestroy = 10f;
        destroyedGameObject.AddComponent<DeactivateGO>().TimeDeactivate = 10f;
        destroyedGameObject.transform.parent = null;

    }

}

/// <summary>
/// Inspector settings for one possible hinge. Anchor and axis are in the part's local space, and
/// SetDetachPart copies the limit and spring values into the HingeJoint.
/// </summary>
[Serializable]
public class PartJoint
{
    public Vector3 hingeAnchor;
    public Vector3 hingeAxis = Vector3.right;

    public bool useLimits;
    public float minLimit;
    public float maxLimit;
    public float bounciness;

    public bool useSpring;
    public float springTargetPosition;
    public float springForce;
    public float springDamper;
}
