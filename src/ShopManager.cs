/*
 * Stores per-car shop state in FPlayerPrefs: owned products, equipped disk, tire, wheel set, color
 * and flags, and bought wheel size, clearance and anti-roll. Every key starts with the current
 * car's name and an underscore, so each car keeps its own purchases. The product UI classes read
 * owned, current and default state from here to pick their buttons. They write through the Save
 * methods when the player buys or equips.
 */
using UnityEngine;

public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// Lazily creates a persistent object holding the manager on first use or after the held one
    /// was destroyed.
    /// </summary>
    public static ShopManager instance
    {
        get
        {
            // Unity's bool check is false for a destroyed component as well as for null.
            if (!_instance)
            {
                if (_instance == null || !_instance)
                {
                    GameObject obj = new GameObject();
                    obj.name = "ShopManager";
                    _instance = obj.AddComponent<ShopManager>();
                }
                DontDestroyOnLoad(_instance.gameObject);
            }

            return _instance;
        }
    }
    private static ShopManager _instance;

    /// <summary>
    /// Returns 1 once bought and 0 otherwise; e.g. car "Jeep" and product "disk_3" read key
    /// "Jeep_disk_3".
    /// </summary>
    public int GetProduct(string nameProduct)
    {
        return FPlayerPrefs.GetInt(GameManager.instance.carSpecifications.carName + "_" + nameProduct, 0);
    }

    public void SaveProduct(string nameProduct)
    {
        FPlayerPrefs.SetInt(GameManager.instance.carSpecifications.carName + "_" + nameProduct, 1);
    }

    public string GetCurrentDisk()
    {
        // With nothing saved, the car's default disk counts as current.
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurrentDisk", GameManager.instance.carSpecifications.defaultDiskName);
    }

    public string GetCurrentTire()
    {
        // The key is spelled "_CurentTire"; SaveCurrentDiskTire writes the same spelling, and both
        // must stay in step.
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurentTire", GameManager.instance.carSpecifications.defaulTireName);
    }

    public string GetCurrentWheel()
    {
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurentWheelTruck", GameManager.instance.carSpecifications.defaulWheelTruck);
    }

    public string GetCurrentColor()
    {
        // The default is built as space-separated channels, matching the names ColorProductUI
        // builds.
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurrentCarColor",
            GameManager.instance.carSpecifications.defaultCarColor.r + " " +
            GameManager.instance.carSpecifications.defaultCarColor.g + " " +
            GameManager.instance.carSpecifications.defaultCarColor.b + " " +
            GameManager.instance.carSpecifications.defaultCarColor.a);
    }

    public string GetCurrentRightFlag()
    {
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurentRightFlag", string.Empty);
    }

    public string GetCurrentLeftFlag()
    {
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurentLeftFlag", string.Empty);
    }

    public void SaveCurrentFlag(string materialRightFlag, string materialLeftFlag)
    {
        // An empty name means keep that side's saved flag.
        if (materialRightFlag != string.Empty)
            FPlayerPrefs.SetString(GameManager.instance.carSpecifications.carName + "_CurentRightFlag", materialRightFlag);

        if (materialLeftFlag != string.Empty)
            FPlayerPrefs.SetString(GameManager.instance.carSpecifications.carName + "_CurentLeftFlag", materialLeftFlag);
    }

    /// <summary>
    /// One name is checked against every equipped slot, so any match counts; a disk name equal to
    /// the saved tire name would also pass.
    /// </summary>
    public bool isCurrentProduct(string nameProduct)
    {
        if (GetCurrentDisk() == nameProduct)
            return true;
        else if (GetCurrentTire() == nameProduct)
            return true;
        else if (GetCurrentWheel() == nameProduct)
            return true;
        else if (GetCurrentColor() == nameProduct)
            return true;
        else if (GetCurrentRightFlag() == nameProduct)
            return true;
        else if (GetCurrentLeftFlag() == nameProduct)
            return true;
        else
            return false;
    }

    /// <summary>
    /// The product classes that call this treat a default as owned, so it never needs buying.
    /// </summary>
    public bool isDefaultProduct(string nameProduct)
    {
        if (nameProduct == GameManager.instance.carSpecifications.defaultDiskName)
            return true;
        else if (nameProduct == GameManager.instance.carSpecifications.defaulTireName)
            return true;
        else if (nameProduct == GameManager.instance.carSpecifications.defaulWheelTruck)
            return true;
        else if (nameProduct == GameManager.instance.carSpecifications.defaultCarColor.r + " " +
            GameManager.instance.carSpecifications.defaultCarColor.g + " " +
            GameManager.instance.carSpecifications.defaultCarColor.b + " " +
            GameManager.instance.carSpecifications.defaultCarColor.a)
            return true;
        else
            return false;
    }

    public string GetCurrentFlag()
    {
        return FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurentFlag", string.Empty);
    }

    public void SaveWheelSize(float size)
    {
        FPlayerPrefs.SetFloat(GameManager.instance.carSpecifications.carName + "_wheelSize_", size);
    }

    public void SaveCurrentDiskTire(string diskName, string tireName)
    {
        if (diskName != string.Empty)
            FPlayerPrefs.SetString(GameManager.instance.carSpecifications.carName + "_CurrentDisk", diskName);

        if (tireName != string.Empty)
            FPlayerPrefs.SetString(GameManager.instance.carSpecifications.carName + "_CurentTire", tireName);

        // Both parts are read back so a call that changes only one still applies a full pair; e.g.
        // ("disk_2", "") applies disk_2 with the saved tire or the default tire.
        GameManager.instance.carSpecifications.SetDiskTire(
            FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurrentDisk", GameManager.instance.carSpecifications.defaultDiskName),
            FPlayerPrefs.GetString(GameManager.instance.carSpecifications.carName + "_CurentTire", GameManager.instance.carSpecifications.defaulTireName)
        );
    }

    public void SaveCurrentWheelTruck(string wheel)
    {
        // WheelProductUI stores its product name here, which isCurrentProduct compares through
        // GetCurrentWheel.
        FPlayerPrefs.SetString(GameManager.instance.carSpecifications.carName + "_CurentWheelTruck", wheel);
    }

    public void SaveCurrentColor(Color32 col)
    {
        // Same space-separated channel format as GetCurrentColor's default.
        FPlayerPrefs.SetString(GameManager.instance.carSpecifications.carName + "_CurrentCarColor",
                col.r + " " +
                col.g + " " +
                col.b + " " +
                col.a);
    }

    public void SaveClearance(float clearance, float antiRoll)
    {
        FPlayerPrefs.SetFloat(GameManager.instance.carSpecifications.carName + "_Clearance", clearance);
        FPlayerPrefs.SetFloat(GameManager.instance.carSpecifications.carName + "_AntiRoll", antiRoll);
    }
}
