/*
 * Sells an instant repair for bucks from a garage panel. StartTimer opens the timer panel and,
 * when the car's vehicleHealth is nonzero, shows currentHealth as a percentage of it. BuyRepair
 * checks that the balance covers priceBucks, then deducts it, refreshes the money display and
 * repairs the car. It then resets the TimedRewards component on the timer panel and hides the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VacuumShaders.TerrainToMesh;

public class GarageRepair : MonoBehaviour {

    public Text timeUIText;
    public GameObject timerParentGo;
    public int priceBucks;

    bool internetConnectionFailure;

    public Text currentVehicleDamageUI;

    void Awake()
    {
    }

    void Update()
    {
    }

    public void BuyRepair()
    {
        // A balance exactly equal to the price is enough; a short balance does nothing.
        if (GameManager.instance.Bucks >= priceBucks)
        {
            GameManager.instance.Bucks -= priceBucks;

            FindObjectOfType<InitMainMenu>().UpdateMoneyUI();

            GameManager.instance.vehicleDamage.Repair(string.Empty);
            timerParentGo.GetComponent<NiobiumStudios.TimedRewards>().Reset();
            timerParentGo.SetActive(false);
        }
    }

    public void StartTimer()
    {
        timerParentGo.SetActive(true);

        // A zero vehicleHealth leaves the previous text in place; for example, currentHealth 75 of
        // 150 gives 75 * 100 / 150 = 50, shown as 50%.
        if(GameManager.instance.vehicleDamage.vehicleHealth != 0)
             currentVehicleDamageUI.text =  GameManager.instance.vehicleDamage.currentHealth * 100 / GameManager.instance.vehicleDamage.vehicleHealth + "%";
    }


    void ShowErrorMessage()
    {
        print("ShowErrorMessage");

        internetConnectionFailure = true;
        timeUIText.text = "Нет сети";
    }

    void RepairCar()
    {
        GameManager.instance.vehicleDamage.Repair(string.Empty);
        timerParentGo.GetComponent<NiobiumStudios.TimedRewards>().Reset();
        timerParentGo.SetActive(false);
    }
}
