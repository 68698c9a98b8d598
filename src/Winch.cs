/*
 * Pulls the car toward a winch target. Setting Target, or setting positionTarget (which creates a
 * kinematic temporary target object), places the hook there. ReelUp starts a coroutine that adds a
 * growing force at the torque point toward the target on each physics step. StopReel holds the car
 * with a ConfigurableJoint anchored at that point. ReelDown or clearing Target removes the joint,
 * and Update keeps the hook on the target or back at its start position.
 */
using UnityEngine;
using System.Collections;

public class Winch : MonoBehaviour
{
    public TowPoint winchPoint;
    [Tooltip("Сила наматывания")]
    public float Torque = 4f;
    [Tooltip("Скорость наматывания: насколько быстро лебедка достигает максимальной силы")]
    public float ReelSpeed = 1f;
    [Tooltip("Длинна тросса")]
    public float MaxDistance = 50f;
    [Header("Другое")]
    [Tooltip("Объект крюка")]
    [SerializeField] Transform _hook;
    private Vector3 hook_startPos;
    [Tooltip("Объект указывающий на точку приложения силы")]
    [SerializeField] private Transform _torquePoint;
    private RCC_CarControllerV3 _car;
    private Coroutine _doReelUp;
    private WinchTarget _target;
    public WinchTarget Target
    {
        get
        {
            return _target;
        }
        set
        {
            // Null sends the hook home and removes the hold joint; a running DoReelUp ends at its
            // next loop check once _target is null.
            if (value == null)
            {
                _hook.localPosition = hook_startPos;
                if (_joint != null)
                {
                    Destroy(_joint);
                }
                _target = null;
            }
            else
            {
                _target = value;
                _hook.position = _target.Position;
            }
        }
    }
    Vector3 m_PositionTarget;
    public Vector3 positionTarget
    {
        get
        {
            return m_PositionTarget;
        }
        set
        {
            // Дополнить трос
            if (value == Vector3.zero)
            {
                // Vector3.zero means no target, so the world origin can't be used as one; the
                // temporary object is destroyed only if a non-zero position was set before.
                if (m_PositionTarget != Vector3.zero)
                    Destroy(Target.gameObject);
                Target = null;
            }
            else
            {
                GameObject targetGO = new GameObject("Winch Temp Target");
                targetGO.transform.position = value;
                WinchTarget target = targetGO.AddComponent<WinchTarget>();
                // WinchTarget requires a Rigidbody, so one is added with it; kinematic keeps the
                // marker from moving under physics.
                targetGO.GetComponent<Rigidbody>().isKinematic = true;
                Target = target;
            }
            m_PositionTarget = value;
        }
    }

    public void viewRope(bool isView)
    {
        winchPoint.ropeGo.SetActive(isView);
        // The rope bone is parented to the hook at zero offset whatever isView is.
        winchPoint.ropeBone.transform.parent = _hook.transform;
        winchPoint.ropeBone.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Позиция с которой прикладывается сила
    /// </summary>
    /// <value>The position.</value>
    public Vector3 Position
    {
        get
        {
            return _torquePoint.position;
        }
    }
    void Start()
    {
        // The controller is taken from the root object, so this component can sit on a child of
        // the car.
        _car = transform.root.GetComponent<RCC_CarControllerV3>();

        // Saved before any target moves the hook, so clearing Target can put it back.
        hook_startPos = _hook.localPosition;
    }
    void Update()
    {
        if (_hook == null)
        {
            return;
        }
        if (Target != null)
        {
            _hook.position = Target.Position;
        }
        else
        {
            _hook.localPosition = hook_startPos;
        }
    }

    #region Reeling
    /// <summary>
    /// Наматывание
    /// </summary>
    public void ReelUp()
    {
        if (_joint != null)
        {
            Destroy(_joint);
        }
        if (_doReelUp != null)
        {
            StopCoroutine(_doReelUp);
        }
        // Any running reel coroutine is stopped first, so only one adds force at a time.
        _doReelUp = StartCoroutine(DoReelUp());
    }

    /// <summary>
    /// Разматывание
    /// </summary>
    public void ReelDown()
    {
        if (_joint != null)
        {
            Destroy(_joint);
        }

        if (_doReelUp != null)
        {
            StopCoroutine(_doReelUp);
        }     
    }

    public void StopReel()
    {
       
        if (_joint == null)
        {
            // With no connected body the joint pins the car to the world at the torque point; it
            // is reused until ReelUp, ReelDown or clearing Target destroys it.
            _joint = _car.gameObject.AddComponent<ConfigurableJoint>();
        }
        _joint.xMotion = ConfigurableJointMotion.Locked;
        _joint.yMotion = ConfigurableJointMotion.Locked;
        _joint.zMotion = ConfigurableJointMotion.Locked;
        _joint.anchor = _torquePoint.localPosition;

        if (_doReelUp != null)
        {
            StopCoroutine(_doReelUp);
        }

    }
    #endregion



    ConfigurableJoint _joint;
    IEnumerator DoReelUp()
    {
        float curTorque = 0;
        
        while (_target != null)
        {
            // Lerp eases the force toward Torque; with Torque 4, ReelSpeed 1 and a 0.02 s step,
            // the first value is 0.08.
            curTorque = Mathf.Lerp(curTorque, Torque, Time.deltaTime * ReelSpeed);

            //direction
            Vector3 direction = (Target.Position - _car.GetComponent<Rigidbody>().position).normalized;

            foreach (RCC_WheelCollider wheel in _car.allWheelColliders)
            {
                if (wheel.GetComponent<WheelCollider>().motorTorque == 0f)
                {
                    wheel.GetComponent<WheelCollider>().motorTorque = 1f;
                }
            }

            // ForceMode.Acceleration ignores mass, so the pull is the same for light and heavy
            // cars.
            _car.GetComponent<Rigidbody>().AddForceAtPosition(direction * curTorque, _torquePoint.position, ForceMode.Acceleration);

            // Waits for the next physics step, so force is added once per step.
            yield return new WaitForFixedUpdate();
        }
        // Cleared so ReelUp and the stop methods see no coroutine running once the target is gone.
        _doReelUp = null;
    }

}
