/*
 * Switches which tire and disk variants under one wheel are visible. SetWheel initialises on first
 * use by collecting the Tire and Disk children and giving each its GameObject's name. It then
 * activates the variant whose name equals the request and deactivates the rest. An empty name
 * leaves that set untouched.
 */
using UnityEngine;
using System.Collections.Generic;

public class WheelsVisual : MonoBehaviour
{
    public bool inited;
    public List<Tire> tires = new List<Tire>();
    public List<Disk> disks = new List<Disk>();

    private void Init()
    {
        // Both lists are filled lazily on the first SetWheel call and never rebuilt, so variants
        // added later are not found.
        tires = new List<Tire>(GetComponentsInChildren<Tire>());
        // Without includeInactive, only variants that are active at this moment are collected.
        disks = new List<Disk>(GetComponentsInChildren<Disk>());

        foreach (var tire in tires)
            tire.Init();

        foreach (var disk in disks)
            disk.Init();

        inited = true;
    }

    public void SetWheel(string diskName, string tireName)
    {
        if (!inited)
            Init();
        if (tireName != string.Empty)
        {
            foreach (var tire in tires)
            {
                // Requesting "A" among tires A and B turns A on and B off; a name that matches
                // none turns every tire off.
                if (tire.tireName == tireName)
                    tire.gameObject.SetActive(true);
                else
                    tire.gameObject.SetActive(false);
            }
        }

        if (diskName != string.Empty)
        {
            foreach (var disk in disks)
            {
                if (disk.diskName == diskName)
                    disk.gameObject.SetActive(true);
                else
                    disk.gameObject.SetActive(false);
            }
        }
    }
}
