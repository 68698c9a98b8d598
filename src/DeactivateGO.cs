/*
 * Waits TimeDeactivate seconds after Start, hides its GameObject, then removes only this
 * component, so re-enabling the object does not hide it again.
 */
using UnityEngine;
using System.Collections;

public class DeactivateGO : MonoBehaviour {
    public float TimeDeactivate;

    private void Start()
    {
        StartCoroutine(DeactivateAfterDelay());
    }
    
    public IEnumerator DeactivateAfterDelay()
    {
        yield return new WaitForSeconds(TimeDeactivate);
        gameObject.SetActive(false);
        Destroy(this);
    }
}
