/*
 * Destroys its whole GameObject TimeDestroy seconds after Start, with the wait running as a
 * coroutine on this component.
 */
using UnityEngine;
using System.Collections;

public class DestroyObjectAfterSpawn : MonoBehaviour {
    public float TimeDestroy;

    private void Start()
    {       
        StartCoroutine(DestroyAfterDelay());
    }

    public IEnumerator DestroyAfterDelay ()
    {
        yield return new WaitForSeconds(TimeDestroy);
        Destroy(gameObject);
     }
}
