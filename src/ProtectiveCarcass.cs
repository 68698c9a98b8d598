/*
 * When enabled, assigns this object as the protective carcass of every detachable part whose
 * carcass type has the same integer value, so those parts ignore damage while it stays active.
 */
using UnityEngine;

public class ProtectiveCarcass : MonoBehaviour
{
    public enum CarcassType
    {
        Front = 1,
        Back = 2,
        Right = 3,
        Left = 4
    };

    public CarcassType carcassType;

    public VehicleDamage vehicleDamage;

    void OnEnable()
    {
        SetCarcass();
    }

    void SetCarcass()
    {
        foreach (DetachablePart part in vehicleDamage.detachableParts)
        {
            if ((int)part.protectiveCarcassType == (int)carcassType)
            {
                part.protectiveCarcass = gameObject;
            }
        }
    }
}
