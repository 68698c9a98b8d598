/*
 * Runs the taxi quest for the local player's networked object. The master client counts down and
 * announces a random available start point. Every client reacts to view, start and end events by
 * showing or hiding start points. Starting a quest arms a countdown that shrinks the reward, and
 * reaching the destination or running out of time ends it. Start points come from the children of
 * a scene object named Quests_Taxi, and events stored in a buffer on Quest_Window are replayed one
 * second after start.
 */
using System.Collections.Generic;
using UnityEngine;

public class Quest_Taxi_Controller : Photon.MonoBehaviour 
{
	/// <summary>
	/// Set in Update, not at start, to a locally owned controller once connected; start points
	/// reach the controller through it, so it is null until then.
	/// </summary>
	public static Quest_Taxi_Controller instance;


	public List<Quest_Taxi_Start> listPointStart;

	//
	private float time_Loop;
	/// <summary>
	/// Seconds left until the master picks the next start point; reset to time_default (15) after
	/// each pick.
	/// </summary>
	public int time; private int time_default = 15;	//given time
	//

	public Quest local_Quest;
	/// <summary>
	/// local_Timer counts down from local_Timer_Default while local_isTimer is set; init also
	/// rewrites the default to 100.
	/// </summary>
	public bool local_isTimer; public float local_Timer, local_Timer_Default=100; //general time
	public int local_Reward;
	/// <summary>
	/// Assigned by the start point when it picks a destination; endQuest hides it, so it must be
	/// set before a quest ends.
	/// </summary>
	public Quest_Taxi_Waypoint local_PointEnd;

	public GameObject localGO_Man;


	//Event 40 - viewQuest
	private byte eventCode_viewQuest = 40;
	//Event 41 - startQuest
	private byte eventCode_startQuest = 41;
	//Event 42 - endQuest
	private byte eventCode_endQuest = 42;


	private string sceneName;


	

	void Start () 
	{
		localGO_Man.SetActive(false);

		sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene ().name;

		// Taxi quests are skipped in these scenes and in the tutorial, so no event handler is
		// registered and Update exits early too.
		if(sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial) return;

		// Only the owner's copy of this object runs the quest logic; other clients' copies stay
		// idle.
		if(this && photonView && photonView.isMine == false) return;
		
		init();
		// Registered after init so incoming events find a filled start-point list; removed again
		// in OnDestroy.
		PhotonNetwork.OnEventCall += this.OnEventHandler;
		Invoke ("checkBuffer", 1f);
	}

	void Update () 
	{
		if(sceneName == "Garage" || sceneName == "football" || sceneName == "derbi" || PlayerData.isTutorial) return;

		if(this && photonView && photonView.isMine == false) return;

		if(instance == null && PhotonNetwork.connected && photonView && photonView.isMine) 
		{
			if(instance != null) Destroy(instance);

			instance = this;
		}
		if(PhotonNetwork.isMasterClient && photonView && photonView.isMine) //MASTER scene
		{
			// time_Loop gathers frame time until it passes one second, so time drops by one about
			// once per second.
			if(time_Loop <= 1) time_Loop += Time.deltaTime;
			else
			{
				time_Loop = 0;
				if(time > 0) time--;
				if(time <= 0) 
				{
					time = time_default;
					string toDo_ID = getRandomQuestForView();
					// An unavailable pick comes back as "null"; setting time to 1 retries on the
					// next tick instead of waiting the full 15 seconds.
					if(toDo_ID != "null") viewQuest(toDo_ID);
					else time = 1;	//one second lost for next quest
				}
			}
		}
		//
		if(local_isTimer && photonView && photonView.isMine)
		{
			if(local_Timer > 0)
			{
				local_Timer -= Time.deltaTime;
				//
				if(local_Quest != null) local_Reward = Mathf.RoundToInt(local_Quest.money * (local_Timer/local_Timer_Default));
			}
			else
			{
				local_isTimer = false;
				local_Timer = local_Timer_Default;
				// Time-out path, which ends the quest as failed and pays no reward.
				endQuest(local_Quest.id, true);
			}
		}
	}
	//
	private void init()
	{
		Debug.Log("taxi init");
		local_Timer_Default = 100;
		time = time_default;

        GameObject quests = GameObject.Find("Quests_Taxi");

		for(int i=0; i<quests.transform.childCount; i++)
		{
			// Each child of Quests_Taxi must carry a Quest_Taxi_Start; each one starts hidden but
			// marked available.
			listPointStart.Add(quests.transform.GetChild(i).GetComponent<Quest_Taxi_Start>());
			listPointStart[listPointStart.Count-1].view(false, true, true);
		}
	}
	//
	private void checkBuffer()
	{
		if(this && photonView && photonView.isMine == false) return;
		
		Debug.Log("taxi checkBuffer");

		if(Quest_Window.instance.questTaxi_buffer != null && Quest_Window.instance.questTaxi_buffer.Count > 0)
		{
			for(int i=0; i<Quest_Window.instance.questTaxi_buffer.Count; i++)
			{
				// Buffered events go through the same handler as live ones, with sender 0.
				OnEventHandler(Quest_Window.instance.questTaxi_buffer[i].Key, Quest_Window.instance.questTaxi_buffer[i].Value, 0);
			}
		}

		// The buffer is replaced by an empty list so the same events are not replayed again.
		Quest_Window.instance.questTaxi_buffer = new List<KeyValuePair<byte, string>>();

	}


	void OnDestroy()
	{
		PhotonNetwork.OnEventCall -= this.OnEventHandler;
	}

	//EventHandler
	private void OnEventHandler (byte eventCode, object content, int senderId) 
	{
		if(this && photonView && photonView.isMine == false) return;

		switch(eventCode) 
		{
			// These case values match eventCode_viewQuest, eventCode_startQuest and
			// eventCode_endQuest.
			case 40: viewQuestRemote(content.ToString()); break;
			
			case 41: startQuestRemote(content.ToString()); break;
			
			case 42: endQuestRemote(content.ToString()); break;
		}
	}  
	//
	//
	//
	public void viewQuest(string idQuest)
	{
		Debug.Log("taxi viewQuest " + idQuest);
        // Sent to all players, the sender included, and added to the room cache so players joining
        // later receive it.
        PhotonNetwork.RaiseEvent(eventCode_viewQuest, idQuest, true, getEventOptions());
	}
	public void startQuest(string idQuest)
	{
		Debug.Log("taxi startQuest " + idQuest);
        PhotonNetwork.RaiseEvent(eventCode_startQuest, idQuest, true, getEventOptions());
		//
		local_Quest = Quest_Data.instance.getQuest(idQuest);
		local_Timer = local_Timer_Default;
		local_isTimer = true;
		//
		PhotonNetwork.RPC(photonView, "viewMan", PhotonTargets.AllBuffered, false, true);
	}
	public void endQuest(string idQuest, bool isFailed = false)
	{
		Debug.Log("taxi endQuest " + idQuest  + " " + isFailed);

        PhotonNetwork.RaiseEvent(eventCode_endQuest, idQuest, true, getEventOptions());

		if(isFailed) 
		{
			UI_Controller.instance.openWindow("Quest_Main");
			// local_Quest is read here and cleared below, so these window calls must stay ahead of
			// the reset.
			Quest_Window.instance.setup(local_Quest.id, "toReward", 0, " - ВРЕМЯ ЗАКОНЧИЛОСЬ!", true, false, false);
			Quest_Player.instance.quest_main = null;
		}
		else
		{
			UI_Controller.instance.openWindow("Quest_Main");
			Quest_Window.instance.setup(local_Quest.id, "toReward", 0, " - ПАССАЖИР ДОСТАВЛЕН!", false, false, false);
			// Pays out local_Reward as last computed from the remaining time in Update.
			Quest_Player.instance.complete(true, local_Reward, 0);
		}
		UI_Controller.instance.BG_Texture.SetActive(false);
		//
		local_Quest = null;
		local_Timer = local_Timer_Default;
		local_isTimer = false;
		//
		local_PointEnd.view(false);
		PhotonNetwork.RPC(photonView, "viewMan", PhotonTargets.AllBuffered, false, false);
		//GA
		if(GoogleAnalyticsV3.instance != null)
		{
			GoogleAnalyticsV3.instance.LogEvent("game", "task", "Taxi_end", 1);
		}
	}

	[PunRPC] private void viewMan(bool isView)
	{
		localGO_Man.SetActive(isView);
	}
	//
	//
	//
	private void viewQuestRemote(string idQuest)
	{
		Debug.Log("taxi viewQuestRemote " + idQuest);
		for(int i=0; i<listPointStart.Count; i++)
		{
			if(listPointStart[i].idQuest == idQuest) 
			{
				// The start point is shown only if the local player has no main quest, but it is
				// marked available either way.
				if(Quest_Player.instance.quest_main == null) listPointStart[i].view(true, true, true);
				else listPointStart[i].view(false, true, true);
			}
		}
	}
	private void startQuestRemote(string idQuest)
	{
		Debug.Log("taxi startQuestRemote " + idQuest);
		for(int i=0; i<listPointStart.Count; i++)
		{
			// A started quest hides its start point and marks it unavailable on this client.
			if(listPointStart[i].idQuest == idQuest) listPointStart[i].view(false, false, true);
		}
	}
	private void endQuestRemote(string idQuest)
	{
		Debug.Log("taxi endQuestRemote " + idQuest);
		for(int i=0; i<listPointStart.Count; i++)
		{
			if(listPointStart[i].idQuest == idQuest) listPointStart[i].view(false, true, true);
		}
	}
	//
	//
	//
	private string getRandomQuestForView()
	{
		Debug.Log("taxi getRandomQuestForView");
		string result = "null";

		int forView = Case.getRandom(listPointStart.Count+1);
		// Clamps the index to the last start point, so an out-of-range draw maps to the last
		// entry.
		if(forView > listPointStart.Count-1) forView = listPointStart.Count-1;


		if(listPointStart.Count-1 < forView)
		{
			init();
			forView = Case.getRandom(listPointStart.Count+1);
			if(forView > listPointStart.Count-1) forView = listPointStart.Count-1;
		}

		// Returns the text "null" when the chosen point is unavailable; Update tests for that
		// text.
		if(listPointStart[forView].isAvailable) result = listPointStart[forView].idQuest;


		return result;
	}
	private RaiseEventOptions getEventOptions()
	{
		return new RaiseEventOptions() {CachingOption = EventCaching.AddToRoomCacheGlobal, Receivers = ReceiverGroup.All, TargetActors = null, InterestGroup = 0 };
	}
}
