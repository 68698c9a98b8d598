/*
 * Tracks fuel for one car. Update turns the owner's travel into consumption. checkFuel clamps the
 * level, caps top speed below 4 percent and saves it to FPlayerPrefs under "<carName>_fuel".
 * SetVehicleFuel loads or refills that saved level. VehicleNoFuel and VehicleAddFuel are Photon
 * RPCs that each client filters by PlayFab ID, so only the matching player's car changes. A refill
 * restores maxspeed from the engine upgrade unless the car is destroyed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FuelController2 : Photon.MonoBehaviour
{

    /// <summary>
    /// Fuel units per kilometre: at 2, driving 500 m uses 1 unit.
    /// </summary>
    public float fuelConsumPerKM;
    public float fuelCurr;
    public float fuelMax;  
    public float percent;
    public RCC_CarControllerV3 carController;

    public CarSpecifications carSpec;
    public CarInnerCharacteristics carInner;
    public CarUpgrade carUpgrade;
    public VehicleDamage vehicleDamage;
    public CarCharacteristicsUI carCharacteristicsUI;

    private HelpStantion[] stantions;

    public bool isNoFuel; // закончил ли машина топлив;

    // Use this for initialization
    void Start()
    {
        
        var allStantions = GameObject.FindObjectsOfType <HelpStantion>();

        // Only the owning client, outside the Garage scene and with a HUD present, links the
        // characteristics UI to this car.
        if (PhotonNetwork.connected && photonView && photonView.isMine && GameObject.FindGameObjectWithTag("HUD"))
        {
            if (SceneManager.GetActiveScene().name != "Garage")
            {
                carCharacteristicsUI = GameObject.FindGameObjectWithTag("HUD").GetComponent<CarCharacteristicsUI>();
                carCharacteristicsUI.setup(gameObject);
            }
        }
        
        
    }
    /// <summary>
    /// posPrev and isPosPrev measure each frame's travel; distStat holds metres and timerStat holds
    /// seconds of moving frames not yet reported.
    /// </summary>
    private Vector3 posPrev;
    private bool isPosPrev;
    private float distStat;
    private float timerStat;

    // Update is called once per frame
    void Update()
    {
        // Only the owner's car spends fuel: its travel since the last frame, in metres, is taken
        // from the tank per km. Once a second of driving, the time and whole metres go to the
        // statistics.
        if (!PhotonNetwork.connected || !photonView || !photonView.isMine || carUpgrade == null || fuelMax <= 0)
        {
            return;
        }

        // The first frame only records the position, so no jump from the spawn point is counted.
        if (!isPosPrev)
        {
            isPosPrev = true;
            posPrev = transform.position;
            return;
        }

        float dist = Vector3.Distance(posPrev, transform.position);
        posPrev = transform.position;
        if (dist > 0)
        {
            consumFuel(dist / 1000f);
            distStat += dist;
            // Time is counted only on frames where the car moved.
            timerStat += Time.deltaTime;
        }

        if (timerStat >= 1f)
        {
            // For example, timerStat 1.02 and distStat 13.7 report 1 second and 13 metres, and the
            // 0.7 m fraction carries over.
            PlayerData.updateStat(Mathf.RoundToInt(timerStat), 0, 0, (int)distStat);
            timerStat = 0;
            distStat -= (int)distStat;
        }
    }

    /// <summary>
    /// By default this reloads the saved level; with isAddFuel it fills the tank to fuelMax_ and
    /// saves that, as a float like every other write of "&lt;carName&gt;_fuel".
    /// </summary>
    public void SetVehicleFuel(bool isAddFuel = false, float fuelMax_ = 100, bool isNeedResetFuel = true)
    {
        // With isNeedResetFuel false the current level is kept and only fuelMax changes, so
        // neither load branch below runs.
        if (isNeedResetFuel)  fuelCurr = 0;
        fuelMax = fuelMax_;

        if ((PhotonNetwork.connected && photonView.isMine) || SceneManager.GetActiveScene().name == "Garage")
        {
            if(!isAddFuel)
            {
                if (FPlayerPrefs.GetFloat(carUpgrade.carName + "_fuel", -100000) == -100000 && isNeedResetFuel)
                {
                    Debug.Log("fuel write first time");
                    fuelCurr = fuelMax;
                }
                else if (isNeedResetFuel) 
                    fuelCurr = FPlayerPrefs.GetFloat(carUpgrade.carName + "_fuel", 0);

                // This threshold is 5 percent, unlike checkFuel's 4: with fuelMax 100, a level of
                // 4.5 sends the RPC.
                if ((fuelCurr * 100 / fuelMax) < 5  && PhotonNetwork.connected && photonView.isMine)
                {
                    photonView.RPC("VehicleNoFuel", PhotonTargets.All, carInner.playfabID);
                }
            }
            else
            {
                Debug.Log("isAddFuel true");
                FPlayerPrefs.SetFloat(carUpgrade.carName + "_fuel", fuelMax);
                fuelCurr = fuelMax;
            }

            updateIndicator();
        }
       


    }

    /// <summary>
    /// Refills through VehicleAddFuel's local branch, saves the level and starts a UI_CarTimer for
    /// this car using MenuAvto_UI's fuelMinutes.
    /// </summary>
    public void resetFromGarage()
    {
        VehicleAddFuel();
        FPlayerPrefs.SetFloat(carUpgrade.carName + "_fuel", fuelCurr);

        UI_CarTimer.instance.setTimer(carUpgrade.carName, 2, MenuAvto_UI.instance.fuelMinutes);
    }
   

    private void updateIndicator()
    {
        percent = fuelCurr / fuelMax;
    }

    /// <summary>
    /// Every client receives this, but only the player whose PlayFabId matches marks the car empty
    /// and caps the parent controller's maxspeed at 5.
    /// </summary>
    [PunRPC]
    public void VehicleNoFuel(string playfabID)
    {
        if(PlayerData.PlayFabId == playfabID)
        {
            Debug.LogError("VehicleNoFuel");
            isNoFuel = true;
            gameObject.GetComponentInParent<RCC_CarControllerV3>().maxspeed = 5;
        }
    }

    public void addFuelToPlayer(string playfabID)
    {
        this.photonView.RPC("VehicleAddFuel", PhotonTargets.All, playfabID);
    }

    /// <summary>
    /// With an ID, each client refills every car carrying that ID through the empty-ID branch, and
    /// the matching player also saves the fuelMax of its Player-tagged car. With no ID, this car
    /// fills to tank.fuel times def.fuel; for example, 1.2 × 50 gives 60.
    /// </summary>
    [PunRPC]
    public void VehicleAddFuel(string playfabID = "")
    {
        if (playfabID != string.Empty)
        {
            CarInnerCharacteristics[] cars = GameObject.FindObjectsOfType<CarInnerCharacteristics>();
            for(int i = 0; i < cars.Length;i++)
            {
                if (cars[i].playfabID == playfabID)
                {
                    cars[i].GetComponent<FuelController2>().VehicleAddFuel();
                }
            }

            if (PlayerData.PlayFabId == playfabID)
            {
                FPlayerPrefs.SetFloat(GameObject.FindGameObjectWithTag("Player").GetComponent<CarUpgrade>().carName + "_fuel",
                    GameObject.FindGameObjectWithTag("Player").GetComponent<FuelController2>().fuelMax);
            }
        }
        else
        {
            SetVehicleFuel(true, carUpgrade.tank.fuel * carUpgrade.def.fuel);
            if (!vehicleDamage.isDestroy)
            {
                gameObject.GetComponentInParent<RCC_CarControllerV3>().maxspeed = carUpgrade.engine.speed * carUpgrade.def.speed_max;
            }
        }
    }

    public void consumFuel(float km)
    {
        // The level may go negative here until checkFuel clamps it.
        fuelCurr -= km * fuelConsumPerKM;

        checkFuel();
    }

    public void addFuel()
    {
        fuelCurr = fuelMax;

        checkFuel();
    }

    private void checkFuel()
    {
        // In these scenes the level still drops, but it is not clamped, speed-limited or saved.
        if (SceneManager.GetActiveScene().name == "football" || SceneManager.GetActiveScene().name == "derbi" || SceneManager.GetActiveScene().name == "tutorial")
        {
            return;
        }

        // Проверяем на корректность данных
        if (fuelCurr <= 0)
        {
            fuelCurr = 0;
        }

        if (fuelCurr > fuelMax)
        {
            fuelCurr = fuelMax;
        }

        // Если топлива меньше 4% то машина глохнет
        if (fuelCurr < (fuelMax / 25))
        {
            Debug.LogError("checkFuel nofuel");
            // With fuelMax 60 the cut-off is 2.4, below which maxspeed becomes 5.
            carController.maxspeed = 5;
        }

        // Отображаем проценты
        percent = fuelCurr / fuelMax;
        // Saved on every call, so each frame of movement writes to prefs.
        FPlayerPrefs.SetFloat(carUpgrade.carName + "_fuel", fuelCurr);

        // проверка на наличие заправок
        if (stantions != null)
        {
            stantions = GameObject.FindObjectsOfType<HelpStantion>();
            for (int i = 0; i < stantions.Length; i++)
            {
                if (stantions[i].isRepair)
                {
                    UI_Map.instance.callHelp(stantions[i].transform, 15, (percent < 0.3f ? false: true));
                }
            }
        }
    }


}
