// Stand-in for the Realistic Car Controller asset's RCC_WheelCollider: the wheel's collider and
// model; WheelAlign moves the model to the collider's wheel position (suspension hanging, as
// nothing is under a wheel without physics).
using UnityEngine;

public class RCC_WheelCollider : MonoBehaviour
{
    private WheelCollider _wheelCollider;
    public Transform wheelModel;

    public WheelCollider wheelCollider
    {
        get
        {
            if (_wheelCollider == null)
            {
                _wheelCollider = GetComponent<WheelCollider>();
            }
            return _wheelCollider;
        }
    }

    public void WheelAlign()
    {
        if (wheelModel == null || wheelCollider == null)
        {
            return;
        }
        Vector3 pos;
        Quaternion rot;
        wheelCollider.GetWorldPose(out pos, out rot);
        wheelModel.position = pos;
    }
}
