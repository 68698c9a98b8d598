/*
 * Init copies the GameObject's name into diskName, the key that WheelsVisual.SetWheel matches.
 */
using UnityEngine;

public class Disk : MonoBehaviour
{
    public string diskName;


    public void Init()
    {
        diskName = this.gameObject.name;
    }
}
