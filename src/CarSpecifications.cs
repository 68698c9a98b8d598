/*
 * Applies a car's saved look and handling to its RCC_CarControllerV3 and child visuals: body
 * colour, suspension clearance, anti-roll, disk and tire models, wheel scale and two flag
 * materials. SetCarSpecifications reads each value from FPlayerPrefs under keys prefixed with
 * carName, falling back to the default fields. The flags come from ShopManager instead. Offline it
 * calls SetCarSpecificationsRPC directly; online it sends that RPC to all clients as a buffered
 * call, so players who join later also receive it. The RPC fetches the controller itself if
 * SetRCC_CarControllerV3 has not run yet.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarSpecifications : Photon.MonoBehaviour {
    

    public enum TypeCar
    {
        Passenger = 1,
        Truck = 2 
    }

    public TypeCar typeCar;

    public int priceForGold;
    public int priceForBucks;

    /// <summary>
    /// Written into prefs form as "r g b a" when no colour is saved, which LoadColor parses back;
    /// for example (10,20,30,255) becomes "10 20 30 255".
    /// </summary>
    public Color32 defaultCarColor;
    public string defaulWheelTruck;
    public string defaulTireName;
    public string defaultDiskName;
    public string carName = string.Empty;

    public float maxClearance;
    public float minClearance;
    public float defaultClearance;

    public float maxWheelSize;
    public float minWheelSize;
    public float defaultWheelSize;

    public float maxAntiRoll;
    public float minAntiRoll;

    List<GameObject> allFlags = new List<GameObject>();
    public int protectiveCarcassIndex;

    [HideInInspector]
    public RCC_CarControllerV3 rCC_CarControllerV3;
    public GameObject leftFlag;
    public GameObject rightFlag;
    public Material[] flagsMaterial;
    private int indexProtectiveCarcass;
    List<GameObject> allProtectiveCarcass = new List<GameObject>();

    /// <summary>
    /// SetProtectiveCarcass shows only the entry at the chosen index; an index outside the array
    /// hides them all.
    /// </summary>
    public GameObject[] protectiveCarcass;
    /// <summary>
    /// SetColor changes these Material objects themselves, so every renderer using one of them
    /// changes with it.
    /// </summary>
    public Material[] carColors;

    // Установить настройки машины 
    public void SetRCC_CarControllerV3()
    {
        // Clearance, WheelsSize and SetAntiRoll all dereference this field, so it must be set
        // before any of them runs.
        rCC_CarControllerV3 = GetComponent<RCC_CarControllerV3>();
    }

    // Properties 
    public float Clearance
    {
        // Reads from the front-left wheel; sets the suspension distance of every wheel.
        get
        {
            return rCC_CarControllerV3.FrontLeftWheelCollider.wheelCollider.suspensionDistance;
        }
        set
        {
            foreach (RCC_WheelCollider wheel in rCC_CarControllerV3.allWheelColliders)
            {
                // Null entries in allWheelColliders are skipped rather than throwing.
                if (wheel != null)
                {
                    wheel.wheelCollider.suspensionDistance = value;
                }
            }
        }
    }

    public Vector3 WheelsSize
    {
        // Reads the front-left model's scale; scales every wheel model.
        get
        {
            return rCC_CarControllerV3.FrontLeftWheelCollider.wheelModel.localScale;
        }
        set
        {
            foreach (RCC_WheelCollider wheel in rCC_CarControllerV3.allWheelColliders)
            {
                if (wheel != null)
                {
                    wheel.wheelModel.localScale = value;
                }
            }
        }
    }

    // Установить ANtiRoll
    private void SetAntiRoll(float valAntiRoll)
    {
        // Front and rear get the same value, and nothing here clamps it to minAntiRoll or
        // maxAntiRoll.
        rCC_CarControllerV3.antiRollFrontHorizontal = valAntiRoll;
        rCC_CarControllerV3.antiRollRearHorizontal = valAntiRoll;
    }




    // Установить колеса и диски машины
    public void SetDiskTire(string diskName, string tireName)
    {
        // Without includeInactive, WheelsVisual components on inactive objects are not found and
        // keep their old models.
        var wheelsVisuals = GetComponentsInChildren<WheelsVisual>();

        foreach (var wheelsVisual in wheelsVisuals)
        {
            wheelsVisual.SetWheel(diskName, tireName);
        }
    }

    // Красим материалы кузова
    public void SetColor(Color32 color)
    {
        foreach (Material carColor in carColors)
        {
            carColor.color = color;
        }
    }

    // Конвертируем цвет из string в Color32
    public Color32 LoadColor(string color)
    {
        // Expects four space-separated numbers, and fewer than four tokens throws. Each number is
        // parsed as a float and then cast to byte, so "255 128 0 255" gives
        // Color32(255,128,0,255), and "12.7" would truncate to 12.
        string[] channels = color.Split(' ');
        float r = float.Parse(channels[0]);
        float g = float.Parse(channels[1]);
        float b = float.Parse(channels[2]);
        float a = float.Parse(channels[3]);
        return new Color32((byte)r, (byte)g, (byte)b, (byte)a);
    }

    public void SetRightFlags(string materialRightFlag)
    {
        // An empty name hides the flag. Any other name is looked up, and if nothing matches, the
        // flag gets a null material but is still activated.
        if (materialRightFlag != string.Empty)
        {
            rightFlag.GetComponent<Renderer>().material = GetFlagMaterial(materialRightFlag, true);
            rightFlag.SetActive(true);
        }
        else
            rightFlag.SetActive(false);
    }

    public void SetLeftFlags(string materialLeftFlag)
    {
        if (materialLeftFlag != string.Empty)
        {

            leftFlag.GetComponent<Renderer>().material = GetFlagMaterial(materialLeftFlag, false);
            leftFlag.SetActive(true);
        }
        else
            leftFlag.SetActive(false);
    }

    // Есть ли у нас такой материал или нет?
    private Material GetFlagMaterial(string nameMaterial, bool isRightFlag)
    {
        foreach (var flag in flagsMaterial)
        {
            if (isRightFlag)
            {
                // A material named "Star" matches "RightFlag_Star" for the right flag or
                // "LeftFlag_Star" for the left; the first match in flagsMaterial wins.
                if ("RightFlag_" + flag.name == nameMaterial)
                    return flag;
            }
            else
            {
                if ("LeftFlag_" + flag.name == nameMaterial)
                    return flag;
            }
        }
        return null;
    }

    public void SetProtectiveCarcass(int index)
    {
        // Passing -1 hides every carcass.
        for (int i = 0; i < protectiveCarcass.Length; i++)
        {
            if (i == index)
                protectiveCarcass[i].SetActive(true);
            else
                protectiveCarcass[i].SetActive(false);
        }
    }

    public void SetCarSpecifications()
    {
        if (!PhotonNetwork.connected)
        {
            // The offline path calls the RPC body directly with the same arguments the online path
            // sends. The one "_wheelSize_" value fills all three axes, so the scale stays uniform,
            // and anti-roll defaults to 5000 when nothing is saved.
            SetCarSpecificationsRPC(
            FPlayerPrefs.GetString(
                carName + "_CurrentCarColor",
                defaultCarColor.r + " " + defaultCarColor.g + " " + defaultCarColor.b + " " + defaultCarColor.a),
            FPlayerPrefs.GetFloat(carName + "_Clearance", defaultClearance),
            FPlayerPrefs.GetFloat(carName + "_AntiRoll", 5000),
            FPlayerPrefs.GetString(carName + "_CurrentDisk", defaultDiskName),
            FPlayerPrefs.GetString(carName + "_CurentTire", defaulTireName),
            new Vector3(FPlayerPrefs.GetFloat(carName + "_wheelSize_", defaultWheelSize),
                FPlayerPrefs.GetFloat(carName + "_wheelSize_", defaultWheelSize),
                FPlayerPrefs.GetFloat(carName + "_wheelSize_", defaultWheelSize)),
            ShopManager.instance.GetCurrentRightFlag(),
            ShopManager.instance.GetCurrentLeftFlag());

            return;
        }

        // With AllBuffered the sender runs the call too, and Photon keeps it for clients who join
        // later.
        photonView.RPC("SetCarSpecificationsRPC", PhotonTargets.AllBuffered,
            FPlayerPrefs.GetString(
                carName + "_CurrentCarColor",
                defaultCarColor.r + " " + defaultCarColor.g + " " + defaultCarColor.b + " " + defaultCarColor.a),
            FPlayerPrefs.GetFloat(carName + "_Clearance", defaultClearance),
            FPlayerPrefs.GetFloat(carName + "_AntiRoll", 5000),
            FPlayerPrefs.GetString(carName + "_CurrentDisk", defaultDiskName),
            FPlayerPrefs.GetString(carName + "_CurentTire", defaulTireName),
            new Vector3(FPlayerPrefs.GetFloat(carName + "_wheelSize_", defaultWheelSize),
                FPlayerPrefs.GetFloat(carName + "_wheelSize_", defaultWheelSize),
                FPlayerPrefs.GetFloat(carName + "_wheelSize_", defaultWheelSize)),
            ShopManager.instance.GetCurrentRightFlag(),
            ShopManager.instance.GetCurrentLeftFlag());
    }

    [PunRPC]
    private void SetCarSpecificationsRPC(string _color, float _clearance, float _antiroll, string _diskName, string _tireName, Vector3 _whSize, string rightFlag, string leftFlag)
    {
        // On remote copies nothing has called SetRCC_CarControllerV3, so the controller is fetched
        // here before any setter uses it.
        if (!rCC_CarControllerV3)
        {
            SetRCC_CarControllerV3();
        }

        // Steps run in this order: colour, clearance, anti-roll, models, wheel scale, flags.
        SetColor(LoadColor(_color));
        Clearance = _clearance;
        SetAntiRoll(_antiroll);
        SetDiskTire(_diskName, _tireName);
 
        foreach (RCC_WheelCollider wheel in this.rCC_CarControllerV3.allWheelColliders)
        {
            if (wheel != null)
            {
                wheel.wheelModel.localScale = _whSize;
            }
        }

        WheelsSize = _whSize;
        
        SetRightFlags(rightFlag);
        SetLeftFlags(leftFlag);
    }

    
}
