/*
 * Keeps per-car repair and fuel countdowns. setTimer fixes an end time as now plus some minutes
 * and saves it in FPlayerPrefs, loadTimer reads it back and starts a fresh timer when none is
 * stored, and Update compares the end times with the clock about once a second. The clock
 * throughout is DailyRewardsCore<DailyRewards>.instance.now, and the car checked is
 * MenuAvto_UI.instance.carUpgrade. When a timer has run out for that car while it is damaged or
 * not full, Update hands off to MenuAvto_UI's resetRepair or resetFuel. carName holds whichever
 * car was passed in last, and both timers share it.
 */
using UnityEngine;
using System;    //обязательно
using NiobiumStudios;

public class UI_CarTimer : MonoBehaviour
{

    public static UI_CarTimer instance;

    /// <summary>
    /// Seconds gathered since the last check; Update runs the comparison once this passes 1, then
    /// starts again from 0.
    /// </summary>
    public float timerForUpdate;
    public DateTime timer_End_Repair, timer_End_Fuel;
    public TimeSpan timer_Left_Repair, timer_Left_Fuel;
    public double sec_repair, sec_fuel;
    public string carName;

    void Start()
    {
        instance = this;
    }

    void Update()
    {
        // F3 wipes every FPlayerPrefs key, which also drops the saved end times.
        if (Input.GetKeyDown(KeyCode.F3))
        {
            FPlayerPrefs.DeleteAll();
        }

        // Nothing is checked until the garage menu and its current car exist.
        if (MenuAvto_UI.instance == null || MenuAvto_UI.instance.carUpgrade == null) return;

        if (timerForUpdate > 1)
        {
            timerForUpdate = 0;

            timer_Left_Repair = timer_End_Repair.Subtract(DailyRewardsCore<DailyRewards>.instance.now);
            timer_Left_Fuel = timer_End_Fuel.Subtract(DailyRewardsCore<DailyRewards>.instance.now);

            sec_repair = timer_Left_Repair.TotalSeconds;
            sec_fuel = timer_Left_Fuel.TotalSeconds;

            // A timer is only acted on for the car its end time was last set for, and only when
            // there is something to restore; an expired timer on a car at full health or with a
            // full tank does nothing.
            if (sec_repair <= 0 && carName == MenuAvto_UI.instance.carUpgrade.carName && MenuAvto_UI.instance.carUpgrade.GetComponent<VehicleDamage>().currentHealth < MenuAvto_UI.instance.carUpgrade.GetComponent<VehicleDamage>().vehicleHealth)
            {
                MenuAvto_UI.instance.resetRepair();
            }
            if (sec_fuel <= 0 && carName == MenuAvto_UI.instance.carUpgrade.carName && MenuAvto_UI.instance.carUpgrade.GetComponent<FuelController2>().fuelCurr < MenuAvto_UI.instance.carUpgrade.GetComponent<FuelController2>().fuelMax)
            {
                MenuAvto_UI.instance.resetFuel();
            }
        }
        else
        {
            timerForUpdate += Time.deltaTime;
        }
    }

    /// <summary>
    /// timerType_ 0 is rejected, and 1 or 2 picks the repair or fuel key. The end time is built
    /// from now without its fraction of a second, then onMinutes is added: with now at 14:05:30.7
    /// and onMinutes 30 the end is 14:35:30, and timer_Left starts at 29:59.3.
    /// </summary>
    public void setTimer (string carName_, int timerType_, int onMinutes)
    {
        //timerType_ 1 - repair, 2 - fuel

        if (timerType_ == 0)
        {
            Debug.LogError("timerType_ == 0");
            return;
        }

        carName = carName_;
        string timerKey = "";
        if (timerType_ == 1)
        {
            timerKey = "timer_Repair";
        }
        if (timerType_ == 2)
        {
            timerKey = "timer_Fuel";
        }

        DateTime timerEnd = new DateTime(DailyRewardsCore<DailyRewards>.instance.now.Year, DailyRewardsCore<DailyRewards>.instance.now.Month, DailyRewardsCore<DailyRewards>.instance.now.Day, DailyRewardsCore<DailyRewards>.instance.now.Hour, DailyRewardsCore<DailyRewards>.instance.now.Minute, DailyRewardsCore<DailyRewards>.instance.now.Second);
        timerEnd = timerEnd.AddMinutes(onMinutes);

        if (timerType_ == 1)
        {
            timer_End_Repair = timerEnd;
            timer_Left_Repair = timer_End_Repair.Subtract(DailyRewardsCore<DailyRewards>.instance.now);
        }
        if (timerType_ == 2)
        {
            timer_End_Fuel = timerEnd;
            timer_Left_Fuel = timer_End_Fuel.Subtract(DailyRewardsCore<DailyRewards>.instance.now);
        }

        // Saved under carName_timer_Repair or carName_timer_Fuel as year, month, day, hour, minute
        // and second joined by slashes between > and /<; loadTimer reads this same layout back.
        FPlayerPrefs.SetString(carName + "_" + timerKey, ">" + timerEnd.Year + "/" + timerEnd.Month + "/" + timerEnd.Day + "/" + timerEnd.Hour + "/" + timerEnd.Minute + "/" + timerEnd.Second + "/<");
    }

    public void loadTimer(string carName_, int timerType_)
    {
        //timerType_ 1 - repair, 2 - fuel

        if (timerType_ == 0)
        {
            Debug.LogError("timerType_ == 0");
            return;
        }

        carName = carName_;
        string timerKey = "";
        if (timerType_ == 1)
        {
            timerKey = "timer_Repair";
        }
        if (timerType_ == 2)
        {
            timerKey = "timer_Fuel";
        }


        // The default string is built exactly as setTimer would build it for now plus 3 minutes,
        // so it parses the same way when the key is missing.
        DateTime timerEmpty = new DateTime(DailyRewardsCore<DailyRewards>.instance.now.Year, DailyRewardsCore<DailyRewards>.instance.now.Month, DailyRewardsCore<DailyRewards>.instance.now.Day, DailyRewardsCore<DailyRewards>.instance.now.Hour, DailyRewardsCore<DailyRewards>.instance.now.Minute, DailyRewardsCore<DailyRewards>.instance.now.Second);
        timerEmpty = timerEmpty.AddMinutes(3);
        string emptyStr = ">" + timerEmpty.Year + "/" + timerEmpty.Month + "/" + timerEmpty.Day + "/" + timerEmpty.Hour + "/" + timerEmpty.Minute + "/" + timerEmpty.Second + "/<";

        string storedTimer = FPlayerPrefs.GetString(carName + "_" + timerKey, emptyStr);
        // The six parts are taken as year, month, day, hour, minute and second; int.Parse throws
        // if any part is not a number.
        string[] splits = AccountManager.instance.rasparseStrFromDB(storedTimer, 6);
        DateTime timerLoad = new DateTime(int.Parse(splits[0]), int.Parse(splits[1]), int.Parse(splits[2]), int.Parse(splits[3]), int.Parse(splits[4]), int.Parse(splits[5]));

        Debug.Log("ЗАГРУЗИЛИ ВРЕМЯ ОКОНЧАНИЯ РЕМОНТА/ЗАПРАВКИ: " + timerLoad.ToLongTimeString() + " / " + timerType_);

        if (timerType_ == 1)
        {
            timer_End_Repair = timerLoad;
            timer_Left_Repair = timer_End_Repair.Subtract(DailyRewardsCore<DailyRewards>.instance.now);

            // A stored value equal to the default means nothing usable was found, so a new timer
            // with the menu's configured minutes replaces the 3-minute placeholder and is saved.
            if (storedTimer == emptyStr)
            {
                setTimer(carName_, timerType_, MenuAvto_UI.instance.repairMinutes);
            }
        }
        if (timerType_ == 2)
        {
            timer_End_Fuel = timerLoad;
            timer_Left_Fuel = timer_End_Fuel.Subtract(DailyRewardsCore<DailyRewards>.instance.now);

            if (storedTimer == emptyStr)
            {
                setTimer(carName_, timerType_, MenuAvto_UI.instance.fuelMinutes);
            }
        }
    }
}
