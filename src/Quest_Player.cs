/*
 * Tracks the local player's main quest and routes it to the matching controller. subscribe takes a
 * quest at once. subscribePhone first tells every client, may teleport the car to the selected map
 * target, and when a UI click is pending finishes a quarter second later in subscribePhoneContinue
 * using the stored id. unscribe and complete clear the quest and bring the start points back.
 * Every client shows announcements through viewMessageRPC, which viewMessage turns into localized
 * HUD text.
 */
using UnityEngine;

public class Quest_Player : Photon.MonoBehaviour 
{
    public static Quest_Player instance;
    public Quest quest_main;
    public Quest quest_dop;


    private string id_curr;


    public Quest_Player()
    {
    }

    
	private void Start()
    {
	    // Only the copy whose PhotonView belongs to this client becomes the static instance that
	    // other scripts read.
	    if (photonView.isMine)
        {
            instance = this;
        }
    }


    public void subscribe(string id)
    {
        // A race or stunt race can be joined only while its controller is in state none.
        if ((id.Substring(0, 4) == "Race" && Quest_Race_controller.instance.state != Quest_Race_controller.RaceState.none) || (id.Substring(0, 4) == "Stun" && Quest_StuntRace_Controller.instance.state != Quest_StuntRace_Controller.StuntRaceState.none))
        {
            return;
        }

        Debug.LogError("subscribe id: " + id);

        quest_main = Quest_Data.instance.getQuest(id);
        // The announcement goes to all clients, this one included, with message type 1.
        PhotonNetwork.RPC(photonView, "viewMessageRPC", PhotonTargets.All, false, 1, PlayerData.username, id);

        // Dispatch uses the id's four-character prefix; an id with none of these prefixes sets
        // quest_main without starting any controller.
        if (id.Substring(0, 4) == "Race")
        {
            Quest_Race_controller.instance.subscribe();
        }

        if (id.Substring(0, 4) == "Stun")
        {
            Quest_StuntRace_Controller.instance.subscribe();
        }

        if (id.Substring(0, 4) == "Taxi")
        {
            Quest_Taxi_Controller.instance.startQuest(id);
        }

        if (id.Substring(0, 4) == "Gruz")
        {
            Quest_Gruz_Controller.instance.startQuest(id);
        }
        else
        {
            // Every non-cargo quest hides the cargo body.
            Quest_Gruz_Controller.instance.viewKuzovBegin(false, "-");
        }

        if (id.Substring(0, 4) == "Hard")
        {
            Quest_HardArea_Controller.instance.startQuest(id);
        }

        // Start points are hidden while any quest is taken.
        this.viewStartPoints(false);

        UI_Phone_Message.instance.call_stop();
    }


    public void subscribePhone(string id)
    {
        if ((id.Substring(0, 4) == "Race" && Quest_Race_controller.instance.state != Quest_Race_controller.RaceState.none) || (id.Substring(0, 4) == "Stun" && Quest_StuntRace_Controller.instance.state != Quest_StuntRace_Controller.StuntRaceState.none))
        {
            return;
        }

        Debug.LogError("subscribe id: " + id);
        // Stored for subscribePhoneContinue, which runs later through Invoke and takes no
        // arguments.
        id_curr = id;
        
        PhotonNetwork.RPC(photonView, "viewMessageRPC", PhotonTargets.All, false, 1, PlayerData.username, id);

        // Quests other than races, stunt races and hard-area runs start from the selected map
        // target, so the car is placed there first.
        if (UI_Level.instance.mapTarget && id.Substring(0, 4) != "Race" && id.Substring(0, 4) != "Stun" && id.Substring(0, 4) != "Hard")
        {
            this.GetComponent<Rigidbody>().isKinematic = true;
            this.transform.position = UI_Level.instance.mapTarget.transform.position;
            this.transform.rotation = UI_Level.instance.mapTarget.transform.rotation;
            this.GetComponent<Rigidbody>().isKinematic = false;
        }

        // Without a pending UI click nothing follows the announcement: quest_main stays unset and
        // no controller starts.
        if (UI_Level.instance.isClick)
        {
            // Invoke finds the method by its name string, so renaming subscribePhoneContinue
            // breaks this call.
            Invoke("subscribePhoneContinue", 0.25f);
        }

        UI_Phone_Message.instance.call_stop();
    }


    private void subscribePhoneContinue()
    {
        // Unlike subscribe, this path leaves the cargo body alone for non-cargo quests and marks
        // the quest as started from the phone.
        quest_main = Quest_Data.instance.getQuest(id_curr);
        
        if (id_curr.Substring(0, 4) == "Race")
        {
            Quest_Race_controller.instance.subscribe();
        }

        if (id_curr.Substring(0, 4) == "Stun")
        {
            Quest_StuntRace_Controller.instance.subscribe();
        }

        if (id_curr.Substring(0, 4) == "Taxi")
        {
            Quest_Taxi_Controller.instance.startQuest(id_curr);
        }

        if (id_curr.Substring(0, 4) == "Gruz")
        {
            Quest_Gruz_Controller.instance.startQuest(id_curr);
        }

        if (id_curr.Substring(0, 4) == "Hard")
        {
            Quest_HardArea_Controller.instance.startQuest(id_curr);
        }

        this.viewStartPoints(false);

        UI_Phone_Message.instance.isWasStartFromPhone = true;
    }


    public void unscribe()
    {
        // quest_main must be set, since its id drives the announcement and decides which race
        // controller is left.
        Debug.LogError("unscribe quest_main: " + quest_main + " quest_main.id: " + quest_main.id);

        // Broadcasts message type 2 with the quest id, which viewMessage resolves to the quest
        // title on each client.
        PhotonNetwork.RPC(photonView, "viewMessageRPC", PhotonTargets.All, false, 2, PlayerData.username, quest_main.id);

        if (quest_main.id.Substring(0, 4) == "Race")
        {
            Quest_Race_controller.instance.unscribe();
        }

        if (quest_main.id.Substring(0, 4) == "Stun")
        {
            Quest_StuntRace_Controller.instance.unscribe();
        }

        quest_main = null;
        this.viewStartPoints(true);
    }


    public void complete(bool isMain, int reward = 0, int place = 0)
    {
        // A call with isMain false changes nothing.
        if (isMain)
        {
            UI_Controller.instance.openWindow("Quest_Main");

            Debug.Log("начисляем себе награду");
            // A reward of 0 (races) pays what the window shows for the place; taxi, cargo and the
            // hard area have drawn their window, with its title, before paying their reward.
            if (reward == 0)
            {
                Quest_Window.instance.setup(quest_main.id, "toReward", place);
                AccountManager.instance.addVC(Quest_Window.instance.reward_curr, "SC");
            }
            else
            {
                AccountManager.instance.addVC(reward, "SC");
            }

            // After paying, the quest is dropped, the start points return and the phone timer is
            // switched on.
            quest_main = null;
            this.viewStartPoints(true);
            UI_Phone_Message.instance.setTimer(true);
        }
    }


    public void viewStartPoints(bool isView)
    {
        // Both controllers' instances and start-point lists must exist, since this line and the
        // loops below read them directly.
        Debug.Log("viewStartPoints Quest_Gruz_Controller.instance.listPointStart.Count: " + Quest_Gruz_Controller.instance.listPointStart.Count + " isView: " + isView);

        // Race
        Quest_Race_Start.instance.myMesh.enabled = isView;

        // StuntRace
        Quest_StuntRace_Start.instance.gameObject.SetActive(isView);

        // Taxi
        for (int i = 0; i < Quest_Taxi_Controller.instance.listPointStart.Count; i++)
        {
            // Taxi points receive the flag three times, while cargo points receive it once.
            Quest_Taxi_Controller.instance.listPointStart[i].view(isView, isView, isView);
        }

        // gruz
        for (int i = 0; i < Quest_Gruz_Controller.instance.listPointStart.Count; i++)
        {
            Quest_Gruz_Controller.instance.listPointStart[i].view(isView);
        }
    }



    // Сообщения из задания --------------------------------------------------------------------
    [PunRPC]
    private void viewMessageRPC(int typeMessage, string userName, string message)
    {
        // Runs on each client the RPC reaches and hands straight to viewMessage.
        this.viewMessage(typeMessage, userName, message);
    }


    public void viewMessage(int typeMessage, string userName, string message)
    {
        Debug.LogError("viewMessage typeMessage: " + typeMessage + " userName: " + userName + " message: " + message);

        Quest thisQuest = null;

        // Types 1 and 2 treat message as a quest id and replace it with a sentence built around
        // the quest. Types 3 to 8 ignore the incoming text and build a fixed sentence about the
        // named player. Any other type shows message unchanged.
        switch (typeMessage)
        {
            case 1:
                thisQuest = Quest_Data.instance.getQuest(message);
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                // Race and stunt ids get a separate phrase without the title; other quests name
                // the quest in the sentence.
                if (thisQuest.id.Substring(0,4) == "Race" || thisQuest.id.Substring(0, 4) == "Stun")
                {
                    message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_хочетВГонку");
                }
                else
                {
                    message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_началЗадание") + " " + thisQuest.title;
                }
                break;

            case 2:
                thisQuest = Quest_Data.instance.getQuest(message);
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_закончилЗадание") + " " + thisQuest.title;
                break;

            case 3:
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_кончилсяБензин");
                break;

            case 4:
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_заправили");
                break;

            case 5:
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_сломался");
                break;

            case 6:
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_починили");
                break;

            case 7:
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_застрял");
                break;

            case 8:
                message = SmartLocalization.Localisation.instanceLocalisation.GetText("т_игрок") + " " + userName;
                message = message + " " + SmartLocalization.Localisation.instanceLocalisation.GetText("т_вытащили");
                break;
        }

        UI_Controller.instance.viewMessageHUD(message);
    }


} // END OF FILE
