/*
 * Exposes this controller through a static instance, set in Start, and destroys every listed
 * object still present when DestroyObjs is called.
 */
using UnityEngine;

public class SceneDestroyController : MonoBehaviour
{
    public static SceneDestroyController instance;

    public GameObject[] destroyObj;
    void Start()
    {
        instance = this;
    }

    public void DestroyObjs()
    {
        foreach (GameObject obj in destroyObj)
        {
            // Unity's null check also skips entries that were already destroyed, so a second call
            // finds nothing left to destroy.
            if (obj != null)
            {
                Destroy(obj);
            }
        }
    }
    void Update()
    {
        
    }
}
