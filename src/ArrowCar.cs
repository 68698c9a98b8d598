using UnityEngine;

/// <summary>
/// The guidance arrow over the player's car: it turns toward the quest target each frame, and its
/// renderers are hidden while there is no target.
/// </summary>
public class ArrowCar : MonoBehaviour
{
    public Transform target;

    void Update()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            r.enabled = target != null;
        }
        if (target != null)
        {
            Vector3 point = target.position;
            point.y = transform.position.y;
            transform.LookAt(point);
        }
    }
}
