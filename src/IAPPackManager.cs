/*
 * Chooses which bundle panel and random offer the shop shows, and counts down a two-day window
 * that starts the first time Init runs. Init reads receipts through IAPManager's store controller,
 * so it needs purchasing initialized. CheckTimer reschedules itself each second and fills the
 * timer texts in the Garage scene.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.SceneManagement;


public class IAPPackManager : MonoBehaviour {

	public GameObject pack_start;
	public GameObject pack_3in1;
	public GameObject pack_gold;

	public Text timer;
	public Text timer2;
	public Text timerScreen;

	public static IAPPackManager instance;

	public GameObject offerStart;
	public GameObject offer3in1;
	public GameObject offerGold;

	private int _startDate;
	private bool isNotReady=false;

	public void Init(){
		SetOffer();
		if (!ObscuredPrefs.HasKey ("TimeSTART")) {
			ObscuredPrefs.SetInt ("TimeSTART", getCurrentUnixTime ());
		}
		ObscuredPrefs.Save ();
		// The start pack shows until it is bought or its window lapses, then the 3-in-1 pack
		// shows; once the 3-in-1 is bought, the gold pack overrides both.
		if (IAPManager.instance.controller.products.WithID (IAPManager.ID_STARTPACK).hasReceipt || daysGone ()) {
			pack_start.SetActive (false);
			pack_3in1.SetActive (true);
			pack_gold.SetActive (false);
		} else {
			pack_start.SetActive (true);
			pack_3in1.SetActive (false);
			pack_gold.SetActive (false);
		}
		if (IAPManager.instance.controller.products.WithID (IAPManager.ID_3in1).hasReceipt) {
			pack_start.SetActive (false);
			pack_3in1.SetActive (false);
			pack_gold.SetActive (true);
		}
		CheckTimer ();
	}
	private void SetOffer(){
		// Integer Random.Range excludes the maximum. Half the time no offer shows; otherwise the
		// roll is 0 to 3, and 0 also shows nothing, so each offer branch has a 1 in 8 chance.
		var a = Random.Range (0, 2);
		if (a == 1) {
			a=Random.Range (0, 4);
			if (a == 1) {
				if (!IAPManager.instance.controller.products.WithID (IAPManager.ID_STARTPACK).hasReceipt && !daysGone ()) {
					offerStart.SetActive (true);
				} else {
					offerGold.SetActive (true);
				}

			} else if (a == 2) {
				offerGold.SetActive (true);
			} else if (a == 3) {
				offer3in1.SetActive (true);
			}
		}
	}
	private bool daysGone(){
		_startDate = ObscuredPrefs.GetInt ("TimeSTART", 0);
		// 172800 seconds is two days, and a clock earlier than the start also counts as expired.
		// isNotReady is never cleared, so once true it stays true.
		if ((getCurrentUnixTime () - _startDate < 0) || (getCurrentUnixTime () - _startDate > 172800)) {
			isNotReady = true;
		}
		return isNotReady;
	}
	void Start () {
		DontDestroyOnLoad (this);
		instance = this;
		Init ();
	}


	void CheckTimer(){
		if (!isNotReady && Application.loadedLevelName=="Garage") {
			if (daysGone ()) {
				Init ();
			}
			int timeLeft = getCurrentUnixTime () - _startDate;
			// timeLeft holds elapsed seconds. After one hour, 169200 s remain, giving 1 day, 23
			// hours, 0 minutes and 0 seconds, shown as 1:23:0:0.
			int days = (172800 - timeLeft) / (24 * 3600);

			int hours = (172800 - timeLeft - days * 24 * 3600) / 3600;

			int minutes = (172800 - timeLeft - days * 24 * 3600 - hours * 3600) / 60;

			int seconds = (172800 - timeLeft - days * 24 * 3600 - hours * 3600 - minutes * 60);

			timer.text = string.Empty+days+":"+hours+":"+minutes+":"+seconds;
			timerScreen.text = string.Empty+days+":"+hours+":"+minutes+":"+seconds;
			timer2.text = timer.text;
		}
		Invoke ("CheckTimer", 1);
	}


	int getCurrentUnixTime(){
		System.DateTime span=new System.DateTime(1970,1,1);
		int currentTime=(int)(System.DateTime.UtcNow-span).TotalSeconds;

		return currentTime;
	}

}
