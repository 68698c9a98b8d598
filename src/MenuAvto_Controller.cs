/*
 * A MonoBehaviour whose Start and Update both do nothing.
 */
using UnityEngine;

public class MenuAvto_Controller : MonoBehaviour
{

    void Start()
    {
    }

    void Update()
    {
    }
}
