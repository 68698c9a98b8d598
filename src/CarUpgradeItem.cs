/*
 * Holds a catalog item ID on a scene object and has empty Start and Update.
 */
using UnityEngine;

public class CarUpgradeItem : MonoBehaviour
{

    public string itemID;

    void Start()
    {
    }

    void Update()
    {
    }
}
