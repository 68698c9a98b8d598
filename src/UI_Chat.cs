/*
 * Runs in-room chat and player stat lookups over Photon events. Code 50 carries a chat message,
 * code 51 asks one player for their stats, and code 52 carries that player's reply. updatePlayers
 * rebuilds the list of players in the room from objects tagged "PlayerAvatar" plus the local
 * player. It also appends each of them to an archive, so older messages can still show a sender
 * who has left. Clicking a player raises a request and starts a 15-second timeout. A reply fills
 * in that player's stats and opens the info window. Each incoming message redraws the whole
 * message list and briefly shows a HUD line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SmartLocalization;

public class UI_Chat : MonoBehaviour
{
    public static UI_Chat instance;

    public GameObject chatWindow;
    public GameObject msgPrefab;
    public Transform msgPrefabParent;
    public GameObject noLabel;
    public Text labelForSend;
    public UI_Chat_Info infoWindow;
    public UI_Chat_Player[] playersMenu;
    public List<UI_PlayerInfo> playersInfo;
    public List<UI_PlayerInfo> playersInfo_archive;

    private bool isClickOnPlayer;
    private string clickOnPlayerID;

    private float timerClickInfo;
    private bool isTimerClickInfo;

    private List<GameObject> msgsGO = new List<GameObject>();

    /// <summary>
    /// Event codes shared with every client in the room, so they must match on all of them.
    /// </summary>
    private byte eventCode_ChatMsg = 50;
    private byte eventCode_getPlayerInfo = 51;
    private byte eventCode_setPlayerInfo = 52;

    /// <summary>
    /// Each entry holds the sender's PlayFab id at index 0 and the text at index 1.
    /// </summary>
    public List<string[]> msgs = new List<string[]>();

    public Scrollbar scrollBar;
    public ScrollRect scrollRect;

    private void Start()
    {
        DontDestroyOnLoad(this);
        DontDestroyOnLoad(gameObject);
        instance = this;

        msgsGO = new List<GameObject>();
        msgs = new List<string[]>();
        playersInfo_archive = new List<UI_PlayerInfo>();

        // Subscribes to every Photon event. OnEventHandler then filters by code.
        PhotonNetwork.OnEventCall += this.OnEventHandler;
    }

    void Update()
    {
        // If no stats reply arrives within the timeout, stops waiting and shows the "player left"
        // alert.
        if(isTimerClickInfo) {
            if(timerClickInfo > 0) {
                timerClickInfo -= Time.deltaTime;
            } else {
                isTimerClickInfo = false;
                AccountManager_UI.instance.viewAlert(Localisation.instanceLocalisation.GetText("т_этотИгрокВышел"));
            }
        }
    }

    public void updatePlayersInvoke()
    {
        // Waits one second before rebuilding the list.
        Invoke("updatePlayers", 1f);
    }

    public void updatePlayers()
    {
        // Drops any pending delayed call, so a direct call and a scheduled one do not both run.
        CancelInvoke("updatePlayers");

        GameObject[] players_other = GameObject.FindGameObjectsWithTag("PlayerAvatar");

        // The current list is rebuilt each time. The archive is only appended to, with no
        // duplicate check, so lookups in it return the oldest entry for an id.
        playersInfo = new List<UI_PlayerInfo>();
        UI_PlayerInfo player_me = addMe();
        playersInfo.Add(player_me);
        playersInfo_archive.Add(player_me);

        for (int i = 0; i < players_other.Length; i++) {
            // Every tagged object must carry CarInnerCharacteristics. Only name, avatar and level
            // are copied, and the stats arrive later through setPlayerInfo.
            CarInnerCharacteristics carInnerChars = players_other[i].GetComponent<CarInnerCharacteristics>();
            UI_PlayerInfo info = new UI_PlayerInfo();
            info.playfabID = carInnerChars.playfabID;
            info.playerName = carInnerChars.username;
            info.playerAvatar = carInnerChars.idAvatar;
            info.playerLevel = carInnerChars.playerLevel.ToString();

            playersInfo.Add(info);
            playersInfo_archive.Add(info);
        }

        for (int j = 0; j < playersMenu.Length; j++) {
            playersMenu[j].gameObject.SetActive(false);
        }

        // playersMenu needs at least as many slots as there are players, the local one included.
        for (int k = 0; k < playersInfo.Count; k++) {
            playersMenu[k].gameObject.SetActive(true);
            playersMenu[k].setupPlayerInfo(playersInfo[k]);

            // Copied into a variable declared inside the loop, so each click handler captures its
            // own id.
            string id = playersInfo[k].playfabID;
            // Cleared first so repeated rebuilds do not stack several click handlers on the same
            // button.
            playersMenu[k].GetComponent<Button>().onClick.RemoveAllListeners();
            playersMenu[k].GetComponent<Button>().onClick.AddListener(() => clickInfo(id));
        }

        Debug.Log("updatePlayers() players_other: " + players_other.Length + "playersInfo.Count: " + playersInfo.Count + " playersInfo_archive.Count" + playersInfo_archive.Count);
    }

    /// <summary>
    /// The local player's entry carries stats straight from PlayerData, with no network request.
    /// </summary>
    private UI_PlayerInfo addMe()
    {
        return new UI_PlayerInfo {
            playfabID = PlayerData.PlayFabId,
            playerName = PlayerData.username,
            playerAvatar = PlayerData.avatar,
            playerLevel = PlayerData.level().ToString(),
            playerWins = PlayerData.stat_Wins.ToString(),
            playerDefeats = PlayerData.stat_Defeats.ToString(),
            playerTime = PlayerData.stat_Time.ToString(),
            playerFuel = PlayerData.stat_PlayersFuel.ToString()
        };
    }

    public void updateMsgs(string[] cont)
    {
        // Destroys every existing row and recreates one row per stored message, so the prefab
        // order follows msgs.
        for (int i = 0; i < msgsGO.Count; i++) {
            Destroy(msgsGO[i]);
        }

        msgsGO = new List<GameObject>();

        for (int i = 0; i < msgs.Count; i++) {
            GameObject msg = Instantiate(msgPrefab);
            msgsGO.Add(msg);
            msg.transform.SetParent(msgPrefabParent);
            msg.transform.localScale = Vector3.one;

            UI_Chat_Msg msgScript = msg.GetComponent<UI_Chat_Msg>();
            // A sender not seen yet (no car of his was listed) is shown with no name and no avatar.
            UI_PlayerInfo playerInfo = getPlayerInfoFromDataArchive(msgs[i][0]) ?? new UI_PlayerInfo();
            msgScript.setup(msgs[i][0], msgs[i][1], playerInfo.playerAvatar, playerInfo.playerName);

            string id = msgs[i][0];
            msg.GetComponent<Button>().onClick.AddListener(() => clickInfo(id));
        }

        noLabel.SetActive(msgs.Count == 0);
    }

    private UI_PlayerInfo getPlayerInfoFromData(string playfabID)
    {
        for (int i = 0; i < playersInfo.Count; i++) {
            if(playersInfo[i].playfabID == playfabID) {
                return playersInfo[i];
            }
        }

        return null;
    }

    private UI_PlayerInfo getPlayerInfoFromDataArchive(string playfabID)
    {
        for (int i = 0; i < playersInfo_archive.Count; i++) {
            if (playersInfo_archive[i].playfabID == playfabID) {
                return playersInfo_archive[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Only players in the current room list can be queried. Anyone else gets the "player left"
    /// alert immediately.
    /// </summary>
    public void clickInfo(string playfabID)
    {
        if(getPlayerInfoFromData(playfabID) == null) {
            AccountManager_UI.instance.viewAlert(Localisation.instanceLocalisation.GetText("т_этотИгрокВышел"));
            return;
        }

        // A 15-second window for the reply, counted down in Update.
        timerClickInfo = 15f;
        isTimerClickInfo = true;
        isClickOnPlayer = true;
        clickOnPlayerID = playfabID;
        getPlayerInfo(clickOnPlayerID);

        UI_Controller.instance.openDialog("Message", Localisation.instanceLocalisation.GetText("т_получаемСтатистику"));
    }

    /// <summary>
    /// With ReceiverGroup.All, the sender gets its own events too, so its message appears through
    /// this path and not when it is sent.
    /// </summary>
    private void OnEventHandler(byte eventCode, object content, int senderId)
    {
        if (eventCode == eventCode_ChatMsg) {
            string[] cont = content as string[];

            msgs.Add(cont);
            updateMsgs(cont);

            // Jumps to the start of the list before moving the content by hand.
            scrollBar.value = 0f;
            scrollRect.normalizedPosition = Vector2.zero;

            if(msgsGO.Count > 5) {
                // Shifts the content by one cell plus spacing for each message beyond five. With 8
                // messages, 60 px cells and 10 px spacing, the offset is 3 × 70 = 210.
                scrollRect.content.localPosition = new Vector3(scrollRect.content.localPosition.x, (msgsGO.Count - 5) * (scrollRect.content.GetComponent<GridLayoutGroup>().cellSize.y + scrollRect.content.GetComponent<GridLayoutGroup>().spacing.y), 0);
            }

            // The HUD name comes only from the current room list, so it is empty for a sender who
            // has left.
            UI_PlayerInfo playerInfo = getPlayerInfoFromData(cont[0]) ?? new UI_PlayerInfo();
            RCC_PhotonDemo.instance.chatMsg.text = "" + playerInfo.playerName + ": " + cont[1];

            // The new-message markers show only while the chat window is closed.
            RCC_PhotonDemo.instance.chatNewMsgGO.SetActive(!chatWindow.activeSelf);
            RCC_PhotonDemo.instance.chatNewMsgGO_Phone.SetActive(!chatWindow.activeSelf);

            RCC_PhotonDemo.instance.chatMsgGO.SetActive(!chatWindow.activeSelf);
            disableMsgHUD_Invoke();
        }

        if (eventCode == eventCode_getPlayerInfo) {
            string playfabID = content as string;

            // Only the player whose id was requested answers, with time divided by 60 to match the
            // " min." label.
            if (PlayerData.PlayFabId == playfabID) {
                string[] stats = new string[] { PlayerData.PlayFabId, PlayerData.stat_Wins.ToString(), PlayerData.stat_Defeats.ToString(), (PlayerData.stat_Time / 60).ToString(), PlayerData.stat_PlayersFuel.ToString() };
                PhotonNetwork.RaiseEvent(eventCode_setPlayerInfo, stats, true, getEventOptions());
            }
        }

        // Any reply stops the timeout and updates that player's cached stats, even if this client
        // did not ask for them.
        if (eventCode == eventCode_setPlayerInfo) {
            string[] cont = content as string[];
            setPlayerInfo(cont);
            timerClickInfo = 0f;
            isTimerClickInfo = false;
        }
    }

    /// <summary>
    /// Shows the HUD line now and schedules it to hide after 3 seconds.
    /// </summary>
    public void disableMsgHUD_Invoke()
    {
        RCC_PhotonDemo.instance.chatMsgGO.SetActive(true);

        Invoke("disableMsgHUD", 3f);
    }

    private void disableMsgHUD()
    {
        // The first scheduled hide cancels any later ones, so the line hides 3 seconds after the
        // earliest message that is still pending.
        CancelInvoke("disableMsgHUD");

        RCC_PhotonDemo.instance.chatMsgGO.SetActive(false);
    }

    public void sendMsg()
    {
        if(labelForSend.text == string.Empty) {
            return;
        }

        string[] msg = new string[] { PlayerData.PlayFabId, labelForSend.text };
        PhotonNetwork.RaiseEvent(eventCode_ChatMsg, msg, true, getEventOptions());

        // Clears both the input field's value and its displayed text.
        labelForSend.GetComponent<InputField>().text = string.Empty;
        labelForSend.GetComponent<InputField>().textComponent.text = string.Empty;
    }

    private void getPlayerInfo(string playfabID)
    {
        PhotonNetwork.RaiseEvent(eventCode_getPlayerInfo, playfabID, true, getEventOptions());
    }

    private void setPlayerInfo(string[] cont)
    {
        for (int i = 0; i < playersInfo.Count; i++) {
            if(playersInfo[i].playfabID == cont[0]) {
                playersInfo[i].playerWins = cont[1];
                playersInfo[i].playerDefeats = cont[2];
                playersInfo[i].playerTime = cont[3];
                playersInfo[i].playerFuel = cont[4];

                // Opens the info window only for the player this client clicked, and only once for
                // each click.
                if (cont[0] == clickOnPlayerID && isClickOnPlayer) {
                    isClickOnPlayer = false;
                    clickOnPlayerID = string.Empty;
                    infoWindow.gameObject.SetActive(true);
                    infoWindow.setup(playersInfo[i]);
                    UI_Controller.instance.openDialog("CloseAll", string.Empty);
                }
            }
        }
    }

    /// <summary>
    /// Events are not cached for later joiners and go to every actor, including the sender.
    /// </summary>
    private RaiseEventOptions getEventOptions()
    {
        return new RaiseEventOptions()
        {
            CachingOption = EventCaching.DoNotCache,
            Receivers = ReceiverGroup.All,
            TargetActors = null,
            InterestGroup = 0
        };
    }
}
