/*
 * Lets the player scale the car's wheels with a scrollbar and pay Bucks to keep the size. On
 * enable the scrollbar is placed from the current size as a fraction of the min–max range. Each
 * scrollbar change maps back onto that range and restarts a coroutine that eases the wheels there.
 * The purchase saves the last chosen size.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WheelSizeMenu : MonoBehaviour
{
    private Coroutine cor_SetWheelSize;
    [SerializeField]
    private float wheelSizeSetSpeed = 3f;
    public int price;
    private float valWheelSize;
    public Text priceUI;

    void Start()
    {
        priceUI.text = price.ToString();
    }

    void OnEnable()
    {
        if (!GameManager.instance.carSpecifications.rCC_CarControllerV3)
            GameManager.instance.carSpecifications.SetRCC_CarControllerV3();

        SetScroll();
    }

    protected void SetScroll()
    {
        float total = GameManager.instance.carSpecifications.maxWheelSize - GameManager.instance.carSpecifications.minWheelSize;

        // Only the x component is read; the tween below sets all three components to the same
        // value.
        float current = GameManager.instance.carSpecifications.WheelsSize.x - GameManager.instance.carSpecifications.minWheelSize;

        float value = current / total;

        GetComponent<Scrollbar>().value = value;
    }

    public void SetWheelSize(float percent)
    {
        float total = GameManager.instance.carSpecifications.maxWheelSize - GameManager.instance.carSpecifications.minWheelSize;

        // Example: min 0.8, max 1.2 and percent 0.25 give 0.8 + 0.4 × 0.25 = 0.9.
        valWheelSize = GameManager.instance.carSpecifications.minWheelSize + (total * percent);

        // A running tween is stopped first, so only one coroutine writes WheelsSize.
        if (cor_SetWheelSize != null)
        {
            StopCoroutine(cor_SetWheelSize);
        }
        cor_SetWheelSize = StartCoroutine(DoWheelSize(valWheelSize));
    }

    IEnumerator DoWheelSize(float val)
    {
        Vector3 startVal = GameManager.instance.carSpecifications.WheelsSize;

        float counter = 0;

        while (counter < 1)
        {
            counter += Time.deltaTime * wheelSizeSetSpeed;
            if (counter > 1) counter = 1;

            GameManager.instance.carSpecifications.WheelsSize = Vector3.Lerp(startVal, new Vector3(val, val, val), counter);

            yield return null;
        }

        cor_SetWheelSize = null;
    }

    public void BuyWheelSize()
    {
        if (GameManager.instance.Bucks >= price)
        {
            GameManager.instance.Bucks -= price;
            // Saves the last slider value, not necessarily the size shown if the tween is still
            // running; 0 if the slider never moved.
            ShopManager.instance.SaveWheelSize(valWheelSize);
            FindObjectOfType<InitMainMenu>().UpdateMoneyUI();
        }
    }
}
