/*
 * Drives the pause panel. On each enable it shows the loaded scene name, and each button hides the
 * panel and calls the matching ad-based action on HelpMenu. Update refreshes the clock and shows
 * the three buttons only while AdsManager.instance.adsReady is true.
 */
using System;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class PauseControl : MonoBehaviour {
    public GameObject btn_repeir, btn_goBase, btn_Fuel;
    public Text nameMap, curTime;
    public GameObject wpause;

    private void OnEnable()
    {
        nameMap.text = Application.loadedLevelName;
    }

    public void Repair()
    {
        gameObject.SetActive(false);
        FindObjectOfType<HelpMenu>().click_RepairStantionAds();
    }
    public void Fuel()
    {
        gameObject.SetActive(false);
        FindObjectOfType<HelpMenu>().click_FuelStationAds();
    }
    public void Base()
    {
        gameObject.SetActive(false);
        FindObjectOfType<HelpMenu>().returToBaseAds();
    }

    void Update()
    {
        // The parts are not zero-padded, so 9:05:03 shows as 9:5:3.
        curTime.text = DateTime.Now.Hour + ":" + DateTime.Now.Minute + ":" + DateTime.Now.Second;
        btn_Fuel.SetActive(AdsManager.instance.adsReady);
        btn_goBase.SetActive(AdsManager.instance.adsReady);
        btn_repeir.SetActive(AdsManager.instance.adsReady);
    }
}
