using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marker component with no behaviour.
/// </summary>
public class BucksIcon : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }
}
