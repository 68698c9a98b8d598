/*
 * Applies a saved car configuration to a vehicle. The configuration is a string array indexed by
 * slot. The code shows the chosen wheel models, clamps wheel radius and suspension travel between
 * the min and max fields, and derives engine torque, top speed, fuel, health, load and winch
 * reach. Each derived stat is a catalog item's value multiplied by a per-car default. setupDefault
 * fetches the default array from PlayerData and hands it to setup, which keeps it in currCarSet so
 * that setColor can rebuild the paint through ChooserMat at any time. Garage-only steps hide extra
 * colliders and read saved fuel and health back, while elsewhere the paint getters cache their
 * first values.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CarUpgrade : MonoBehaviour
{
    public string carName = "UAZ";


    public bool isTruck;

    //material
    public Shader shader;
    public Material m;
    public Texture sticker_null;

    //general params
    public RCC_CarControllerV3 rCC_CarControllerV3;

    public float min_Clirens;
    public float default_Clirens;
    public float max_Clirens;

    public float min_Radius;
    public float default_Radius;
    public float max_Radius;

    public GameObject[] wheels;

    /// <summary>
    /// Filled only by setupDefault from PlayerData; it is the array passed to setup in that path.
    /// </summary>
    private string[] carSetDefault;
    /// <summary>
    /// The last array passed to setup: slot 0 is the car name, slot 1 the paint item and slots 2 to
    /// 5 the sticker items read by setColor.
    /// </summary>
    public string[] currCarSet;

    public GameObject[] collidersToFix;

    /// <summary>
    /// Resolved in setup from slots 10 to 14; if any lookup is null, setup stops before the stats
    /// below are recomputed, so they keep their earlier values.
    /// </summary>
    public CatalogLocal.CatalogLocalItem engine;
    public CatalogLocal.CatalogLocalItem tank;
    public CatalogLocal.CatalogLocalItem carcas;
    public CatalogLocal.CatalogLocalItem trailer;
    public CatalogLocal.CatalogLocalItem winch;

    /// <summary>
    /// Per-car base values; each stat applied in setup is an item multiplier times the matching
    /// field here.
    /// </summary>
    public CarCharDefault.CarCharDefault_Item def;

    //derivative params
    public int level_trailer;
    public int carry;

    /// <summary>
    /// Passed to the fuel and health setters, then cleared at the end of the first complete setup,
    /// so only that first run asks them to reset.
    /// </summary>
    public bool isNeedResetFuelAndHP = true;

    /// <summary>
    /// Wheel model scale equals collider radius times this factor, e.g. radius 0.5 gives scale
    /// 0.875.
    /// </summary>
    private float kRadius = 1.75f;

    void Start()
    {
        // setColor fetches ChooserMat itself when this is still null, so it also works if called
        // before Start.
        chooserMat = this.GetComponent<ChooserMat>();
    }

    void Update()
    {
    }

    public void setupDefault()
    {
        Debug.Log("setupDefault carName: " + carName);

        carSetDefault = PlayerData.getCarDefaultSettings(carName);

        // Trucks get slot 6 overridden in the array returned by PlayerData before it is applied.
        if (isTruck)
            carSetDefault[6] = "Truck_Tire_Standart";

        this.setup(carSetDefault);
    }

    public void setup(string[] carSet)
    {
        // Arrays with fewer than six entries are ignored; the steps below read slots up to index
        // 14.
        if (carSet.Length < 6)
            return;

        if (SceneManager.GetActiveScene().name == "Garage")
        {
            // In the Garage every child of a "Colliders" object is deactivated except those named
            // kuzovNormal and korpus.
            Transform truckColliders = this.transform.FindChild("Colliders");
            if (truckColliders != null)
            {
                for (int a = 0; a < truckColliders.childCount; a++)
                    if (truckColliders.GetChild(a).name != "kuzovNormal"
                        && truckColliders.GetChild(a).name != "korpus")
                    {
                        truckColliders.GetChild(a).gameObject.SetActive(false);
                    }
            }

        }

        // Stored before setColor runs, because setColor reads its paint and sticker slots from
        // currCarSet.
        this.currCarSet = carSet;

        this.carName = carSet[0];

        this.setColor();

        // Slot 7 is applied before slot 6, both against the same wheel roots, so a child matched
        // by slot 6 is switched on last.
        this.setGO(carSet[7], wheels);

        this.setGO(carSet[6], wheels);

        // Clamped to the radius range, e.g. with min 0.4 and max 0.6 a stored 0.7 becomes 0.6; all
        // three axes get the same value.
        float wheelSize = float.Parse(carSet[8]);
        if (wheelSize < min_Radius)
            wheelSize = min_Radius;
        if (wheelSize > max_Radius)
            wheelSize = max_Radius;

        this.WheelsSize = new Vector3(wheelSize, wheelSize, wheelSize);

        // The property getter reads the front-left suspension back, so a clamp that fires
        // re-assigns the clamped value to every wheel.
        this.Clearance = float.Parse(carSet[9]);
        if (Clearance < min_Clirens)
            Clearance = min_Clirens;
        if (Clearance > max_Clirens)
            Clearance = max_Clirens;

        // Called on each non-null wheel collider once both radius and suspension have been
        // changed.
        for (int a = 0; a < this.rCC_CarControllerV3.allWheelColliders.Length; a++)
            if (this.rCC_CarControllerV3.allWheelColliders[a])
                this.rCC_CarControllerV3.allWheelColliders[a].WheelAlign();

        this.engine = PlayerData.getItem(carSet[10]);
        this.tank = PlayerData.getItem(carSet[11]);
        this.carcas = PlayerData.getItem(carSet[12]);
        this.trailer = PlayerData.getItem(carSet[13]);
        this.winch = PlayerData.getItem(carSet[14]);

        // Visual changes above stay applied even when this early return skips all stat changes
        // below.
        if (this.engine == null
            || this.tank == null
            || this.carcas == null
            || this.trailer == null
            || this.winch == null)
            return;

        this.def = CarCharDefault.instance.getCarDataDefault(this.carName);

        // Only the last character of the trailer ID is read, so an ID ending in 2 gives level 2
        // and the lookup key carName_carry_2.
        this.level_trailer = int.Parse(this.trailer.ItemId.Substring(this.trailer.ItemId.Length - 1, 1));
        // Rounded product of the car's default carry and the level item's carry, e.g. 1000 × 1.5
        // gives 1500.
        this.carry = Mathf.RoundToInt(this.def.carry * PlayerData.getItem(this.carName + "_carry_" + level_trailer).carry);

        FuelController2 fuelController = this.GetComponent<FuelController2>();
        fuelController.fuelConsumPerKM = this.engine.fuelConsum * this.def.fuelConsum;
        fuelController.SetVehicleFuel(false, this.tank.fuel * this.def.fuel, isNeedResetFuelAndHP);

        // Torque is engine power × 28 × the car's power default, e.g. 1.2 × 28 × 100 gives 3360.
        this.rCC_CarControllerV3.engineTorque = this.engine.power * 28f * this.def.power;
        this.rCC_CarControllerV3.maxspeed = this.engine.speed * this.def.speed;

        VehicleDamage vehicleDamage = this.GetComponent<VehicleDamage>();
        // Maximum and current health both start at the rounded product of carcas strength and the
        // default strength.
        vehicleDamage.vehicleHealth = Mathf.RoundToInt(this.carcas.strength * this.def.strength);
        vehicleDamage.currentHealth = Mathf.RoundToInt(this.carcas.strength * this.def.strength);
        vehicleDamage.maxSpeed = this.engine.speed * this.def.speed;
        vehicleDamage.SetVehicleHealth(false, isNeedResetFuelAndHP);

        this.isNeedResetFuelAndHP = false;


        Towing towing = this.GetComponent<Towing>();
        towing.distanceWinch = this.winch.winch * this.def.winch;

        //GaraveView
        if (SceneManager.GetActiveScene().name == "Garage")
        {
            // The computed values serve as fallbacks when no saved fuel or health exists for this
            // car name.
            fuelController.fuelCurr = FPlayerPrefs.GetFloat(this.carName + "_fuel", fuelController.fuelCurr);
            vehicleDamage.currentHealth = FPlayerPrefs.GetInt(this.carName + "_currentHealth_", vehicleDamage.currentHealth);

            // Only at full saved health are the parts refreshed through setParts(false) and the
            // paint re-applied.
            if (vehicleDamage.vehicleHealth == vehicleDamage.currentHealth)
            {
                vehicleDamage.setParts(false);
                this.setColor();
            }

            //timer
            UI_CarTimer.instance.loadTimer(carName, 1);
            // Timers 1 and 2 are both loaded for this car name.
            UI_CarTimer.instance.loadTimer(carName, 2);
        }
    }

    #region " =RIGHT= Colors and Materials =RIGHT= "

    private ChooserMat chooserMat;

    /// <summary>
    /// Values of -1000 and Color.clear mean "not fetched yet"; outside the Garage the getters cache
    /// the first real value and reuse it.
    /// </summary>
    private int myNum = -1000;
    private Color color = Color.clear;
    private float specular = -1000;
    private float cubeMap = -1000;
    private Texture sticker;

    /// <summary>
    /// Does nothing until setup has stored a configuration. Slot 1 supplies colour, specular and
    /// cubemap intensity, and slots 2 to 5 supply four stickers.
    /// </summary>
    public void setColor()
    {
        if (currCarSet == null
            || currCarSet.Length == 0)
            return;

        if (!this.chooserMat)
            this.chooserMat = this.GetComponent<ChooserMat>();

        chooserMat.setMaterial(getAvailableNum(),
        getColor(currCarSet[1]), getSpecular(currCarSet[1]), getCubemapInt(currCarSet[1]),
        getSticker(currCarSet[2]), getSticker(currCarSet[3]), getSticker(currCarSet[4]), getSticker(currCarSet[5]));
        

    }

    /// <summary>
    /// Picks a material number from 0 to 5 not held by another ChooserMat; the last free one wins,
    /// e.g. if others hold 0 and 5 it returns 4. If all six are taken it returns -1. A ChooserMat
    /// pointing back to this component never blocks its own number. Outside the Garage, a number
    /// kept from an earlier call is reused without rescanning.
    /// </summary>
    private int getAvailableNum()
    {
        if (SceneManager.GetActiveScene().name != "Garage" && myNum != -1000)
            return myNum;

        int num_return = -1;

        int[] arr_num = new int[] { 0, 1, 2, 3, 4, 5 };

        ChooserMat[] arr_cm = FindObjectsOfType<ChooserMat>();

        for (int a = 0; a < arr_cm.Length; a++)
            if (arr_cm[a].numberCar != -1)
            {
                for (int b = 0; b < arr_num.Length; b++)
                    if (arr_num[b] == arr_cm[a].numberCar)
                    {
                        if (arr_cm[a].carUpgrade != this)
                            arr_num[b] = -1;
                    }
            }

        for (int a = 0; a < arr_num.Length; a++)
            if (arr_num[a] != -1)
                num_return = arr_num[a];

        myNum = num_return;

        return num_return;
    }

    /// <summary>
    /// A catalog colour equal to Color.clear is never cached, so it is fetched again on every call.
    /// </summary>
    private Color getColor(string itemID)
    {
        if (SceneManager.GetActiveScene().name != "Garage" && color != Color.clear)
            return color;

        color = PlayerData.getItem(itemID).color;
        return color;
    }
    private float getSpecular(string itemID)
    {
        if (SceneManager.GetActiveScene().name != "Garage" && specular != -1000f)
            return specular;

        specular = PlayerData.getItem(itemID).specInt;
        return specular;
    }
    private float getCubemapInt(string itemID)
    {
        if (SceneManager.GetActiveScene().name != "Garage" && cubeMap != -1000f)
            return cubeMap;

        cubeMap = PlayerData.getItem(itemID).cubemapInt;
        return cubeMap;
    }
    /// <summary>
    /// The ID "0" stands for no sticker and yields sticker_null instead of a catalog lookup.
    /// </summary>
    private Texture getSticker(string itemID)
    {
        if (itemID != "0")
            return PlayerData.getItem(itemID).img.texture;

        return this.sticker_null;
    }

   

    #endregion

    #region " =RIGHT= Load GameObjects =RIGHT= "

    /// <summary>
    /// For each root, a direct child named exactly itemID is activated together with its own direct
    /// children. Any other active child whose first eight characters match itemID's is deactivated,
    /// so one variant replaces another. For example, Truck_Tire_Standart hides any other active
    /// child starting with Truck_Ti.
    /// </summary>
    public void setGO(string itemID, GameObject[] arr)
    {
        for (int a = 0; a < arr.Length; a++)
        {
            for (int b = 0; b < arr[a].transform.childCount; b++)
            {
                if (arr[a].transform.GetChild(b).gameObject.name == itemID)
                {
                    arr[a].transform.GetChild(b).gameObject.SetActive(true);
                    for (int c = 0; c < arr[a].transform.GetChild(b).childCount; c++)
                        arr[a].transform.GetChild(b).GetChild(c).gameObject.SetActive(true);
                }
                else if (arr[a].transform.GetChild(b).gameObject.name.Length >= 8)
                {
                    // Children with names shorter than eight characters are never switched off.
                    // itemID must have at least eight characters for this Substring call.
                    if (arr[a].transform.GetChild(b).gameObject.name.Substring(0, 8) == itemID.Substring(0, 8)
                        && arr[a].transform.GetChild(b).gameObject.activeSelf)
                    {
                        arr[a].transform.GetChild(b).gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    #endregion

    #region " =RIGHT= Wheels =RIGHT= "

    /// <summary>
    /// The getter returns the front-left wheel model's local scale. The setter uses only value.x:
    /// it sets it as every wheel collider's radius and scales each model by radius × kRadius.
    /// </summary>
    public Vector3 WheelsSize
    {

        get
        {
            return rCC_CarControllerV3.FrontLeftWheelCollider.wheelModel.localScale;
        }

        set
        {
            Bounds wheelBounds;
            wheelBounds = new Bounds();

            Tire[] tires = rCC_CarControllerV3.FrontLeftWheelTransform.GetComponentsInChildren<Tire>();
            foreach (Tire wheel in tires)
            {
                if (wheel.GetComponent<Renderer>().bounds.size.z > wheelBounds.size.z)
                    wheelBounds = wheel.GetComponent<Renderer>().bounds;
            }

            foreach (RCC_WheelCollider wheel in rCC_CarControllerV3.allWheelColliders)
            {
                if (wheel != null)
                {
                    wheel.GetComponent<WheelCollider>().radius = value.x;
                    float scale = wheel.GetComponent<WheelCollider>().radius * kRadius;
                    wheel.wheelModel.localScale = new Vector3(scale, scale, scale);
                }
            }
        }

    }

    #endregion

    #region " =RIGHT= Clearance =RIGHT= "

    /// <summary>
    /// The getter reads only the front-left suspension distance; the setter writes the value to
    /// every non-null wheel collider.
    /// </summary>
    public float Clearance
    {
        get
        {
            return this.rCC_CarControllerV3.FrontLeftWheelCollider.wheelCollider.suspensionDistance;
        }

        set
        {
            for (int a = 0; a < this.rCC_CarControllerV3.allWheelColliders.Length; a++)
            {
                if (this.rCC_CarControllerV3.allWheelColliders[a] != null)
                {
                    this.rCC_CarControllerV3.allWheelColliders[a].wheelCollider.suspensionDistance = value;
                }
            }
        }
    }

    #endregion
}
