/*
 * Redeems the code typed into couponText through PlayFab's RedeemCoupon, against catalog version
 * "BONUS CODE". A message dialog stays up while the request runs. Both callbacks close it with
 * CloseAll before showing an alert, and on success the granted items go to
 * AccountManager.addCoupon.
 */
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using SmartLocalization;
using PlayFab.ClientModels;
using PlayFab;

public class UI_Coupon : MonoBehaviour
{
    public Text couponText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void applyCoupon()
    {
        // An empty field sends no request and opens no dialog.
        if (couponText.text == string.Empty)
        {
            return;
        }

        RedeemCouponRequest request = new RedeemCouponRequest();
        request.CatalogVersion = "BONUS CODE";
        request.CouponCode = couponText.text;

        PlayFabClientAPI.RedeemCoupon(request, redeemCouponResult, onError);

        // The dialog opens after the request is sent, and the PlayFab callbacks close it.
        UI_Controller.instance.openDialog("Message", FindObjectOfType<Localisation>().GetText("т_применяемКупон"));
    }

    void redeemCouponResult(RedeemCouponResult res)
    {
        UI_Controller.instance.openDialog("CloseAll");

        // Gives what the coupon's entry in Cupons holds for the coupon item granted.
        AccountManager.instance.addCoupon(res.GrantedItems);
        AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_использовалиКупон"));
    }

    void onError(PlayFabError error)
    {
        UI_Controller.instance.openDialog("CloseAll");

        AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_купонНеДействителен"));
    }
}
