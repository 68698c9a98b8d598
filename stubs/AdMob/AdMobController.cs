// Stand-in for the game's AdMob wrapper (AdMobController): always ready; a rewarded video finishes at
// once and is reported to AdsManager.RewardedFinished. Nothing is shown.
using UnityEngine;

public class AdMobController : MonoBehaviour
{
    public static AdMobController instance;

    public readonly Ads ad = new Ads();

    // Host/test hooks: how many ads were shown.
    public int interstitialsShown;
    public int rewardedShown;

    public class Ads
    {
        public bool isRewardedVideoReady()
        {
            return true;
        }
    }

    static AdMobController()
    {
        EngineHost.Resetting += () => instance = null;
    }

    void Awake()
    {
        instance = this;
    }

    public void ShowInter()
    {
        interstitialsShown++;
        Debug.Log("AdMob: interstitial shown");
    }

    public void ShowRewarded()
    {
        rewardedShown++;
        Debug.Log("AdMob: rewarded video finished");
        if (AdsManager.instance != null)
            AdsManager.instance.RewardedFinished();
    }
}
