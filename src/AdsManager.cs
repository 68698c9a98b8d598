/*
 * Routes interstitial and rewarded ad requests between Unity Ads and AdMob through one persistent
 * instance. GetReady polls both networks every half second and caches the readiness flags that
 * ShowRewardedAd reads. Session counters cap how many ads are shown. A finished Unity rewarded
 * video calls RewardedFinished, which raises AdsFinished for subscribers.
 */
using System;
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsManager : MonoBehaviour
{
    /// <summary>
    /// Starting with an empty delegate lets AdsFinished() be raised with no subscribers and no null
    /// check.
    /// </summary>
    public event Action AdsFinished = delegate { };

    public bool adsReady, admobReady;
    private bool unityAdsReady;
    private int countUAdsReward, countAdMobReward;

    public static AdsManager instance;

    private int countRewardAds, countAds;

    void Start()
    {
        // A later duplicate destroys itself, so the first instance and its counters survive.
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID"); //Game ID
        GetReady();
    }

    public void ShowAds()
    {
        // Interstitials stop after three rewarded ads or four interstitials, and these counters
        // are never reset here.
        if (countRewardAds < 3 && countAds < 4)
        {
            if (Advertisement.IsReady())
            {
                Advertisement.Show();
                countAds++;
            }
            else
            {
                AdMobController.instance.ShowInter();
                countAds++;
            }
        }
    }

    public void ShowRewardedAd()
    {
        // Unity Ads gets the first six rewards. After that, or when it isn't ready, AdMob is used
        // if its cached flag is set.
        if (countUAdsReward < 6 && unityAdsReady)
        {
            ShowRewardedUnityAd();
        }
        else if (admobReady)
        {
            ShowRewardedAdMob();
        }
    }

    #region ADMOB

    void ShowRewardedAdMob()
    {
        AdMobController.instance.ShowRewarded();

        countAdMobReward += 1;
        countRewardAds += 1;
    }


    #endregion

    #region UNITYADS

    void ShowRewardedUnityAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Counted before the result arrives, so skipped or failed videos still count toward
            // the limits.
            countUAdsReward += 1;
            countRewardAds += 1;

            var options = new ShowOptions { resultCallback = HandleShowResultUnityAds };

            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResultUnityAds(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");

                RewardedFinished();

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }
    #endregion

    void GetReady()
    {
        unityAdsReady = Advertisement.IsReady("rewardedVideo");

        if (AdMobController.instance)
        {
            // With no AdMobController, admobReady keeps its previous value.
            admobReady = AdMobController.instance.ad.isRewardedVideoReady();
        }

        if ((unityAdsReady && countUAdsReward < 6) || admobReady)
        {
            adsReady = true;
        }
        else
        {
            adsReady = false;
        }

        // Reschedules itself, forming a 0.5-second polling loop.
        Invoke("GetReady", 0.5f);
    }

    public void RewardedFinished()
    {
        AdsFinished();
    }
}
