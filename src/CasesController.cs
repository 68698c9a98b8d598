/*
 * Tracks the player's case count and its UI. Start registers the singleton; changeNumCase edits
 * PlayerData.cases, sends it to AccountManager and rebuilds one button per case, each opening
 * CaseWindow. A finished rewarded ad grants one case, and Update switches between the ad button
 * and a countdown to the next ad based on DailyRewards.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleRex;

public class CasesController : MonoBehaviour
{
	public static CasesController instance;
	public GameObject casePrefab;
	public Transform casePrefabParent;
	public const string NUM_CASES = "NumCases";
	public CaseWindow caseWindow;
	public GameObject noCasesLabel;
	public GameObject btnAD,AD;
	private bool isTimerView_AD;
	private float timerView_AD,timeViewAD = 3;
	public GameObject timerGO;
	public Text timer;
	private List<GameObject> cases = new List<GameObject> ();
	private AdsManager ads;

	void Start ()
	{
		instance = this;
		ads = FindObjectOfType<AdsManager> ();
	}

	void GetFreeCase(){
		// Unsubscribing first means each viewAd subscription pays out once.
		ads.AdsFinished -= GetFreeCase;

        DailyRewards.instance.ClaimAD ();
		changeNumCase(1,true);

		if (GoogleAnalyticsV3.instance) {
			GoogleAnalyticsV3.instance.LogEvent ("garage", "buy", "case", 1);
		}
	}

	void Update ()
	{

		if (isTimerView_AD) {
			if (timerView_AD < timeViewAD) {
				timerView_AD += Time.deltaTime;
			} else {
				timerView_AD = 0;
				viewAd (false);
                DailyRewards.instance.ClaimAD();
				changeNumCase(1,true);
			}
		}

        if (!DailyRewards.isCanAD) {
            // Toggles only when the shown state is wrong, not every frame.
            if (!timerGO.activeSelf || btnAD.activeSelf) {
				viewTimerAD (true);
			}
            // Time left is lastADTime plus 24 hours minus now: an ad at 10:00 checked at 16:30
            // leaves 17:30:00.
            var timeLeft = (DailyRewards.instance.lastADTime - DailyRewards.instance.now).Add(new System.TimeSpan(0, 24, 0, 0));
			if (timeLeft.TotalSeconds <= 0) {				DailyRewards.instance.CheckAD();
			} else {				timer.text = string.Format ("{0:D2}:{1:D2}:{2:D2}" ,timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
			}
		}else{
			if (timerGO.activeSelf || !btnAD.activeSelf) {
				viewTimerAD (false);
			}
		}
	}

	public void updateCases ()
	{
		for (int i = 0; i < cases.Count; i++) {
			Destroy (cases[i]);
		}
		// Every rebuild calls init(true) on fresh objects, so case contents are rerolled whenever
		// the count changes.
		cases = new List<GameObject> ();

		for (int i = 0; i < PlayerData.cases; i++) {
			var obj = Instantiate (casePrefab);
			cases.Add (obj);
			obj.transform.SetParent (casePrefabParent);
			obj.transform.localScale = Vector3.one;
			Case container = obj.GetComponent<Case> ();
			container.init (true);
			// The lambda captures this iteration's container, so each button opens its own case.
			obj.GetComponent<Button>().onClick.AddListener (() => {
				caseWindow.Open (container);
			});
		}
		if (PlayerData.cases <= 0) {
			noCasesLabel.SetActive (true);
		} else {
			noCasesLabel.SetActive (false);
		}
	}

	public void viewAd(bool isView){
		// After three ads the countdown is shown instead of another ad.
		if (DailyRewards.numAD >= 3) {
			viewTimerAD (true);
		} else {
			ads.AdsFinished += GetFreeCase;
			ads.ShowRewardedAd ();
		}
	}

	void viewTimerAD(bool isView){
		btnAD.SetActive (!isView);
		timerGO.SetActive (isView);
	}

	public void changeNumCase(int num, bool isAdd){
		if (isAdd) {
			PlayerData.cases += num;
		} else {
			PlayerData.cases -= num;
		}
		Dictionary<string, string> data = new Dictionary<string, string> ();
		data.Add ("cases", PlayerData.cases.ToString());
		AccountManager.instance.updateData (data);

		updateCases ();
	}

	public void btnBack(){
		UI_Controller.instance.openWindow ("MainMenu");
	}
}
