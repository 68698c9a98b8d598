/*
 * Marks a point a winch can pull toward, giving its world position and a Rigidbody that is cached
 * on first use and always present because of RequireComponent.
 */
using UnityEngine;


[RequireComponent(typeof(Rigidbody))]
public class WinchTarget : MonoBehaviour
{

    public Vector3 Position
    {
        get
        {
            return transform.position;
        }
    }

    private Rigidbody _rigid;
    public Rigidbody Rigidbody
    {
        get
        {
            //Кэширование
            if (_rigid == null)
            {
                _rigid = GetComponent<Rigidbody>();
            }
            return _rigid;
        }

    }


}
