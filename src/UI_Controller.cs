/*
 * Runs a menu layer that persists across scene loads. It holds a list of window objects, shown one
 * at a time from the windowsPath stack, and a list of dialogs addressed by name or by fixed index,
 * and it moves the player between the Garage scene and Photon game scenes. openWindow pushes onto
 * windowsPath and toBack pops it, and both call updateWindows to show only the top entry and
 * refresh UI_Header. While isWaitForLoadScene is set, window requests are queued and later
 * replayed by openQueuedWindows. OnLevelFinishedLoading, subscribed in Start, either restores the
 * menus for each loaded scene or hides them and spawns the player's car.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Boomlagoon.JSON;
using Lean.Touch;
using SmartLocalization;
using UnityEngine.SceneManagement;

/// <summary>
/// Start stores this object in the static instance and keeps its GameObject across scene loads, and
/// other classes reach it through UI_Controller.instance.
/// </summary>
[System.Serializable]
public class UI_Controller : MonoBehaviour
{

	public static UI_Controller instance;
	/// <summary>
	/// Window objects are matched by GameObject name against windowsPath entries, and updateWindows
	/// activates only the one whose name matches the last path entry.
	/// </summary>
	public List<GameObject> windows = new List<GameObject>();
	/// <summary>
	/// Dialogs are looked up by name in openDialog, but some code uses fixed positions. Index 2
	/// must hold the dialog with the AdviceOfLoading component, and index 3 the one with
	/// UI_NotMoney.
	/// </summary>
	public List<GameObject> dialogs = new List<GameObject>();
	/// <summary>
	/// The navigation stack of window names, whose last entry is the window on screen. Start seeds
	/// it with windows[0].name when it is empty, so windows must not be empty at that point.
	/// </summary>
	public List<string> windowsPath = new List<string>();
    public float rotationSpeed = 1;
    public float camera_speed = 1;
    public CanvasRenderer bg;
    /// <summary>
    /// The current opacity of bg. Update changes it by Time.deltaTime / 2 each frame, so a full
    /// fade from 0 to 1, or back, takes about two seconds.
    /// </summary>
    public float alpha;
    /// <summary>
    /// While true, Update fades bg in, and on reaching 1 it clears this flag and may hide the
    /// loading dialog. While false, bg fades out.
    /// </summary>
    public bool isTimerAlpha;
    private float timerAlpha = 0.5f;

    public GameObject BG_Texture;
    public string idQuest;
    public GameObject btnQuest;
    public UI_AvatarIcon avatar;
    public Text level;
    /// <summary>
    /// Window names requested while isWaitForLoadScene was set, kept in request order for
    /// openQueuedWindows.
    /// </summary>
    public List<string> windowsForOpenAfterLoading = new List<string>();
    public bool isCameraMove;
    public string pathCamera;
    public GameObject icon_Quest;
    public GameObject icon_NoQuest;
    public GameObject bgWindowCoupon;
    Localisation loc;

    public AdviceOfLoading loading;
    public RCC_CameraOrbit camOrbit;
    public bool isDown;
    public bool isTouch;

    /// <summary>
    /// The number of seconds Quest_Panel stays visible after viewQuestPanel(true) before
    /// QuestPanelOff hides it.
    /// </summary>
    public float timeShowBGPanel = 7;

    public string sceneName;

    void Start()
    {
        loc = FindObjectOfType<Localisation>();
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        if (windowsPath.Count == 0)
        {
            windowsPath.Add(windows[0].name);
        }

        // Every later scene load, including each return to Garage, runs OnLevelFinishedLoading,
        // which first checks that this object still exists.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    /// <summary>
    /// Set by the first spawn call so that repeated Invokes create only one car. It is cleared
    /// again by the Garage or tutorial branch of OnLevelFinishedLoading.
    /// </summary>
    private bool isSpawn;

    /// <summary>
    /// While true, openWindow queues names instead of opening them. openMenu(true) and openWindow
    /// before login set it; openQueuedWindows and the in-Garage branch of openMenu clear it.
    /// </summary>
    public bool isWaitForLoadScene;

    public void OpenStore()
    {
        // The branch is chosen by the last character of AccountManager's current version string.
        char last = AccountManager.instance.currVersion.ToCharArray()[AccountManager.instance.currVersion.ToCharArray().Length - 1];

        if (last == 'a' || last == 'b')
        {
            Application.OpenURL("market://details?id=com.example.game");
        }
        else
        {
            Application.OpenURL("market://details?id=com.example.game");
        }
    }

    public void viewbtnQuest(bool isView, string id)
    {
        Debug.LogError("viewbtnQuest " + isView + " " + id);
        idQuest = id;

        // The quest button is only toggled while the quest window itself is closed, but idQuest is
        // stored either way.
        if(!Quest_Window.instance.gameObject.activeSelf)
        {
            btnQuest.SetActive(isView);
        }

        // Hiding also turns off Quest_Window's arrow, even when the window is open.
        if (!isView)
        {
            Quest_Window.instance.arrowDisable();
        }
    }

    public void SetNoPhone()
    {
        Quest_Data.instance.fromPhone = false;
    }
    public void clickBtnOpenWindow(string id = "")
    {
        // An empty id keeps the idQuest last stored by viewbtnQuest.
        if(id != string.Empty)
        {
            idQuest = id;
        }

        btnQuest.SetActive(false);

        // This goes through openWindow, so before login or during a scene wait the window is only
        // queued, while the setup calls below still run.
        UI_Controller.instance.openWindow("Quest_Main");

        // For typeCheck 0, setup runs only while Quest_Race_controller.state is 0: toUnscribe when
        // a main quest is already held, toSubscribe otherwise. Types 7 and 8 always get
        // toSubscribe, and any other type gets no setup.
        if (Quest_Data.instance.getQuest(idQuest).typeCheck == 0 && Quest_Race_controller.instance.state == 0)
        {
            if (Quest_Player.instance.quest_main != null)
            {
                Quest_Window.instance.setup(idQuest, "toUnscribe");
            }
            else
            {
                Quest_Window.instance.setup(idQuest, "toSubscribe");
            }
        }

        if (Quest_Data.instance.getQuest(idQuest).typeCheck == 7)
        {
            Quest_Window.instance.setup(idQuest, "toSubscribe");
        }

        if (Quest_Data.instance.getQuest(idQuest).typeCheck == 8)
        {
            Quest_Window.instance.setup(idQuest, "toSubscribe");
        }
    }

    void Update()
    {

        if (isTimerAlpha)
        {
            if (alpha < 1)
            {
                alpha += Time.deltaTime / 2;
                bg.SetAlpha(alpha);
            }
            else
            {
                isTimerAlpha = false;

                // At full opacity the loading dialog is hidden and its progress bar reset to 0,
                // but only when its AdviceOfLoading reports isCanHide.
                if (dialogs[2].GetComponent<AdviceOfLoading>().isCanHide)
                {
                    dialogs[2].GetComponent<AdviceOfLoading>().progressBar.fillAmount = 0;
                    dialogs[2].SetActive(false);
                }
            }
        }
        else
        {
            if (alpha > 0)
            {
                alpha -= Time.deltaTime / 2;
                bg.SetAlpha(alpha);
            }
        }

        // Escape only acts while MenuAvto_UI exists and is hidden. With the friends window and map
        // both closed it returns to the main menu and disconnects through openMenu(true);
        // otherwise it closes the UI without joining a room.
        if (MenuAvto_UI.instance && !MenuAvto_UI.instance.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        {
            if(!FriendsWindow.instance.gameObject.activeSelf && !UI_Map.instance.gameObject.activeSelf)
            {
                openMenu(true);
            } 
            else
            {
                closeUI(false);
            }
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            CasesController.instance.changeNumCase(1, true);
        }
    }

    public void openGarage()
    {
        // Only windows and the background are hidden here; windowsPath is left as it is.
        closeAllWindows();
        BG_Texture.SetActive(false);
    }

    /// <summary>
    /// Opens MainMenu. When isCanDisconnect is true, it also leaves the Photon room and returns to
    /// the Garage scene with the loading dialog showing.
    /// </summary>
    public void openMenu(bool isCanDisconnect = false)
    {
        UI_Header.instance.gameObject.SetActive(true);
        openWindow("MainMenu");

        if (isCanDisconnect)
        {
            // This is set after openWindow above, so MainMenu opens now, while later openWindow
            // calls wait until the Garage load replays them.
            isWaitForLoadScene = true;

            dialogs[2].SetActive(true);
            // Two seconds later, every dialog not named Loading is closed through
            // openDialog("CloseAll").
            Invoke("dialogCloseAll", 2f);

            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.LeaveRoom();
            }

            btnQuest.SetActive(false);

            UI_Map.instance.reset();
           
            // The stack is reset to just MainMenu, so Back cannot lead into windows that were
            // opened before the disconnect.
            windowsPath = new List<string>();
            windowsPath.Add("MainMenu");

            if (SceneManager.GetActiveScene().name != "Garage")
            {
                // OnLevelFinishedLoading for Garage then replays the queue and clears
                // isWaitForLoadScene.
                SceneManager.LoadScene("Garage");
            }
            else
            {

                dialogs[2].SetActive(false);
                isWaitForLoadScene = false;
                if (windowsPath.Count >= 1)
                {
                    // With only MainMenu on the stack, toBack pops nothing and redraws MainMenu
                    // through updateWindows, unless MenuAvto is open and toBack handles that
                    // first.
                    toBack();
                }
            }
        }
    }

    private void dialogCloseAll()
    {
        openDialog("CloseAll");
    }

    public void jointToFriend()
    {
        // The Loading branch of openDialog only shows dialogs[2] and returns, so this text is not
        // displayed.
        openDialog("Loading", "Подключение...");

        if (PhotonNetwork.connected)
        {
            AccountManager.instance.jointToFriend();
        }
        else
        {
            // When offline, the join is left to AccountManager.checkConnect, which gets 3 here, 2
            // for a random room and 4 for a mode join.
            AccountManager.instance.checkConnect(3);
        }
    }

    public void jointRandomRoom()
    {
        openDialog("Loading", "Подключение...");

        if (PhotonNetwork.connected)
        {
            AccountManager.instance.jointRandomRoom();
        }
        else
        {
            AccountManager.instance.checkConnect(2);
        }
    }

    public void jointRandomRoom_Mode(string mode)
    {
        openDialog("Loading", "Подключение...");

        if (PhotonNetwork.connected)
        {
            AccountManager.instance.jointRandomRoom_Mode(mode);
        }
        else
        {
            // The mode is stored on AccountManager before checkConnect, because checkConnect only
            // receives the number.
            AccountManager.instance.mode = mode;
            AccountManager.instance.checkConnect(4);
        }
    }

    public void toGame()
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }
        Debug.LogError("toGame()");

        // Only map id 0 is loaded here, as Photon level index idMap + 2, which is 2. Every other
        // id shows an alert instead.
        if (UI_Connect.instance.idMap == 0)
        {
            isCameraMove = false;
            // Scene objects are destroyed before the load starts, and the loading dialog is shown
            // after it has been started.
            if (SceneDestroyController.instance)
            {
                SceneDestroyController.instance.DestroyObjs();
            }
            PhotonNetwork.LoadLevel(UI_Connect.instance.idMap + 2);
            dialogs[2].SetActive(true);
        }
        else
        {
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_картаВРазработке"));
        }
    }

    public void toGame_Mode(string mode)
    {
        if (!PhotonNetwork.connected)
        {
            return;
        }
        Debug.LogError("toGame_Mode() " + mode);

        isCameraMove = false;
        if (SceneDestroyController.instance)
        {
            SceneDestroyController.instance.DestroyObjs();
        }       
        dialogs[2].SetActive(true);

        // Mode names double as scene names, except "open", which loads scene_1. For example,
        // "football" loads the scene named football, which OnLevelFinishedLoading treats as an
        // arena.
        switch(mode)
        {
            case "open": mode = "scene_1"; break;
        }

        PhotonNetwork.LoadLevel(mode);
    }

    void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        // Unity's overloaded comparison makes a destroyed component test as false, so a load that
        // arrives after this object is gone returns here.
        if (!this || !this.gameObject)
        {
            return;
        }

        this.sceneName = scene.name; 
        Debug.LogError("OnLevelFinishedLoading: " + this.sceneName);


        gameObject.SetActive(true);

        // Scenes split three ways. Game scenes other than Garage, outside the tutorial, get the
        // quest HUD, a car spawn after 1 s and a closed UI. Garage or tutorial scenes get the menu
        // back. football and derbi hide the quest HUD and spawn after 2 s.
        if (this.sceneName != "football" && this.sceneName != "derbi")
        {
            if (this.sceneName != "Garage" && !PlayerData.isTutorial)
            {
                transform.FindChild("Quest_HUD_BG").gameObject.SetActive(true);
                transform.FindChild("Quest_HUD").gameObject.SetActive(true);

                Invoke("spawn", 1f);
                // The parameterless closeUI overload only hides the UI and never joins a room.
                closeUI();
            }
            else
            {
                // Queued windows are replayed first. If the daily reward claim button is hidden,
                // the UI is then closed and MainMenu opened on top.
                openQueuedWindows();

                if (!NiobiumStudios.DailyRewardsInterface.instance.buttonClaimGo.activeSelf)
                {
                    closeUI();
                    openWindow("MainMenu");
                }


                transform.FindChild("Quest_HUD_BG").gameObject.SetActive(false);
                transform.FindChild("Quest_HUD").gameObject.SetActive(false);

                // Clearing the guard and cancelling any pending spawn lets the next game scene
                // spawn a car again.
                isSpawn = false;
                CancelInvoke("spawn");

                if (PlayerData.isTutorialPrev)
                {
                    // After a tutorial, checkCar runs 1 s later to prepare MenuAvto_UI for the
                    // current car.
                    Invoke("checkCar", 1f);
                }
            }
        }

        if (this.sceneName == "football" || this.sceneName == "derbi")
        {
            transform.FindChild("Quest_HUD_BG").gameObject.SetActive(false);
            transform.FindChild("Quest_HUD").gameObject.SetActive(false);
            Invoke("spawn", 2f);
            closeUI();
        }

        // This runs on every load, whichever branch was taken, and the loading advice is hidden
        // last.
        AccountManager.instance.checkConnect(0);

        loading.hide();
    }

    /// <summary>
    /// Initialises MenuAvto_UI with the current car's first characteristic and its upgrades while
    /// the menu is briefly active, then hides it again.
    /// </summary>
    private void checkCar()
    {
        BG_Texture.GetComponent<Image>().enabled = false;

        Debug.LogError("checkCar()");

        // Any other pending checkCar call is dropped, so this setup happens once.
        CancelInvoke("checkCar");


        MenuAvto_UI.instance.gameObject.SetActive(true);
        MenuAvto_UI.instance.init();
        MenuAvto_UI.instance.selectCar(PlayerData.getCurrentCar().carCharacter[0], true);
        MenuAvto_UI.instance.carUpgrade.setup(PlayerData.getCurrentCar().carCharacter);
        MenuAvto_UI.instance.setCategory("Main");
        MenuAvto_UI.instance.gameObject.SetActive(false);
    }

    private void spawn()
    {
        if (isSpawn)
        {
            return;
        }
        isSpawn = true;

        Debug.Log("spawn()");
        bool isArena = SceneManager.GetActiveScene().name == "football" || SceneManager.GetActiveScene().name == "derbi";

        string prefab = PlayerData.getCurrentCar().carCharacter[0];
        // The car id UAZ spawns the UAZ_Hunter prefab from the PhotonVehicles resource folder.
        if (prefab == "UAZ")
        {
            prefab = "UAZ_Hunter";
        }

        PlayerData.numPosInGame = PlayerData.getAvailableNum();
        ChooserMat[] carsOnScene = FindObjectsOfType<ChooserMat>();
        
        Vector3 pos = RCC_PhotonDemo.instance.spawnPoint.GetChild(0).position;
        Quaternion rot = Quaternion.identity;
        bool isFree = true;
        // A spawn child counts as free when no ChooserMat object is within 10 units of it. The
        // first free child is used, and if none is free, pos and rot stay at the last child's. For
        // example, with one car 3 units from child 0 and 40 units from child 1, child 1 is chosen.
        float minDis = 10;
        for (int i = 0; i < RCC_PhotonDemo.instance.spawnPoint.childCount; i++)
        {
            pos = RCC_PhotonDemo.instance.spawnPoint.GetChild(i).position;
            rot = RCC_PhotonDemo.instance.spawnPoint.GetChild(i).rotation;



            // With no cars on the scene this loop never runs and isFree stays true, so the first
            // spawn child is used.
            for (int j = 0; j < carsOnScene.Length; j++)
            {
                if (Vector3.Distance(pos, carsOnScene[j].transform.position) < minDis)
                {
                    isFree = false;
                    break;
                }
                else
                {
                    isFree = true;
                }
            }

            if (isFree)
            {
                break;
            }
        }

        if (isArena)
        {
            // In arenas the position found above is replaced by 1000 plus
            // AccountManager.GetRandom(10000f) on each axis, while the spawn child's rotation is
            // kept.
            pos = new Vector3(1000 + AccountManager.GetRandom(10000f), 1000 + AccountManager.GetRandom(10000f), 1000 + AccountManager.GetRandom(10000f));
        }
        GameObject car = PhotonNetwork.Instantiate("PhotonVehicles/" + prefab, pos, rot, 0);
        // The car starts kinematic. Outside arenas only the locally owned copy is handed to
        // physics and followed by the RCC camera; in arenas this method leaves it kinematic.
        car.GetComponent<Rigidbody>().isKinematic = true;

        if (!isArena)
        {
            car.GetComponent<RCC_CarControllerV3>().canControl = true;
            if (car.GetComponent<PhotonView>().isMine)
            {
                car.GetComponent<Rigidbody>().isKinematic = false;
            }
            if (FindObjectOfType<RCC_Camera>())
                FindObjectOfType<RCC_Camera>().SetPlayerCar(car);
        }
    }


    /// <summary>
    /// A call written as closeUI() resolves in C# to this overload rather than closeUI(bool) with
    /// its default value, so it never joins a room.
    /// </summary>
    public void closeUI()
    {
        openDialog("CloseAll");
        BG_Texture.GetComponent<Image>().enabled = false;
        BG_Texture.SetActive(false);

        closeAllWindows();

        UI_Header.instance.gameObject.SetActive(false);
    }

    public void closeUI(bool isCanJoin = true)
    {
        // Outside Garage, the quest background body gets physics back; openWindow makes it
        // kinematic while a window is open.
        if (SceneManager.GetActiveScene().name != "Garage" && Quest_BG_Controller.instance)
        {
            Quest_BG_Controller.instance.GetComponent<Rigidbody>().isKinematic = false;
        }

        openDialog("CloseAll");
        BG_Texture.SetActive(false);

        closeAllWindows();

        UI_Header.instance.gameObject.SetActive(false);



        // This brings back the HUD that openWindow hid.
        bl_HudManager.instance.viewAllHud(true);

        if(UI_Level.instance && UI_Level.instance.isClick)
        {
            UI_Level.instance.isClick = false;
            UI_Level.instance.toCancel();
        }

        // With false, the UI is only closed; Escape and toBack use this to leave the friends, map
        // or chat windows inside a game scene.
        if (!isCanJoin)
        {
            return;
        }

        if (SceneDestroyController.instance)
        {
            SceneDestroyController.instance.DestroyObjs();
        }

        // A room stored by FriendsWindow is joined once and then cleared, so later calls join a
        // random room.
        if (FriendsWindow.room != string.Empty)
        {
            PhotonNetwork.JoinRoom(FriendsWindow.room);
            FriendsWindow.room = string.Empty;
        }
        else
        {
            PhotonNetwork.JoinRandomRoom();
        }

    }

    /// <summary>
    /// Opens, once each, the windows queued while a scene loaded or before login.
    /// </summary>
    public void openQueuedWindows()
    {
        isWaitForLoadScene = false;

        // What was queued before the replay: before login, openWindow queues each again.
        string[] queued = windowsForOpenAfterLoading.ToArray();
        for (int i = 0; i < queued.Length; i++)
        {
            openWindow(queued[i]);
        }


        windowsForOpenAfterLoading = new List<string>();
    }

    public void openWindow(string windowName)
    {
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogScreen(windowName);
        }

        if(windowName == "SelectMode")
        {
            AdsManager.instance.ShowAds();
        }

        // The quest background body is frozen while a window is open, and closeUI and CloseAll
        // release it.
        if (SceneManager.GetActiveScene().name != "Garage" && Quest_BG_Controller.instance)
        {
            Quest_BG_Controller.instance.GetComponent<Rigidbody>().isKinematic = true;
        }

        // Before login every request is queued, because this keeps isWaitForLoadScene set.
        if (!PlayerData.isLogin)
        {
            isWaitForLoadScene = true;
        }

        // During the tutorial the request is dropped before it reaches the queue.
        if (PlayerData.isTutorial)
        {
            return;
        }

        if (isWaitForLoadScene)
        {
            windowsForOpenAfterLoading.Add(windowName);
            return;
        }

        loc = FindObjectOfType<Localisation>();
        bl_HudManager.instance.viewAllHud(false);

        Debug.Log("openWindow: " + windowName);
        // The background texture shows for every window except MainMenu and MenuAvto.
        BG_Texture.SetActive(windowName != "MainMenu" && windowName != "MenuAvto");

        UI_Header.instance.avatarGO.SetActive(windowName == "MainMenu");

        // If the name is already on the stack, that entry and everything above it are cut before
        // the push. For example, [MainMenu, Cases, Gold] with Cases requested becomes [MainMenu]
        // and then [MainMenu, Cases], so reopening a window works like going back to it.
        for (int i = 0; i < windowsPath.Count; i++)
        {
            if (windowsPath[i] == windowName)
            {
                windowsPath.RemoveRange(i, windowsPath.Count - i);
                break;
            }
        }

        windowsPath.Add(windowName);

        // The per-window setup below runs after the window has been activated.
        updateWindows();

        bl_HudManager.instance.viewAllHud(false);

        if (windowName == "Statistics")
        {
            UI_Statistics.instance.updateWindow();
            UI_Header.instance.title.text = loc.GetText("t_statistics");
        }

        if (windowName == "StartPack")
        {
            UI_Statistics.instance.updateWindow();
            UI_Header.instance.title.text = loc.GetText("т_наборНовичка");
        }

        if (windowName == "Avatar")
        {
            UI_Avatar.instance.updateWindow(false);

            UI_Header.instance.title.text = loc.GetText("t_avatar");
        }

        if (windowName == "MainMenu")
        {
            UI_Header.instance.gameObject.SetActive(true);



            UI_Header.instance.title.text = PlayerData.username;
            avatar.setup(PlayerData.avatar);

            icon_Quest.SetActive(DailyQuestController.instance.isQuestAvailable() == true);
            icon_NoQuest.SetActive(DailyQuestController.instance.isQuestAvailable() == false);
        }

        if (windowName == "Setup_Phrase")
        {
            UI_Header.instance.title.text = loc.GetText("t_phrases");
            UI_SetupPhrase.instance.avatar.setup(PlayerData.avatar);
        }

        if (windowName == "NumberAuto")
        {
            UI_Header.instance.title.text = loc.GetText("t_numberCar");
            UI_NumberAuto.instance.init();
        }

        // MenuAvto setup only runs once MenuAvto_UI has a first car loaded.
        if (windowName == "MenuAvto" && MenuAvto_UI.instance.cars.Count > 0 && MenuAvto_UI.instance.cars[0] != null)
        {
            MenuAvto_UI.instance.reset(true);
            MenuAvto_UI.instance.selectCar(PlayerData.getCurrentCar().carCharacter[0], true);

            MenuAvto_UI.instance.setCategory("Main");
        }

        // Opening any window other than DailyQuest stops its timer updates.
        if (windowName == "DailyQuest")
        {
            UI_DailyQuest.instance.updateItems();
            UI_DailyQuest.instance.isCanUpdateTimer = true;
        }
        else
        {
            UI_DailyQuest.instance.isCanUpdateTimer = false;
        }

        if (windowName == "Connect")
        {
            UI_Connect.instance.menuPrivatePrice.SetActive(!PlayerData.isInInventory("PrivateServer"));

            UI_Connect.instance.openConnect();
            UI_Connect.instance.mapMenu.SetActive(false);
        }

        if (windowName == "Chat")
        {
            UI_Chat.instance.infoWindow.gameObject.SetActive(false);
            UI_Chat.instance.updatePlayers();

            RCC_PhotonDemo.instance.chatNewMsgGO.SetActive(false);
            RCC_PhotonDemo.instance.chatNewMsgGO_Phone.SetActive(false);

            RCC_PhotonDemo.instance.chatMsg.text = string.Empty;
            RCC_PhotonDemo.instance.chatMsgGO.SetActive(false);
        }

        // The coupon background follows the opened window, so it is turned off for every other
        // window.
        bgWindowCoupon.SetActive(windowName == "Settings_Coupons");
    }

    public void viewQuestPanel(bool isView)
    {
        // The window named Quest_Panel is matched here, and when it is shown, QuestPanelOff is
        // scheduled after timeShowBGPanel seconds.
        for (int i = 0; i < windows.Count; i++)
        {
            if (windows[i].name == "Quest_Panel")
            {
                windows[i].SetActive(isView);

                if (isView)
                {
                    Invoke("QuestPanelOff", timeShowBGPanel);
                }
            }
        }
    }

    private void QuestPanelOff()
    {
        Debug.LogError("ЗАКРЫЛИ");
        viewQuestPanel(false);
    }

    public void viewQuestPanel_Race(bool isView)
    {
        for (int i = 0; i < windows.Count; i++)
        {
            if (windows[i].name == "Quest_Panel_Race")
            {
                windows[i].SetActive(isView);
                if (isView)
                {
                    // The race panel uses a fixed 10 s before QuestPanelOff_Race hides it.
                    Invoke("QuestPanelOff_Race", 10f);
                }
            }
        }
    }

    private void QuestPanelOff_Race()
    {
        viewQuestPanel_Race(false);
    }

    public void openDialog(string dialogName, string dialogText = "")
    {
        if (dialogName == "Loading")
        {
            dialogs[2].SetActive(true);
            return;
        }

        Debug.Log("openDialog dialogName: " + dialogName + " dialogText: " + dialogText);

        // Every dialog whose name matches is shown. With "CloseAll", each non-matching dialog not
        // named Loading is hidden, and outside Garage the quest background body also gets physics
        // back.
        for (int i = 0; i < dialogs.Count; i++)
        {
            if (dialogs[i].name == dialogName)
            {
                dialogs[i].SetActive(true);

                // The text is only replaced when it is non-empty and the dialog has a child named
                // Text.
                if (dialogText != string.Empty && dialogs[i].transform.FindChild("Text"))
                {
                    dialogs[i].transform.FindChild("Text").GetComponent<Text>().text = dialogText;
                }

                if (dialogName == "ApplyCoupon")
                {
                    // The apply button stays hidden for 3 s after the dialog opens, and
                    // btnApplyCouponActive then shows it again.
                    btnApplyCoupon = dialogs[i].transform.FindChild("Btn_Apply").gameObject;
                    btnApplyCoupon.SetActive(false);
                    Invoke("btnApplyCouponActive", 3f);
                }
            }
            else
            {
                if (dialogName == "CloseAll"  && dialogs[i].name != "Loading")
                {
                    if (SceneManager.GetActiveScene().name != "Garage" && Quest_BG_Controller.instance)
                    {
                        Quest_BG_Controller.instance.GetComponent<Rigidbody>().isKinematic = false;
                    }

                    dialogs[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Holds the last ApplyCoupon button found by openDialog, for the delayed btnApplyCouponActive
    /// call.
    /// </summary>
    private GameObject btnApplyCoupon;
    void btnApplyCouponActive()
    {
        btnApplyCoupon.SetActive(true);
    }

    public void openDialogMoney(int money, string vc)
    {
        MenuAvto_UI.instance.isBuyProcessEnable(false);
        // dialogs[3] must carry a UI_NotMoney component, which receives the amount and vc.
        dialogs[3].SetActive(true);
        dialogs[3].GetComponent<UI_NotMoney>().setupWindow(money, vc);
    }

    public void toBack()
    {
        // MenuAvto keeps its own category path. With two or more entries, Back drops the last one
        // and shows the one before it, for example a two-entry path shrinks to its first category,
        // and windowsPath is left untouched.
        if (MenuAvto_UI.instance.gameObject.activeSelf && MenuAvto_UI.instance.path.Count >= 2)
        {
            Debug.Log("toBack 1");
            MenuAvto_UI.instance.path.RemoveAt(MenuAvto_UI.instance.path.Count - 1);
            MenuAvto_UI.instance.setCategory(MenuAvto_UI.instance.path[MenuAvto_UI.instance.path.Count - 1]);


            MenuAvto_UI.instance.carUpgrade.setup(PlayerData.carData[PlayerData.getCurrentCarID()].carCharacter);
            return;
        }

        // With one category left, the car view is reset and the current car reselected, and Back
        // then goes on to the window stack.
        if (MenuAvto_UI.instance.gameObject.activeSelf)
        {
            Debug.Log("toBack 2");
            MenuAvto_UI.instance.reset(true);
            MenuAvto_UI.instance.selectCar(PlayerData.getCurrentCar().carCharacter[0], true);
        }

        // In a game scene, Back from the friends, map or chat window closes the UI without joining
        // a room.
        if (SceneManager.GetActiveScene().name != "Garage" && (FriendsWindow.instance.gameObject.activeSelf || UI_Map.instance.gameObject.activeSelf || UI_Chat.instance.gameObject.activeSelf))
        {
            Debug.Log("toBack 3");
            closeUI(false);
            return;
        }

        Debug.Log("toBack 4");
        // The top window is popped, but the last one never is: [MainMenu, Cases] becomes
        // [MainMenu], and [MainMenu] stays as it is.
        if (windowsPath.Count > 0)
        {
            if (windowsPath.Count > 1)
            {
                windowsPath.RemoveAt(windowsPath.Count - 1);
            }

            if (windowsPath.Count > 0)
            {
                bgWindowCoupon.SetActive(windowsPath[windowsPath.Count - 1] == "Settings_Coupons");
            }
        }

        updateWindows();
    }

    private void updateWindows()
    {
        for (int i = 0; i < windows.Count; i++)
        {
            // An empty stack leaves every window hidden.
            if (windowsPath.Count > 0 && windows[i].name == windowsPath[windowsPath.Count - 1])
            {
                windows[i].SetActive(true);
            }
            else
            {
                windows[i].SetActive(false);
            }
        }

        UI_Header.instance.updateHeader();
    }

    public void closeAllWindows()
    {
        // In game scenes the two quest panels keep their current state; in Garage every window is
        // hidden.
        if (SceneManager.GetActiveScene().name != "Garage")
        {
            for (int i = 0; i < windows.Count; i++)
            {
                if (windows[i].name != "Quest_Panel_Race" && windows[i].name != "Quest_Panel")
                {
                    windows[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < windows.Count; i++)
            {
                windows[i].SetActive(false);
            }
        }
    }

    public void viewMessageHUD(string message)
    {
        // Nothing happens unless both RCC_PhotonDemo and UI_Chat instances exist.
        if (RCC_PhotonDemo.instance && UI_Chat.instance)
        {
            RCC_PhotonDemo.instance.chatMsg.text = message;
            UI_Chat.instance.disableMsgHUD_Invoke();
        }
    }

    public string getTitle()
    {
        string title = string.Empty;

        if (windowsPath.Count == 0)
        {
            return title;
        }
        // The top window is mapped to a localisation key. MainMenu uses the player name, and
        // unlisted windows give an empty title.
        switch (windowsPath[windowsPath.Count - 1])
        {
            case "MainMenu": title = PlayerData.username; break;
            case "DailyReward": title = "t_dailyBonus"; break;
            case "Cases": title = "t_cases"; break;
            case "Gold": title = "t_gold"; break;
            case "Money": title = "t_bucks"; break;
            case "Horns": title = "t_horns"; break;
            case "Phrases": title = "t_phrases"; break;
            case "Setup_Phrase": title = "t_settingsPhrases"; break;
            case "Statistics": title = "t_statistics"; break;
            case "Avatar": title = "t_avatar"; break;
            case "Map": title = "t_map"; break;
            case "DailyQuest": title = "t_dailyQuests"; break;
            case "Chat": title = "т_чат"; break;
            case "Settings_Coupons": title = "т_купоны"; break;
            case "SelectMode": title = "т_ВыборРежима"; break;
        }

        // The key is replaced by its translation only when loc exists and GetText returns
        // non-null; otherwise the key itself is returned.
        if (title != string.Empty && loc != null && loc.GetText(title) != null)
        {
            title = loc.GetText(title);
        }

        return title;
    }
}
