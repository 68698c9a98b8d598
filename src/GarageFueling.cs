/*
 * Sells an instant refuel for bucks from a garage panel. StartTimer opens the timer panel and
 * shows the current car's stored fuel as a percentage of its maximum tank. BuyFuel checks that the
 * balance covers priceBucks, then deducts it and refreshes the money display. It writes a full
 * tank under the car's fuel key, resets the TimedRewards component on the timer panel and hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using VacuumShaders.TerrainToMesh;

public class GarageFueling : MonoBehaviour {

    public Text timeUIText;
    public GameObject timerParentGo;
    public int priceBucks;

    bool internetConnectionFailure;

    public Text currentVehicleFuelUI;

    void Awake()
    {
    }

    void Update()
    {
    }

    public void BuyFuel()
    {
        // A balance exactly equal to the price is enough; a short balance does nothing.
        if(GameManager.instance.Bucks >= priceBucks)
        {
            GameManager.instance.Bucks -= priceBucks;

            FindObjectOfType<InitMainMenu>().UpdateMoneyUI();

            TankUp();
            timerParentGo.GetComponent<NiobiumStudios.TimedRewards>().Reset();
            timerParentGo.SetActive(false);
        }
    }

    void TankUp()
    {
        // The key is the car name plus a fixed suffix, so each car keeps its own fuel level.
        FPlayerPrefs.SetFloat(GameManager.instance.carSpecifications.carName + "_currentTank", GameManager.instance.carInnerCharacteristics.GetMaxTank());
    }

    public void StartTimer()
    {
        float currentTank = FPlayerPrefs.GetFloat(GameManager.instance.carSpecifications.carName + "_currentTank", 0);

        timerParentGo.SetActive(true);

        // Example: 30 stored with a 60 maximum gives 30 * 100 / 60 = 50, shown as 50%; the int
        // cast truncates 33.3 to 33, and a car with nothing stored shows 0%.
        currentVehicleFuelUI.text = (int) (currentTank * 100 / GameManager.instance.carInnerCharacteristics.GetMaxTank()) + "%";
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
        timerParentGo.SetActive(false);
    }
}
