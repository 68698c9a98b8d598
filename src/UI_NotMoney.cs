/*
 * Shows the shortage window for soft ("SC") or hard ("GC") currency and offers three ways out: a
 * store purchase, a rewarded ad, or the shop window. setupWindow must run first, since it sets the
 * currency code that every button branches on and finds the AdsManager that click_AD uses. A
 * finished ad calls GetFreeMoney, which credits moneyForAD in SC, alerts the player and closes the
 * window.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_NotMoney : MonoBehaviour {

    public Text text_moneyTitle;
    public Text text_goldTitle;
    public Text text_moneyBuy;
    public Text text_goldBuy;
    public Text text_moneyAD;

    public GameObject icon_SC_Title;
    public GameObject icon_GC_Title;
    public GameObject icon_SC;
    public GameObject icon_GC;

    string currVC;

    public GameObject AD;
    public float timeViewAD;
    public int moneyForAD;
    bool isTimerView_AD;
    float timerView_AD;

    public int moneyForBuy;
    public int goldForBuy;

    public GameObject btn_AdOffer;
    public GameObject btn_AdOffenDotnReady;
    void GetFreeMoney()
    {
        // Unsubscribes itself first, so one ad pays out once and later ads do not credit this
        // window again.
        ads.AdsFinished -= GetFreeMoney;
        AccountManager.instance.addVC(moneyForAD, "SC");
        AccountManager_UI.instance.viewAlert("" + moneyForAD + Object.FindObjectOfType<Localisation>().GetText("т_баксовЗачислено"));
        gameObject.SetActive(false);
    }


    AdsManager ads;

    void Update()
    {
        if (isTimerView_AD)
        {
            if (timerView_AD < timeViewAD)
            {
                timerView_AD += Time.deltaTime;
            }
            else
            {
                timerView_AD = 0;
                isTimerView_AD = false;
                AD.SetActive(false);
                GetFreeMoney();
            }
        }
    }

    public void setupWindow (int money_, string VC)
    {
        ads = FindObjectOfType<AdsManager>();
       
        // Both title labels get the amount, and only the one matching the currency stays visible.
        // A code other than SC or GC hides every label and icon.
        text_moneyTitle.text = "" + money_;
        text_goldTitle.text = "" + money_;
        currVC = VC;
        text_moneyTitle.gameObject.SetActive(currVC == "SC");
        text_goldTitle.gameObject.SetActive(currVC == "GC");
        icon_SC_Title.SetActive(currVC == "SC");
        icon_GC_Title.SetActive(currVC == "GC");
        icon_SC.SetActive(currVC == "SC");
        icon_GC.SetActive(currVC == "GC");
        text_moneyBuy.gameObject.SetActive(currVC == "SC");
        text_goldBuy.gameObject.SetActive(currVC == "GC");
        if (currVC == "SC") {
            text_moneyBuy.text = "" + moneyForBuy;
        }
        if (currVC == "GC") {
            text_goldBuy.text = "" + goldForBuy;
        }

        text_moneyAD.text = "" + moneyForAD;


        // Without an AdsManager both ad buttons keep their previous visibility.
        if (ads)
        {
            btn_AdOffer.SetActive(ads.adsReady);
            btn_AdOffenDotnReady.SetActive(!ads.adsReady);
        }

    }

    public void click_Buy ()
    {
        if (currVC == "SC") {
            IAPManager.instance.OnPurchaseClicked(IAPManager.ID_BUCKSPACK_3);
        }
        if (currVC == "GC") {
            IAPManager.instance.OnPurchaseClicked(IAPManager.ID_GOLDPACK_3);
        }
        gameObject.SetActive(false);
    }

    public void click_AD ()
    {
        // Removing before adding keeps a single subscription when the button is pressed again
        // before the ad ends.
        ads.AdsFinished -= GetFreeMoney;
        ads.AdsFinished += GetFreeMoney;
        ads.ShowRewardedAd();
    }

    public void click_Shop ()
    {
        UI_Controller.instance.openMenu(false);
        // Both currencies open the same Money window.
        if (currVC == "SC") {
            UI_Controller.instance.openWindow("Money");
        }
        if (currVC == "GC") {
            UI_Controller.instance.openWindow("Money");
        }

        gameObject.SetActive(false);
    }
}
