/*
 * Runs the local player's cargo job. It times the run, lowers the reward as cargo pieces are
 * counted, and ends the job with a result window. A start point calls viewKuzovBegin and sets
 * currPointStart, and startQuest then arms the timer and the reward. endQuest ends the job when
 * time runs out, when every piece has been counted, when the vehicle is damaged, or when the start
 * point completes it. The viewKuzov RPC shows or hides the trailer on every client and is buffered
 * for players who join later.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Collections.Generic;

public class Quest_Gruz_Controller : Photon.MonoBehaviour {

	public static Quest_Gruz_Controller instance;

	public List<Quest_Gruz_Start> listPointStart;

	public Quest_Gruz_Start currPointStart;
	public Quest local_Quest;
	public bool local_isTimer;
	public float local_Timer;
	public float local_Timer_Default = 100;
	public int reward_max;
	public Quest_Gruz_Waypoint local_PointEnd;

	public List<Quest_Gruz_Trailer> cargo;

	[HideInInspector]
	public List<GameObject> listGoGruz;

	public GameObject goParent;

	private string sceneName;

	private bool isViewKuzov;

	public int numItem;

	public int levelTrailer;

	public float countGruz;
	public float countGruzMax;

	public int reward;

	private bool isCalc;

	// Use this for initialization
	void Start () {
		sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;
		if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial) {
			return;
		}
		// A new empty object at the scene root. Cargo pieces owned locally are moved under it, so
		// they no longer follow the car's transform.
		goParent = new GameObject ();
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name == "Garage" || PlayerData.isTutorial) {
			return;
		}
		if (!this || !this.photonView || !this.photonView.isMine) {
			return;
		}
		init ();
	}

	private void init () {
		local_Timer_Default = 100;
		RCC_Camera.instance.distance = 5f;
		RCC_Camera.instance.height = 2f;
	}

	// Update is called once per frame
	void Update () {
		if (sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial) {
			return;
		}
		if (!this || !this.photonView || !this.photonView.isMine) {
			return;
		}

		// The first locally owned controller becomes the static instance once connected. Start
		// points wait for this assignment before they register.
		if (instance == null && PhotonNetwork.connected && this.photonView && this.photonView.isMine) {
			instance = this;
		}

		if (local_isTimer && this.photonView && this.photonView.isMine) {
			if (countGruz > 0) {
				// The reward falls in proportion to the counted pieces. With reward_max 100,
				// countGruzMax 4 and countGruz 1, it is round(100 * 3 / 4) = 75. At countGruz 0,
				// it keeps the full value set by startQuest.
				reward = Mathf.RoundToInt(reward_max * (countGruzMax-countGruz)/countGruzMax);
			}
			if (local_Timer > 0) {
				local_Timer -= Time.deltaTime;
			} else {
				local_isTimer = false;
				local_Timer = local_Timer_Default;
				endQuest (local_Quest.id, true, true, false);
			}
		}
	}

	public int getMaxReward () {
		return GetComponent<CarUpgrade> ().carry;
	}

	public void startQuest (string idQuest) {
		Debug.Log ("gruz startQuest "+idQuest);
		local_Quest = Quest_Data.instance.getQuest (idQuest);
		// This time was copied from the chosen end point by the start point's setupRandomPoint. A
		// value of 0 or less falls back to local_Timer_Default.
		if (local_Quest.time > 0) {
			local_Timer = local_Quest.time;
		} else {
			local_Timer = local_Timer_Default;
		}
		this.photonView.RPC ("viewKuzov", PhotonTargets.AllBuffered, true, idQuest);
		reward_max = getMaxReward ();
		reward = reward_max;
		local_isTimer = true;

		RCC_Camera.instance.distance = 8f;
		RCC_Camera.instance.height = 3f;
		cargo [levelTrailer].gameObject.SetActive (true);
		cargo [levelTrailer].setupToStart ();
		// currPointStart must already have been set by the start point's toEnter. Its damage total
		// restarts for this run.
		currPointStart.damageVehicle_Curr = 0;
	}

	/// <summary>
	/// local_Quest must be set, because its id is read for the result window before it is cleared
	/// below. A failed run shows a zero-reward window whose message is chosen by isTime or
	/// isDamaged. Otherwise, the current reward is paid through Quest_Player.complete.
	/// </summary>
	public void endQuest (string idQuest, bool isFailed=false, bool isTime=false, bool isDamaged=false) {
		currPointStart = null;
		Debug.Log ("gruz endQuest "+idQuest+" "+isFailed);
		this.photonView.RPC ("viewKuzov", PhotonTargets.AllBuffered, false, idQuest);
		if (isFailed) {
			UI_Controller.instance.openWindow ("Quest_Main");
			if (isTime) {
				Quest_Window.instance.setup (local_Quest.id, "toReward", 0, " - " + SmartLocalization.Localisation.instanceLocalisation.GetText ("т_времяЗакончилось"), true, false, false);
			} else if (isDamaged) {
				Quest_Window.instance.setup (local_Quest.id, "toReward", 0, " - " + SmartLocalization.Localisation.instanceLocalisation.GetText ("т_автоПовреждено"), true, false, false);
			} else {
				Quest_Window.instance.setup (local_Quest.id, "toReward", 0, " - " + SmartLocalization.Localisation.instanceLocalisation.GetText ("т_грузДоставлен"), true, false, false);
			}
			Quest_Player.instance.quest_main = null;
			Quest_Player.instance.viewStartPoints (true);
		} else {
			UI_Controller.instance.openWindow ("Quest_Main");
			Quest_Window.instance.setup (local_Quest.id, "toReward", 0,  " - ГРУЗ ДОСТАВЛЕН!", false, false, false);
			Quest_Player.instance.complete (true, reward, 0);
		}
		local_Quest = null;
		local_Timer = local_Timer_Default;
		local_isTimer = false;
		local_PointEnd.view (false);
		RCC_Camera.instance.distance = 5f;
		RCC_Camera.instance.height = 2f;
		if (GoogleAnalyticsV3.instance) {
			GoogleAnalyticsV3.instance.LogEvent ("game", "task", "Gruz_end", 1);
		}
	}

	public void viewKuzovBegin (bool isView, string numGruz) {
		this.photonView.RPC ("viewKuzov", PhotonTargets.AllBuffered, isView, numGruz);
	}

	[PunRPC]
	void viewKuzov (bool isView, string numGruz) {
		Debug.LogError ("gruz viewKuzov "+isView+" "+numGruz+" levelTrailer: "+levelTrailer);
		isViewKuzov = isView;
		if (!isView) {
			cargo [levelTrailer].setup (numItem, isView);
			return;
		}
		// The cargo type comes from the last character of the quest id. Gruz_2 gives 2, and Gruz_5
		// gives 5, which is clamped to 3. A last character that is not a digit makes int.Parse
		// throw.
		numItem = int.Parse (numGruz.Substring (numGruz.Length - 1, 1));
		if (numItem > 3) {
			numItem = 3;
		}
		// The trailer follows the car's trailer upgrade level, clamped to the last entry in cargo.
		levelTrailer = GetComponent<CarUpgrade> ().level_trailer;
		if (levelTrailer > cargo.Count - 1) {
			levelTrailer = cargo.Count - 1;
		}
		if (!isView && cargo [levelTrailer].gameObject.activeSelf) {
			cargo [levelTrailer].setup (numItem, isView);
		}
		cargo [levelTrailer].reset ();
		cargo [levelTrailer].gameObject.SetActive (isView);
		cargo [levelTrailer].setup (numItem, isView);
		countGruz = 0;
		// Counting restarts for the new load, with the target set to the number of dynamic pieces
		// in the chosen cargo type.
		countGruzMax = cargo [levelTrailer].items [numItem].itemsDynamic.Count;
		listGoGruz = new List<GameObject> ();
		isCalc = isView;
	}

	public void calcGruz (GameObject go) {
		if (!this || !this.photonView || !this.photonView.isMine) {
			return;
		}
		Debug.Log ("calcGruz " + go.name);
		if (!isCalc) {
			return;
		}
		if (!listGoGruz.Contains (go)) {
			listGoGruz.Add (go);
			countGruz++;
			Debug.Log ("calcGruz "+countGruz);
		}
		// Once every piece has been counted, the job ends as failed and pays no reward.
		if (countGruz >= countGruzMax) {
			Debug.Log ("calcGruz DONE");
			countGruz = countGruzMax;
			UI_Controller.instance.openWindow ("Quest_Main");
			endQuest (local_Quest.id, true, false, false);
		}
	}

	private RaiseEventOptions getEventOptions()
	{
		return new RaiseEventOptions() { CachingOption = EventCaching.AddToRoomCacheGlobal, Receivers = ReceiverGroup.All, TargetActors = null, InterestGroup = 0 };
	}
}
