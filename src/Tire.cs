/*
 * Init copies the GameObject's name into tireName, the key that WheelsVisual.SetWheel matches.
 */
using UnityEngine;

public class Tire : MonoBehaviour
{
    public string tireName;


    public void Init()
    {
        tireName = this.gameObject.name;
    }
}
