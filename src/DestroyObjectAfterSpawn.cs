using UnityEngine;
using System.Collections;

public class DestroyObjectAfterSpawn : MonoBehaviour {
    public float TimeDestroy;

    private void Start()
    {       
        StartCoroutine(Destroy());
    }

    /// <summary>
    /// Waits TimeDestroy seconds after Start, then destroys the whole object with all its children.
    /// </summary>
    public IEnumerator Destroy ()
    {
        yield return new WaitForSeconds(TimeDestroy);
        Destroy(gameObject);
     }
}
