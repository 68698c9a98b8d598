/*
 * Lets the player set ride height and anti-roll with one scrollbar, then pay Bucks to keep them.
 * On enable, the scrollbar is placed at the car's current clearance as a fraction of its min–max
 * range. Each scrollbar change maps that fraction back onto both ranges. It applies anti-roll at
 * once and restarts a coroutine that eases clearance toward the target. The purchase stores the
 * last chosen pair through ShopManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ClearanceMenu : MonoBehaviour
{
    /// <summary>
    /// Holds the running tween, or null when none runs; kept so a newer slider value can stop the
    /// older tween.
    /// </summary>
    private Coroutine cor_SetClearance;
    /// <summary>
    /// Tween progress per second: at 3 the counter reaches 1 after about a third of a second.
    /// </summary>
    [SerializeField]
    private float сlearanceSetSpeed = 3f;
    public int price;
    private float valClearance;
    private float valAntiRoll;
    public Text priceUI;

    void Start()
    {
        priceUI.text = price.ToString();
    }

    void OnEnable()
    {
        // SetAntiRoll writes to this controller, so the reference is fetched before the scrollbar
        // can call in.
        if (!GameManager.instance.carSpecifications.rCC_CarControllerV3)
            GameManager.instance.carSpecifications.SetRCC_CarControllerV3();

        SetScroll();
    }

    protected void SetScroll()
    {
        float total = GameManager.instance.carSpecifications.maxClearance - GameManager.instance.carSpecifications.minClearance;

        float current = GameManager.instance.carSpecifications.Clearance - GameManager.instance.carSpecifications.minClearance;

        // Example: min 0.2, max 0.6 and clearance 0.3 give 0.1 / 0.4 = 0.25.
        float value = current / total;

        GetComponent<Scrollbar>().value = value;
    }

    /// <summary>
    /// Called by the scrollbar. With percent 0.5, min 0.2 and max 0.6, valClearance = 0.2 + 0.4 *
    /// 0.5 = 0.4. Anti-roll is applied at once, but clearance eases toward valClearance.
    /// </summary>
    public void SetClearence(float percent)
    {
        float total = GameManager.instance.carSpecifications.maxClearance - GameManager.instance.carSpecifications.minClearance;

        valClearance = GameManager.instance.carSpecifications.minClearance + (total * percent);

        SetAntiRoll(percent);

        // Stopping first keeps two tweens from writing Clearance at once; the new one starts from
        // where the old one stopped.
        if (cor_SetClearance != null)
        {
            StopCoroutine(cor_SetClearance);
        }
        cor_SetClearance = StartCoroutine(DoSetClearance(valClearance));

    }

    private void SetAntiRoll(float percent)
    {
        float total = GameManager.instance.carSpecifications.maxAntiRoll - GameManager.instance.carSpecifications.minAntiRoll;

        valAntiRoll = GameManager.instance.carSpecifications.minAntiRoll + (total * percent);

        GameManager.instance.carSpecifications.rCC_CarControllerV3.antiRollFrontHorizontal = valAntiRoll;
        GameManager.instance.carSpecifications.rCC_CarControllerV3.antiRollRearHorizontal = valAntiRoll;
    }

    IEnumerator DoSetClearance(float val)
    {
        float startVal = GameManager.instance.carSpecifications.Clearance;

        float counter = 0;

        while (counter < 1)
        {
            counter += Time.deltaTime * сlearanceSetSpeed;
            // Clamping makes the last frame land exactly on val.
            if (counter > 1) counter = 1;

            GameManager.instance.carSpecifications.Clearance = Mathf.Lerp(startVal, val, counter);

            yield return null;
        }

        cor_SetClearance = null;
    }

    /// <summary>
    /// Saves the last values chosen on the slider, not necessarily the values shown after the tween
    /// ends. If SetClearence was never called, valClearance and valAntiRoll are still 0.
    /// </summary>
    public void BuyClearance()
    {
        if (GameManager.instance.Bucks >= price)
        {
            GameManager.instance.Bucks -= price;
            ShopManager.instance.SaveClearance(valClearance, valAntiRoll);
            FindObjectOfType<InitMainMenu>().UpdateMoneyUI();
        }
    }
}
