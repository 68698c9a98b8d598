using UnityEngine;

/// <summary>
/// The main-menu garage camera: it keeps behind and above the shown car and looks at it.
/// ChangeCameraProfile moves it to a newly shown car at once.
/// </summary>
public class GarageCamera : MonoBehaviour
{
    public Transform target;
    public float distance = 6f;
    public float height = 2f;

    public void ChangeCameraProfile()
    {
        LateUpdate();
    }

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        transform.position = target.position - target.forward * distance + Vector3.up * height;
        transform.LookAt(target);
    }
}
