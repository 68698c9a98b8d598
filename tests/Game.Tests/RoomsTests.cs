/*
 * Drives the garage scene's UI, Photon rooms, chat, friends, Facebook and VK through an engine
 * host, and asserts on what the player would see. Stage builds the shared fixture: it loads
 * Garage, creates and logs in a PlayFab account, resets the static PlayerData, assembles a UI root
 * of windows and dialogs, and opens MainMenu. The fields ui, account, me, root and win are set
 * only by Stage, so each test except the VK yes/no box calls it first. Tests then call UI methods
 * and EngineHost.RunFrames and check window state, room state, the active scene, balances and
 * friend lists. Connect, OpenWorld and SpawnedCar are shortcuts that later tests build on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.calroRix.VkUnityPlugin;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Rooms
{
    /// <summary>The garage UI (UI_Controller with its windows and dialogs), Photon rooms, chat,
    /// friends, Facebook and VK, as the scene holds them.</summary>
    public class RoomsTests : EngineTest
    {
        /// <summary>
        /// The controller Stage builds last; it is also published as UI_Controller.instance, and
        /// tests use it to open windows and dialogs.
        /// </summary>
        UI_Controller ui;
        /// <summary>
        /// Kept so that Connect can reach the lobby through the game's own checkConnect path.
        /// </summary>
        AccountManager account;
        /// <summary>
        /// The PlayFab account of the logged-in player; tests read its balance, friends, data
        /// entries and linked Facebook and VK ids from here.
        /// </summary>
        PlayFabTitle.Account me;
        /// <summary>
        /// Parent of every UI part, so that ui.transform.FindChild can reach parts such as
        /// Quest_HUD by name.
        /// </summary>
        GameObject root;
        /// <summary>
        /// Windows by the names openWindow takes; Stage hands the values to ui.windows, and tests
        /// look windows up here to check activeSelf.
        /// </summary>
        readonly Dictionary<string, GameObject> win = new Dictionary<string, GameObject>();

        // ---- fixture ----

        GameObject Window(string name)
        {
            // Registering under the same name lets a test check win[name] after calling
            // openWindow(name); Stage switches all of these on before its first frame.
            GameObject g = Child(root.transform, name, false);
            win[name] = g;
            return g;
        }

        /// <summary>
        /// Order matters: the login must finish before me is read, PlayerData must be filled before
        /// UI parts start, and UI_Controller is made last because it needs its windows and dialogs
        /// lists before the frame runs and MainMenu opens.
        /// </summary>
        void Stage()
        {
            // Makes these scene names known to the host before Garage loads; scene_1 is the scene
            // the open world tests expect to become active.
            EngineHost.BuildScenes.AddRange(new[] { "emptyScene", "LoadGame", "scene_1" });
            EngineHost.LoadScene("Garage");
            PlayFabTitle.CreateAccount("rider", "pw");
            // The callbacks ignore the result; the frame that follows lets the login complete
            // before the account is looked up by username.
            PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = "rider", Password = "pw" }, r => { }, e => { });
            EngineHost.RunFrames(1);
            me = PlayFabTitle.FindByUsername("rider");
            me.DisplayName = "Rider";
            // PlayerData is static and outlives a single test, so each field the tests depend on
            // is reset here rather than inherited.
            PlayerData.isLogin = true;
            PlayerData.isTutorial = PlayerData.isTutorialPrev = false;
            PlayerData.PlayFabId = me.PlayFabId;
            PlayerData.username = "Rider";
            PlayerData.avatar = "0";
            PlayerData.gold = PlayerData.money = 0;
            // Four wins is the figure the chat statistics test expects to find at the end of the
            // info window's wins text.
            PlayerData.stat_Wins = 4;
            PlayerData.inventory = new List<CatalogLocal.CatalogLocalItem>();
            PlayerData.catalogItems = new List<CatalogLocal.CatalogLocalItem>();
            PlayerData.friends = new List<PlayFab.ClientModels.FriendInfo>();
            PlayerData.friends_temp = new List<string>();
            // A single owned car with default settings; car_current names the same car, so the
            // game can find its data.
            CarData car = new CarData();
            car.carCharacter = PlayerData.getCarDefaultSettings("Niva");
            PlayerData.carData = new List<CarData> { car };
            PlayerData.car_current = "Niva";
            // The static room name is cleared so that no friend's room is left over from an
            // earlier test.
            FriendsWindow.room = string.Empty;

            // The template the game spawns from the PhotonVehicles/Niva resource;
            // DontDestroyOnLoad keeps it across scene loads, and SpawnedCar tells it apart from
            // spawned copies by its exact name.
            GameObject car3d = new GameObject("Niva");
            car3d.AddComponent<Rigidbody>();
            car3d.AddComponent<RCC_CarControllerV3>();
            Object.DontDestroyOnLoad(car3d);
            EngineHost.RegisterResource("PhotonVehicles/Niva", car3d);

            Make<Localisation>();
            account = Make<AccountManager>();
            Make<AccountManager_UI>();
            root = new GameObject("UI");
            Transform t = root.transform;
            Part<bl_HudManager>(t, "Hud");
            Part<SoundData>(t, "SoundData");
            Part<AdsManager>(t, "Ads");
            Part<GoogleAnalyticsV3>(t, "Analytics");
            UI_Header.instance = Part<UI_Header>(t, "Header");
            RCC_PhotonDemo demo = Part<RCC_PhotonDemo>(t, "PhotonDemo");
            // The only spawn point, at (10, 0, 5); both the open world spawn and the pause Base
            // button are expected to place the car here.
            Child(demo.spawnPoint, "point0").transform.position = new Vector3(10, 0, 5);
            // The claim button starts hidden; one test turns it on to check that navigation still
            // works around it.
            Part<NiobiumStudios.DailyRewardsInterface>(t, "DailyRewards").buttonClaimGo.SetActive(false);
            MenuAvto_UI.instance = Part<MenuAvto_UI>(t, "MenuAvto", false);
            UI_Map.instance = Part<UI_Map>(t, "Map", false);
            UI_DailyQuest.instance = Part<UI_DailyQuest>(t, "DailyQuest", false);
            DailyQuestController.instance = Part<DailyQuestController>(t, "DailyQuestController", false);
            // Quest_HUD is looked up by name after a return to the garage, where it is expected to
            // be hidden.
            Child(t, "Quest_HUD_BG");
            Child(t, "Quest_HUD");

            Window("MainMenu");
            Fill(Window("SelectMode").AddComponent<UI_SelectMode>());
            Window("Settings_Coupons");
            UI_Connect connect = Fill(Window("Connect").AddComponent<UI_Connect>());
            // Two map names and two menu images line up by index, so changeMap(1) is expected to
            // show the second name.
            connect.nameMaps = new[] { "Город", "Лес" };
            connect.screens = new Sprite[2];
            connect.imgMapMenu = new[] { Child(t, "map0").AddComponent<Image>(), Child(t, "map1").AddComponent<Image>() };
            // Friend rows are cloned from the FriendItem part and collected in friendListGO, which
            // tests count and search by name.
            FriendsWindow friends = Fill(Window("Friends").AddComponent<FriendsWindow>());
            friends.friendListGO = new List<GameObject>();
            friends.prefabFriendItem = Part<FriendsItem>(t, "FriendItem").gameObject;
            UI_Chat chat = Fill(Window("Chat").AddComponent<UI_Chat>());
            // The chat window is its own object, so opening the Chat window and showing the chat
            // are the same switch.
            chat.chatWindow = chat.gameObject;
            chat.infoWindow = Part<UI_Chat_Info>(chat.transform, "Info");
            // Two player entries, each with a Button so that a test can invoke onClick as a click
            // would.
            chat.playersMenu = new[] { Part<UI_Chat_Player>(t, "Player0"), Part<UI_Chat_Player>(t, "Player1") };
            foreach (UI_Chat_Player p in chat.playersMenu)
                p.gameObject.AddComponent<Button>();
            chat.msgPrefab = Part<UI_Chat_Msg>(t, "MsgPrefab").gameObject;
            chat.msgPrefab.AddComponent<Button>();
            // An InputField over the send label lets a test check that sendMsg clears the input
            // after sending.
            InputField input = chat.labelForSend.gameObject.AddComponent<InputField>();
            input.textComponent = chat.labelForSend;
            chat.scrollRect.content = Child(t, "content").AddComponent<RectTransform>();
            Fill(Window("Pause").AddComponent<PauseControl>());

            // Dialogs are indexed by position in ui.dialogs below: 0 Message, 1 Disconnected, 2
            // Loading, 3 NotMoney, and tests rely on this order.
            GameObject message = Child(t, "Message", false);
            Child(message.transform, "Text").AddComponent<Text>();
            GameObject disconnected = Part<UI_Disconnected>(t, "Disconnected", false).gameObject;
            GameObject loadingGO = Child(t, "Loading", false);
            AdviceOfLoading loading = Fill(loadingGO.AddComponent<AdviceOfLoading>());
            loading.cars = new Sprite[2];
            GameObject notMoney = Part<UI_NotMoney>(t, "NotMoney", false).gameObject;

            // Built after every part it references, so the references it needs exist when its
            // first frame runs.
            ui = Fill(root.AddComponent<UI_Controller>());
            UI_Controller.instance = ui;
            ui.BG_Texture.AddComponent<Image>();
            ui.avatar = Part<UI_AvatarIcon>(t, "Avatar");
            ui.loading = loading;
            ui.windows = win.Values.ToList();
            ui.dialogs = new List<GameObject> { message, disconnected, loadingGO, notMoney };
            // Windows are switched on here so that each runs its start-up in the next frame;
            // opening MainMenu afterwards sets the starting window and history.
            foreach (GameObject w in win.Values)
                w.SetActive(true);
            UI_Connect.instance = connect;
            FriendsWindow.instance = friends;
            UI_Chat.instance = chat;
            EngineHost.RunFrames(1);
            ui.openWindow("MainMenu");
        }

        /// <summary>Connects to Photon as the game does, and leaves the player in the lobby.</summary>
        void Connect()
        {
            // The lobby must be reached within this call, because the assertion follows without
            // any frames being run.
            account.checkConnect(0);
            Assert.True(PhotonNetwork.insideLobby);
        }

        void OpenWorld()
        {
            // The mode button starts the join, and sixty frames give the scene load time; the
            // assertion fails if scene_1 is not active by then.
            win["SelectMode"].GetComponent<UI_SelectMode>().click("OpenWorld");
            EngineHost.RunFrames(60);
            Assert.Equal("scene_1", SceneManager.GetActiveScene().name);
        }

        static RCC_CarControllerV3 SpawnedCar()
        {
            // Single throws unless exactly one other car controller exists, so each caller expects
            // one spawned car next to the Niva template.
            return Object.FindObjectsOfType<RCC_CarControllerV3>().Single(c => c.gameObject.name != "Niva");
        }

        // ---- 1. windows and dialogs ----

        [Fact]
        public void WindowsKeepAShortBackHistoryAndDialogsOpenAndClose()
        {
            // Opening Settings_Coupons shows the coupon background, and reopening Friends, already
            // in the history, cuts the history back to MainMenu, Friends instead of adding to it.
            Stage();
            ui.openWindow("Friends");
            ui.openWindow("Settings_Coupons");
            Assert.True(ui.bgWindowCoupon.activeSelf);
            ui.openWindow("Friends");
            Assert.Equal(new[] { "MainMenu", "Friends" }, ui.windowsPath);
            Assert.True(win["Friends"].activeSelf);
            Assert.False(win["Settings_Coupons"].activeSelf);

            // Back pops one step: MainMenu shows again, the coupon background goes, and the header
            // title shows the username from PlayerData.
            UI_Header.instance.click_Back();
            Assert.True(win["MainMenu"].activeSelf);
            Assert.False(win["Friends"].activeSelf);
            Assert.False(ui.bgWindowCoupon.activeSelf);
            Assert.Equal("Rider", UI_Header.instance.title.text);

            // The Message dialog puts its text into its Text child.
            ui.openDialog("Message", "Привет");
            Assert.True(ui.dialogs[0].activeSelf);
            Assert.Equal("Привет", ui.dialogs[0].transform.FindChild("Text").GetComponent<Text>().text);
            // CloseAll is expected to hide the Message dialog while Loading (index 2) stays open.
            ui.openDialog("Loading");
            ui.openDialog("CloseAll");
            Assert.False(ui.dialogs[0].activeSelf);
            Assert.True(ui.dialogs[2].activeSelf);

            // The missing amount 7 is expected in the NotMoney gold title as text.
            ui.openDialogMoney(7, "GC");
            UI_NotMoney notMoney = ui.dialogs[3].GetComponent<UI_NotMoney>();
            Assert.True(notMoney.gameObject.activeSelf);
            Assert.Equal("7", notMoney.text_goldTitle.text);

            // The HUD chat line shows at once and is expected to be hidden again after 160 frames.
            ui.viewMessageHUD("Rider: привет");
            Assert.Equal("Rider: привет", RCC_PhotonDemo.instance.chatMsg.text);
            Assert.True(RCC_PhotonDemo.instance.chatMsgGO.activeSelf);
            EngineHost.RunFrames(160);
            Assert.False(RCC_PhotonDemo.instance.chatMsgGO.activeSelf);

            ui.closeAllWindows();
            Assert.DoesNotContain(ui.windows, w => w.activeSelf);
            // OpenPause on a PauseHUD shows the Pause window even after closeAllWindows.
            root.AddComponent<PauseHUD>().OpenPause();
            Assert.True(win["Pause"].activeSelf);
        }

        [Fact]
        public void PauseBaseButtonShowsAnAdThenReturnsTheCarToTheSpawnPoint()
        {
            Stage();
            // Base uses the help menu, SOS check and level parts, so they are added to the staged
            // UI first.
            HelpMenu help = Part<HelpMenu>(root.transform, "HelpMenu");
            UI_SOS_Check.instance = Part<UI_SOS_Check>(root.transform, "SOS", false);
            UI_Level.instance = Part<UI_Level>(root.transform, "Level", false);
            // A car tagged Player far from the spawn point; with numPosInGame 0, Base is expected
            // to move it to point0 at (10, 0, 5).
            GameObject player = new GameObject("PlayerCar");
            player.tag = "Player";
            player.AddComponent<Rigidbody>();
            player.transform.position = new Vector3(500, 20, 500);
            PlayerData.numPosInGame = 0;
            EngineHost.RunFrames(1);
            PauseControl pause = win["Pause"].GetComponent<PauseControl>();
            root.AddComponent<PauseHUD>().OpenPause();
            EngineHost.RunFrames(1);
            // The go-to-base button is shown exactly when an ad is ready.
            Assert.Equal(AdsManager.instance.adsReady, pause.btn_goBase.activeSelf);

            // After Base, the pause is closed, the car is at the spawn point and not kinematic,
            // help is closed, and the SOS timer is running.
            pause.Base();

            Assert.False(win["Pause"].activeSelf);
            Assert.Equal(new Vector3(10, 0, 5), player.transform.position);
            Assert.False(player.GetComponent<Rigidbody>().isKinematic);
            Assert.False(help.helpMenuUI.activeSelf);
            Assert.True(UI_SOS_Check.instance.isTimer);
        }

        // ---- 2. play: a mode, a room, the scene, the car ----

        [Theory]
        [InlineData("OpenWorld", "", "scene_1")]
        [InlineData("Derbi", "derbi", "derbi")]
        [InlineData("Football", "football", "football")]
        public void ChoosingAModeJoinsARoomOfThatModeLoadsItsSceneAndSpawnsTheCar(string button, string mode, string scene)
        {
            Stage();
            // The object survives scene loads on its own; SceneDestroyController, given it in
            // destroyObj, is expected to destroy it when the mode scene loads.
            GameObject leftOver = new GameObject("GarageOnly");
            Object.DontDestroyOnLoad(leftOver);
            SceneDestroyController destroyer = Make<SceneDestroyController>();
            destroyer.destroyObj = new[] { leftOver };
            EngineHost.RunFrames(1);

            // The click joins a room within the call; the room's mode property is empty for the
            // open world and derbi or football otherwise.
            win["SelectMode"].GetComponent<UI_SelectMode>().click(button);

            Assert.True(PhotonNetwork.inRoom);
            Assert.Equal(mode, PhotonNetwork.room.CustomProperties["mode"]);
            EngineHost.RunFrames(1);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            // Unity's overloaded equality makes a destroyed object compare equal to null.
            Assert.True(leftOver == null);
            // 110 frames give the car time to spawn; it is owned locally, kinematic only in the
            // derbi and football modes, and placed at point0 only in the open world.
            EngineHost.RunFrames(110);
            RCC_CarControllerV3 car = SpawnedCar();
            Assert.True(car.GetComponent<PhotonView>().isMine);
            Assert.Equal(mode != "", car.GetComponent<Rigidbody>().isKinematic);
            if (mode == "")
                Assert.Equal(new Vector3(10, 0, 5), car.transform.position);
            // The loading dialog must be either hidden or allowed to hide by now.
            Assert.False(ui.dialogs[2].activeSelf && !ui.loading.isCanHide);
        }

        // ---- 3. the lobby ----

        [Fact]
        public void LobbyBuysThePrivateOptionOnceAndCreatesTheNamedHiddenRoom()
        {
            Stage();
            // Private rooms cost 2 GC through the catalog item named PrivateServer.
            PlayFabTitle.AddCatalogItem(new CatalogItem { ItemId = "PrivateServer", VirtualCurrencyPrices = new Dictionary<string, uint> { { "GC", 2 } } });
            UI_Connect connect = UI_Connect.instance;
            ui.openWindow("Connect");
            // The price menu shows while the option is not owned.
            Assert.True(connect.menuPrivatePrice.activeSelf);
            connect.openMapMenu();
            Assert.True(connect.mapMenu.activeSelf);
            connect.changeMap(1);
            Assert.Equal("Лес", connect.text_nameMap.text);
            connect.changeMap(0);
            connect.openCreate();

            // With zero gold, ticking the private option is undone and NotMoney (index 3) opens.
            connect.checkBox.isOn = true;
            connect.clickPrivateServer();
            Assert.False(connect.checkBox.isOn);
            Assert.True(ui.dialogs[3].activeSelf);

            // With 5 GC the purchase takes 2, leaving 3, and the item lands in the inventory; a
            // second click on the option, now owned, keeps the balance at 3.
            PlayFabTitle.SetBalance(me.PlayFabId, "GC", 5);
            PlayerData.gold = 5;
            connect.checkBox.isOn = true;
            connect.clickPrivateServer();
            EngineHost.RunFrames(1);
            Assert.Equal(3, PlayFabTitle.GetBalance(me.PlayFabId, "GC"));
            Assert.True(PlayerData.isInInventory("PrivateServer"));
            Assert.False(connect.menuPrivatePrice.activeSelf);
            connect.clickPrivateServer();
            EngineHost.RunFrames(1);
            Assert.Equal(3, PlayFabTitle.GetBalance(me.PlayFabId, "GC"));

            // The typed name becomes the room name, and the private room is created invisible
            // before scene_1 loads.
            connect.text_nameServer.text = "tайга";
            connect.clickStart();

            Assert.Equal("tайга", PhotonNetwork.room.Name);
            Assert.False(PhotonNetwork.room.IsVisible);
            EngineHost.RunFrames(1);
            Assert.Equal("scene_1", SceneManager.GetActiveScene().name);
        }

        // ---- 4. back to the garage; lost connection ----

        [Fact]
        public void OpenMenuLeavesTheRoomReloadsTheGarageAndShowsTheMainMenu()
        {
            Stage();
            OpenWorld();
            RCC_CarControllerV3 car = SpawnedCar();
            // A hook run when Garage loads adds a CheckLoadGarage holding a GarageUI object, which
            // is expected to be gone one frame later.
            EngineHost.SceneHooks["Garage"] = () => Make<CheckLoadGarage>().go = new GameObject("GarageUI");

            // openMenu(true) leaves the room, reloads Garage, removes the spawned car and resets
            // the history to MainMenu with Quest_HUD hidden.
            ui.openMenu(true);
            EngineHost.RunFrames(1);

            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal("Garage", SceneManager.GetActiveScene().name);
            Assert.True(car == null);
            Assert.True(win["MainMenu"].activeSelf);
            Assert.Equal(new[] { "MainMenu" }, ui.windowsPath);
            Assert.False(ui.transform.FindChild("Quest_HUD").gameObject.activeSelf);
            EngineHost.RunFrames(1);
            Assert.Null(GameObject.Find("GarageUI"));
        }

        [Fact]
        public void TheBackKeyInTheWorldLeavesTheRoomButOnlyClosesAnOpenFriendsWindow()
        {
            Stage();
            OpenWorld();
            ui.openWindow("Friends");
            // With Friends open, the first Escape only closes that window and the player stays in
            // the room.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrames(1);
            Assert.True(PhotonNetwork.inRoom);
            Assert.False(win["Friends"].activeSelf);

            // With no window open, the second Escape leaves the room and returns to Garage.
            EngineHost.PressKey(KeyCode.Escape);
            EngineHost.RunFrames(1);
            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal("Garage", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WindowsAskedForWhileTheGarageLoadsAllOpenAfterIt()
        {
            Stage();
            OpenWorld();
            NiobiumStudios.DailyRewardsInterface.instance.buttonClaimGo.SetActive(true);

            // While Garage loads, the three openWindow calls are held in
            // windowsForOpenAfterLoading; after the load they are replayed in order, so the
            // history holds all four and the queue is empty.
            ui.openMenu(true);
            ui.openWindow("Friends");
            ui.openWindow("Settings_Coupons");
            ui.openWindow("Connect");
            EngineHost.RunFrames(1);

            Assert.Equal(new[] { "MainMenu", "Friends", "Settings_Coupons", "Connect" }, ui.windowsPath);
            Assert.True(win["Connect"].activeSelf);
            Assert.Empty(ui.windowsForOpenAfterLoading);
        }

        [Fact]
        public void ALostConnectionShowsTheDisconnectedPanelUntilReconnected()
        {
            Stage();
            Connect();
            // Losing the connection is expected to open the Disconnected dialog (index 1) at once.
            PhotonNetwork.Disconnect();
            Assert.True(ui.dialogs[1].activeSelf);

            // restartGame reconnects within the call, reaches the lobby and hides the panel.
            ui.dialogs[1].GetComponent<UI_Disconnected>().restartGame();

            Assert.True(PhotonNetwork.insideLobby);
            Assert.False(ui.dialogs[1].activeSelf);
        }

        // ---- 5. chat ----

        [Fact]
        public void ChatMessageGoesToTheListAndTheHudAndAPlayersStatisticsCanBeAsked()
        {
            Stage();
            OpenWorld();
            // Opened twice in a row; the player list still shows a single entry, for the one
            // player in the room.
            ui.openWindow("Chat");
            ui.openWindow("Chat");
            UI_Chat chat = UI_Chat.instance;
            Assert.True(chat.playersMenu[0].gameObject.activeSelf);
            Assert.False(chat.playersMenu[1].gameObject.activeSelf);
            Assert.Equal("Rider", chat.playersMenu[0].text_name.text);

            // sendMsg adds one row to the message list, repeats the text with the sender name on
            // the HUD, clears the input and hides the no-messages label.
            chat.labelForSend.text = "Поехали";
            chat.sendMsg();
            EngineHost.RunFrames(1);

            Assert.Equal(1, chat.msgPrefabParent.childCount);
            Assert.Equal("Поехали", chat.msgPrefabParent.GetChild(0).GetComponent<UI_Chat_Msg>().text_msg.text);
            Assert.Equal("Rider: Поехали", RCC_PhotonDemo.instance.chatMsg.text);
            Assert.False(RCC_PhotonDemo.instance.chatNewMsgGO.activeSelf);
            Assert.Equal(string.Empty, chat.labelForSend.GetComponent<InputField>().text);
            Assert.False(chat.noLabel.activeSelf);
            // A message from a player whose car was never listed.
            PhotonNetwork.OnEventCall(50, new[] { "newcomer", "Привет" }, 2);
            EngineHost.RunFrames(1);
            Assert.Equal("Привет", chat.msgPrefabParent.GetChild(1).GetComponent<UI_Chat_Msg>().text_msg.text);
            // The sender has no listed car, so the HUD line has an empty name before the colon.
            Assert.Equal(": Привет", RCC_PhotonDemo.instance.chatMsg.text);

            // Clicking a player entry sends exactly one event with code 51 to the others and shows
            // the waiting text from the localisation table.
            chat.playersMenu[0].GetComponent<Button>().onClick.Invoke();
            Assert.Single(PhotonNetwork.EventsToOthers, e => e.Key == 51);
            Assert.Equal(Localisation.instanceLocalisation.GetText("т_получаемСтатистику"), ui.dialogs[0].GetComponentInChildren<Text>().text);
            EngineHost.RunFrames(1);
            Assert.True(ui.dialogs[0].activeSelf);
            // After the reply arrives the waiting message closes and the info window shows that
            // player; the add-to-friend button stays hidden because the player is the local one.
            EngineHost.RunFrames(1);

            Assert.False(ui.dialogs[0].activeSelf);
            Assert.True(chat.infoWindow.gameObject.activeSelf);
            Assert.Equal("Rider", chat.infoWindow.text_name.text);
            Assert.EndsWith(" 4", chat.infoWindow.text_wins.text);
            Assert.False(chat.infoWindow.btnAddToFriend.activeSelf);
        }

        [Fact]
        public void AskingAPlayerWhoLeftAlertsAndAddingFromTheInfoMakesAFriend()
        {
            Stage();
            PlayFabTitle.Account pal = PlayFabTitle.CreateAccount("pal", "pw");
            OpenWorld();
            ui.openWindow("Chat");
            UI_Chat chat = UI_Chat.instance;

            // This account is not in the room, so asking for it shows the player-left text at
            // once.
            chat.clickInfo(pal.PlayFabId);
            Assert.True(ui.dialogs[0].activeSelf);
            Assert.Equal(Localisation.instanceLocalisation.GetText("т_этотИгрокВышел"), ui.dialogs[0].transform.FindChild("Text").GetComponent<Text>().text);

            // Info for another account offers add-to-friend; after two frames the friend is stored
            // both on the account and in PlayerData, and the friend label shows.
            chat.infoWindow.setup(new UI_PlayerInfo { playfabID = pal.PlayFabId, playerName = "Pal", playerAvatar = "0", playerLevel = "1" });
            Assert.True(chat.infoWindow.btnAddToFriend.activeSelf);
            chat.infoWindow.addToFriend();
            EngineHost.RunFrames(2);

            Assert.Contains(pal.PlayFabId, me.Friends);
            Assert.True(PlayerData.isInFriends(pal.PlayFabId));
            Assert.True(chat.infoWindow.friendLabel.activeSelf);
        }

        [Fact]
        public void AskingAPlayerWhoNeverAnswersAlertsAfterFifteenSecondsThatHeLeft()
        {
            Stage();
            OpenWorld();
            // A PlayerAvatar with a CarInnerCharacteristics fills the second player entry even
            // though no player behind it will reply.
            GameObject pal = new GameObject("Pal");
            pal.tag = "PlayerAvatar";
            pal.AddComponent<CarInnerCharacteristics>().playfabID = "pal";
            ui.openWindow("Chat");

            UI_Chat.instance.playersMenu[1].GetComponent<Button>().onClick.Invoke();
            // Fourteen frames with a one-second step stay under the fifteen-second limit the test
            // is named for, so the waiting text remains; two more pass it and the player-left text
            // replaces it.
            EngineHost.RunFrames(14, 1f);
            Text message = ui.dialogs[0].GetComponentInChildren<Text>();
            Assert.Equal(Localisation.instanceLocalisation.GetText("т_получаемСтатистику"), message.text);
            EngineHost.RunFrames(2, 1f);
            Assert.Equal(Localisation.instanceLocalisation.GetText("т_этотИгрокВышел"), message.text);
        }

        // ---- 6. friends ----

        [Fact]
        public void FriendsListShowsWhoIsOnlineConnectsToTheFriendsRoomAndAddsAStrangerMetThere()
        {
            Stage();
            // Two of these accounts are friends and one is a stranger; two players are put into
            // the room named pals.
            PlayFabTitle.Account pal = PlayFabTitle.CreateAccount("pal", "pw"), mia = PlayFabTitle.CreateAccount("mia", "pw"), lev = PlayFabTitle.CreateAccount("lev", "pw");
            pal.DisplayName = "Pal";
            mia.DisplayName = "Mia";
            me.Friends.AddRange(new[] { pal.PlayFabId, mia.PlayFabId });
            Connect();
            PutPlayer("pals", pal.PlayFabId, "Pal");
            PutPlayer("pals", lev.PlayFabId, "Lev");
            ui.openWindow("Friends");
            // After 23 one-second frames the list holds the two friends only: Mia offline and Pal
            // in a room that can be joined.
            EngineHost.RunFrames(23, 1f);

            FriendsWindow friends = FriendsWindow.instance;
            Func<string, FriendsItem> row = n => friends.friendListGO.Select(g => g.GetComponent<FriendsItem>()).Single(r => r.friendName.text == n);
            Assert.Equal(2, friends.friendListGO.Count);
            Assert.True(row("Mia").state_Offline.activeSelf);
            Assert.True(row("Pal").state_ForConnect.activeSelf);
            Assert.False(friends.noPlayers.activeSelf);
            // With the row list reset and Mia added to friends_temp, updateFix is expected to show
            // Mia online.
            friends.friendList = new List<FriendsItem>();
            PlayerData.friends_temp.Add(mia.PlayFabId);
            friends.updateFix();
            Assert.True(row("Mia").state_Online.activeSelf);
            // Joining Pal's room from the row enters pals and loads scene_1.
            row("Pal").btnConnect.onClick.Invoke();
            Assert.Equal("pals", PhotonNetwork.room.Name);
            EngineHost.RunFrames(1);
            Assert.Equal("scene_1", SceneManager.GetActiveScene().name);

            ui.openWindow("Friends");
            // Inside that room the stranger also appears, giving three rows; adding him makes him
            // a friend who shows online, and friends_temp is expected to end up empty.
            EngineHost.RunFrames(23, 1f);
            Assert.Equal(3, friends.friendListGO.Count);
            row("Lev").btnAdd.onClick.Invoke();
            EngineHost.RunFrames(2);
            Assert.Contains(lev.PlayFabId, me.Friends);
            Assert.True(row("Lev").state_Online.activeSelf);
            Assert.Empty(PlayerData.friends_temp);
        }

        [Fact]
        public void FriendsWithNobodyAroundShowsTheNoPlayersLabel()
        {
            Stage();
            Connect();
            ui.openWindow("Friends");
            // With no friends and no other players, updateFriendList shows the no-players label
            // and closes the open Message dialog.
            ui.openDialog("Message", "...");
            FriendsWindow.instance.updateFriendList();
            Assert.True(FriendsWindow.instance.noPlayers.activeSelf);
            Assert.False(ui.dialogs[0].activeSelf);
        }

        // ---- 7. Facebook ----

        [Fact]
        public void FacebookLoginLinksPaysOnceImportsFriendsAndLogOutUnlinks()
        {
            Stage();
            PlayFabTitle.Account pal = PlayFabTitle.CreateAccount("pal", "pw");
            // Only one of the two Facebook friends has a linked PlayFab account, so only that one
            // is expected to be imported as a friend.
            pal.FacebookId = "200";
            PlayFabTitle.SetFacebookToken("local-token-" + FB.LocalUser.Id, FB.LocalUser.Id);
            FB.LocalUser.Friends.Add(new FBLocalUser("200", "Pal"));
            FB.LocalUser.Friends.Add(new FBLocalUser("300", "Stranger"));
            SocialController social = Part<SocialController>(null, "Social");
            social.fbFTLogin = true;
            FBController fb = Part<FBController>(null, "FB");
            EngineHost.RunFrames(1);

            // Three frames let the login finish: 30 GC reward, fb_reward set to true, the account
            // linked, name and photo shown, and both Facebook friends counted.
            fb.Login();
            EngineHost.RunFrames(3);

            Assert.Equal(30, PlayFabTitle.GetBalance(me.PlayFabId, "GC"));
            Assert.Equal("true", me.Data["fb_reward"].Value);
            Assert.False(social.rewarderFB.activeSelf);
            Assert.Equal(FB.LocalUser.Id, me.FacebookId);
            Assert.Equal("Local Player", fb.myName.text);
            Assert.Equal(FB.LocalUser.PictureUrl, fb.myPhoto.sprite.texture.name);
            Assert.Equal(new[] { pal.PlayFabId }, me.Friends);
            Assert.Equal(2, fb.countFriendFB);
            Assert.True(fb.isLogged);

            // One invite is recorded; logging out clears the Facebook login and unlinks the id
            // from the account.
            fb.Invite();
            Assert.Single(FB.Mobile.Invites);
            fb.LogOut();
            EngineHost.RunFrames(1);
            Assert.False(FB.IsLoggedIn);
            Assert.Null(me.FacebookId);

            // A second login pays nothing, so the balance stays at 30.
            fb.Login();
            EngineHost.RunFrames(3);
            Assert.Equal(30, PlayFabTitle.GetBalance(me.PlayFabId, "GC"));
        }

        // ---- 8. VK ----

        [Fact]
        public void VkLoginLinksTheIdListsFriendsAndAddsThoseWhoPlay()
        {
            Stage();
            PlayFabTitle.Account pal = PlayFabTitle.CreateAccount("pal", "pw");
            // Only VK friend 11 plays the game and has a PlayFab account linked to that id.
            pal.GenericIds["vk"] = "11";
            VkApi.LocalFriends.Add(new VKUser { id = 11, first_name = "Pal", last_name = "P", photo_200 = "https://vk.com/11.jpg" });
            VkApi.LocalFriends.Add(new VKUser { id = 12, first_name = "Lev", last_name = "L", photo_200 = "https://vk.com/12.jpg" });
            VkApi.FriendsInGame.Add(11);
            PlayFabLoginTestVK counter = Part<PlayFabLoginTestVK>(null, "AccountScreen");
            vk_exmpl vk = Part<vk_exmpl>(null, "VK");
            vk.scrollAdapter = Part<scrollViewAdapter>(null, "Friends");
            vk.scrollAdapter.conternt = Child(vk.scrollAdapter.transform, "content").AddComponent<RectTransform>();
            itemScroll prefab = Part<itemScroll>(null, "FriendRow", false);
            vk.scrollAdapter.prefab = prefab.gameObject.AddComponent<RectTransform>();
            EngineHost.RunFrames(1);

            // After two frames the account is linked to the local VK id, the playing friend is
            // added, the counter shows 1/3 and the list holds one row, for the friend who does not
            // play.
            vk.LogIn();
            EngineHost.RunFrames(2);

            Assert.Equal("1", me.GenericIds["vk"]);
            Assert.Equal("1 Local Player", vk.playerName.text);
            Assert.Equal(new[] { pal.PlayFabId }, me.Friends);
            Assert.Equal("1/3", counter.txcoutn.text);
            Assert.Equal(1, vk.scrollAdapter.conternt.childCount);
            itemScroll row = vk.scrollAdapter.conternt.GetChild(0).GetComponent<itemScroll>();
            Assert.Equal("Lev", row.friend.first_name);
            Assert.Equal("https://vk.com/12.jpg", row.image.texture.name);
            Assert.True(vk.btn_LogOut.activeSelf);
            Assert.True(vk.panel_playerVK.activeSelf);

            // Logging out ends the VK session, sets the counter to 0/3, empties the friend list
            // and brings back the login button.
            vk.LogOut();
            EngineHost.RunFrames(1);

            Assert.False(VkApi.VkApiInstance.IsUserLoggedIn);
            Assert.Equal("0/3", counter.txcoutn.text);
            Assert.Empty(vk.friends);
            Assert.True(vk.btn_LogIn.activeSelf);
        }

        [Fact]
        public void VkYesNoBoxShowsQueuedQuestionsOneAtATime()
        {
            // This test needs no Stage; the box is driven directly.
            VKYesNoMessageBox box = Part<VKYesNoMessageBox>(null, "YesNo", false);
            Child(box.transform, "Message").AddComponent<Text>();
            box.gameObject.SetActive(true);
            EngineHost.RunFrames(1);
            List<string> answers = new List<string>();
            // Two questions are queued and only the first is shown.
            box.AddToQueue(new YesNoTaskData { Message = "Выйти?", OnYesButton = () => answers.Add("yes1"), OnNoButton = () => answers.Add("no1") });
            box.AddToQueue(new YesNoTaskData { Message = "Точно?", OnYesButton = () => answers.Add("yes2"), OnNoButton = () => answers.Add("no2") });
            Assert.Equal("Выйти?", box.Message.text);

            // OK runs the first question's yes action and shows the second while the box stays
            // open; Cancel runs its no action and closes the box once the queue is empty.
            box.OkButtonClicked();
            Assert.True(box.gameObject.activeSelf);
            Assert.Equal("Точно?", box.Message.text);
            box.CancelButtonClicked();

            Assert.False(box.gameObject.activeSelf);
            Assert.Equal(new[] { "yes1", "no2" }, answers);
        }
    }
}
