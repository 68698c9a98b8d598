using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD's car panel: the fuel bar and the charging-module bar (240 wide when full, as
/// FuelController sizes them) and the repair timer text. setup binds it to the player's car, whose
/// fuel level the bar then follows.
/// </summary>
public class CarCharacteristicsUI : MonoBehaviour
{
    public GameObject fuelIndicator;
    public GameObject сhargingModuleIndicator;
    public Text timerIdicator;

    private FuelController2 fuel;

    public void setup(GameObject car)
    {
        fuel = car.GetComponent<FuelController2>();
    }

    void Update()
    {
        if (fuel == null || fuel.fuelMax <= 0)
        {
            return;
        }
        RectTransform bar = fuelIndicator.GetComponent<RectTransform>();
        bar.sizeDelta = new Vector2(240 * Mathf.Clamp01(fuel.fuelCurr / fuel.fuelMax), bar.sizeDelta.y);
    }
}
