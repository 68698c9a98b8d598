using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Quests
{
    /// <summary>The open-world scene as the host builds it: the quest UI, the start points and the player's car.</summary>
    public class World
    {
        public GameObject car, questMain, btnQuest, arrowPrefab;
        public Collider carCol;
        public Quest_Window win;
        public UI_Controller ui;
        public UI_Map map;
        public UI_Level level;
        public UI_Phone_Message phoneMsg;
        public UI_Phone_Anim phoneAnim;
        public Quest_HUD hud;
        public Quest_Panel_Race panelRace;
        public Quest_Taxi_Start taxiStart;
        public Quest_Gruz_Start gruzStart;
        public Quest_Gruz_Trailer trailer;
        public Quest_HardArea_Start hardStart;
        public Quest_Race_Start raceStart;
        public Quest_StuntRace_Start stuntStart;

        /// <summary>
        /// Components on an inactive object run neither Awake nor Start until it is activated. The
        /// inactive objects here are templates, or UI the game turns on.
        /// </summary>
        public static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            GameObject g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent);
            g.SetActive(active);
            return g;
        }

        public static Text Txt(Transform parent) { return Go("t", parent).AddComponent<Text>(); }

        static Image Img(Transform parent)
        {
            GameObject g = Go("img", parent);
            // Adding a RectTransform replaces the object's plain Transform and gives the Image a
            // UI rect.
            g.AddComponent<RectTransform>();
            return g.AddComponent<Image>();
        }

        public World(int gruzItems = 2)
        {
            // Connection, room and player data are set before any component is added, so
            // everything below starts in a room as a logged-in player.
            PhotonNetwork.ConnectUsingSettings("1");
            PhotonNetwork.CreateRoom("room");
            PlayerData.isLogin = true;
            PlayerData.PlayFabId = "me";
            PlayerData.username = "Me";
            // Money starts at 0, so each test's money assertions are the exact sums paid.
            PlayerData.money = 0;
            Go("Localisation").AddComponent<SmartLocalization.Localisation>();
            Go("AccountManager").AddComponent<AccountManager>();
            Go("Quest_Data").AddComponent<Quest_Data>();
            Go("Ads").AddComponent<AdsManager>();
            Go("Cam").AddComponent<RCC_Camera>();
            RCC_PhotonDemo demo = Go("PhotonDemo").AddComponent<RCC_PhotonDemo>();
            demo.spawnPoint = Go("spawns").transform;
            // The stunt-race test expects the car back here at (7, 0, 7) after the finish.
            Go("spawn", demo.spawnPoint).transform.position = new Vector3(7, 0, 7);
            Go("hudManager").AddComponent<bl_HudManager>();
            Go("DailyQuests").AddComponent<DailyQuestController>();

            GameObject header = Go("Header");
            UI_Header h = header.AddComponent<UI_Header>();
            h.title = Txt(header.transform); h.gold = Txt(header.transform); h.money = Txt(header.transform);
            h.avatarGO = Go("avatar", header.transform);
            Go("DailyQuest").AddComponent<UI_DailyQuest>().items = new UI_DailyQuest_Item[0];

            // Built inactive, so the window's Start waits until it is activated below.
            questMain = Go("Quest_Main", null, false);
            win = questMain.AddComponent<Quest_Window>();
            win.title = Txt(questMain.transform); win.desc = Txt(questMain.transform); win.start_label = Txt(questMain.transform);
            win.money = Txt(questMain.transform); win.exp = Txt(questMain.transform); win.timer = Txt(questMain.transform);
            win.btn_Subscribe = Go("sub", questMain.transform); win.btn_Cancel = Go("cancel", questMain.transform);
            win.btn_Continue = Go("cont", questMain.transform); win.btn_Unscribe = Go("unsub", questMain.transform);
            win.btn_AD = Go("ad", questMain.transform); win.btn_AD_forFail = Go("adFail", questMain.transform);
            // Kept inactive as a template for the window's arrow. The tests read its MeshRenderer
            // child to tell whether the arrow is shown.
            arrowPrefab = Go("Arrow", null, false);
            arrowPrefab.AddComponent<ArrowCar>();
            Go("mesh", arrowPrefab.transform).AddComponent<MeshRenderer>();
            win.arrowCar_Prefab = arrowPrefab;
            questMain.SetActive(true); // Start registers the window; the controller hides it again.

            GameObject panelGo = Go("Quest_Panel_Race");
            panelRace = panelGo.AddComponent<Quest_Panel_Race>();
            panelRace.title = Txt(panelGo.transform);

            GameObject uiGo = Go("UI");
            ui = uiGo.AddComponent<UI_Controller>();
            ui.windows = new List<GameObject> { Go("MainMenu"), questMain, panelGo };
            ui.dialogs = new List<GameObject> { Go("d0"), Go("d1"), Go("d2") };
            ui.BG_Texture = Go("BG"); ui.BG_Texture.AddComponent<Image>();
            // Starts hidden. The tests read it as the sign that an entered start point offers a
            // quest.
            btnQuest = ui.btnQuest = Go("btnQuest", null, false);
            ui.bgWindowCoupon = Go("coupon"); ui.icon_Quest = Go("iq"); ui.icon_NoQuest = Go("inq");

            GameObject mapGo = Go("Map");
            map = mapGo.AddComponent<UI_Map>();
            // FindObjectOfType returns null if there is none, so the hud manager must be created
            // earlier in the constructor.
            map.hud = Object.FindObjectOfType<bl_HudManager>();
            map.map = Go("mapImg", mapGo.transform).transform;
            GameObject content = Go("content", mapGo.transform);
            map.mapContent = content.AddComponent<RectTransform>();
            map.scroll = mapGo.AddComponent<ScrollRect>();
            // Sprites are indexed by icon type, as the map test checks with icons[13]. The highest
            // type used here is 17, so 18 are made.
            map.icons = Enumerable.Range(0, 18).Select(i => new Sprite { name = "icon" + i }).ToArray();
            GameObject iconPrefab = Go("MapIcon", null, false);
            UI_Map_Icon ip = iconPrefab.AddComponent<UI_Map_Icon>();
            ip.icon = Img(iconPrefab.transform); ip.avatar = Img(iconPrefab.transform);
            ip.bgLevel = Go("bgl", iconPrefab.transform); ip.goLevel = Go("gol", iconPrefab.transform);
            ip.textLevel = Txt(iconPrefab.transform);
            map.mapIconPrefab = iconPrefab;

            GameObject levelGo = Go("Phone");
            level = levelGo.AddComponent<UI_Level>();
            level.phone = levelGo;
            level.itemListGO = new List<GameObject>();
            level.itemList = new List<UI_Level_Item>();
            level.itemParent = Go("items", levelGo.transform).transform;
            GameObject itemPrefab = Go("LevelItem", null, false);
            UI_Level_Item li = itemPrefab.AddComponent<UI_Level_Item>();
            li.img = Img(itemPrefab.transform); li.txt = Txt(itemPrefab.transform);
            level.prefabItem = itemPrefab;

            GameObject msgGo = Go("PhoneMessage");
            phoneMsg = msgGo.AddComponent<UI_Phone_Message>();
            phoneMsg.avatar = Img(msgGo.transform);
            phoneMsg.nameCaller = Txt(msgGo.transform); phoneMsg.desc = Txt(msgGo.transform);
            phoneMsg.money = Txt(msgGo.transform); phoneMsg.exp = Txt(msgGo.transform);
            phoneMsg.avatars = new[] { new Sprite(), new Sprite() };
            GameObject animGo = Go("PhoneAnim");
            phoneAnim = phoneMsg.phoneAnim = animGo.AddComponent<UI_Phone_Anim>();
            phoneAnim.phoneGO = Go("phoneGO", null, false); phoneAnim.btns = Go("btns"); phoneAnim.quests = Go("quests");
            phoneAnim.speedQuest = Go("speedQuest"); phoneAnim.bg_orange = Img(animGo.transform);
            phoneAnim.maxAngle = 15; phoneAnim.speed = 60;

            GameObject hudGo = Go("Quest_HUD");
            hud = hudGo.AddComponent<Quest_HUD>();
            hud.title = Txt(hudGo.transform); hud.desc = Txt(hudGo.transform);
            hud.player_1_place = Txt(hudGo.transform); hud.player_1_score = Txt(hudGo.transform); hud.player_1_username = Txt(hudGo.transform);
            hud.player_2_place = Txt(hudGo.transform); hud.player_2_score = Txt(hudGo.transform); hud.player_2_username = Txt(hudGo.transform);
            hud.player_3_place = Txt(hudGo.transform); hud.player_3_score = Txt(hudGo.transform); hud.player_3_username = Txt(hudGo.transform);
            hud.arrow_toOpen = Go("ao", hudGo.transform); hud.arrow_toClose = Go("ac", hudGo.transform);
            hud.bg_Normal = Go("bn", hudGo.transform); hud.bg_Orange = Go("bo", hudGo.transform);

            // Race and stunt-race starts, each with one track of start, checkpoint and finish.
            GameObject rs = Go("RaceStart");
            rs.transform.position = new Vector3(300, 0, 0);
            raceStart = rs.AddComponent<Quest_Race_Start>();
            raceStart.idQuest = "Race_1";
            raceStart.myMesh = rs.AddComponent<MeshRenderer>();
            rs.AddComponent<MapTarget>().iconType = 2;
            raceStart.tracks.Add(Track<Quest_Race_track, Quest_Race_Waypoint>("Track", null, w => w.isFinish = true));
            GameObject ss = Go("StuntStart");
            stuntStart = ss.AddComponent<Quest_StuntRace_Start>();
            stuntStart.idQuest = "StuntRace_1";
            ss.AddComponent<MapTarget>().iconType = 16;
            stuntStart.tracks.Add(Track<Quest_StuntRace_Track, Quest_StuntRace_Waypoint>("StuntTrack", null, w => w.isFinish = true));

            // Taxi start points live under "Quests_Taxi".
            GameObject taxiRoot = Go("Quests_Taxi");
            GameObject ts = Go("Taxi_1", taxiRoot.transform);
            ts.transform.position = new Vector3(100, 0, 0);
            taxiStart = ts.AddComponent<Quest_Taxi_Start>();
            taxiStart.idQuest = "Taxi_1";
            taxiStart.listPointEnd = new List<Quest_Taxi_Waypoint>();
            taxiStart.goForVisible = Go("goForVisible", ts.transform);
            Go("Mesh", ts.transform); // a short name before the drop-off
            Go("PointEnd_1", ts.transform).AddComponent<Quest_Taxi_Waypoint>().time = 50;

            GameObject gs = Go("Gruz_2");
            gs.transform.position = new Vector3(0, 0, 100);
            gruzStart = gs.AddComponent<Quest_Gruz_Start>();
            gruzStart.idQuest = "Gruz_2";
            // The cargo fail test adds exactly 100 damage, which reaches this maximum.
            gruzStart.damageVehicle_Max = 100;
            gruzStart.listPointEnd = new List<Quest_Gruz_Waypoint>();
            gruzStart.goForVisible = Go("goForVisible", gs.transform);
            Go("Mesh", gs.transform);
            Go("PointEnd_1", gs.transform).AddComponent<Quest_Gruz_Waypoint>().time = 90;

            GameObject hs = Go("HardArea_1");
            hardStart = hs.AddComponent<Quest_HardArea_Start>();
            hardStart.idQuest = "HardArea_1";
            MapTarget hm = hs.AddComponent<MapTarget>();
            hm.iconType = 17;
            hm.questID = "HardArea_1";
            // Starts inactive. Taking the hard area must show it.
            hardStart.track = Go("track", hs.transform, false);
            hardStart.startPoint = Go("start", hs.transform);
            // The hard-area test expects the car to be moved to exactly this point when the quest
            // is taken.
            hardStart.startPoint.transform.position = new Vector3(-50, 0, -50);
            hardStart.endPoint = Go("end", hs.transform).transform;
            Go("Wall", hardStart.track.transform).AddComponent<Quest_HardArea_Wall>();
            Go("Finish", hardStart.track.transform).AddComponent<Quest_HardArea_Waypoint>().hardArea = hardStart;

            // The player's car, as the room spawns it.
            car = Go("Car");
            car.AddComponent<PhotonView>();
            car.AddComponent<Rigidbody>();
            car.AddComponent<RCC_CarControllerV3>();
            carCol = car.AddComponent<BoxCollider>();
            CarUpgrade up = car.AddComponent<CarUpgrade>();
            up.carry = 400;
            car.AddComponent<Towing>().enabled = false;
            car.AddComponent<Quest_Player>();
            Quest_BG_Controller bg = car.AddComponent<Quest_BG_Controller>();
            bg.enabled = false;
            Quest_BG_Controller.instance = bg;
            Quest_Gruz_Controller gc = car.AddComponent<Quest_Gruz_Controller>();
            // A hidden child of the car. A cargo job shows it, and delivery hides it again.
            trailer = Go("Trailer", car.transform, false).AddComponent<Quest_Gruz_Trailer>();
            trailer.items = new Quest_Gruz_Item[4];
            for (int i = 0; i < 4; i++)
            {
                trailer.items[i] = Go("Item" + i, trailer.transform).AddComponent<Quest_Gruz_Item>();
                // gruzItems sets the pieces per trailer item. The cargo tests rely on the default
                // of two: one lost piece halves the pay, and losing all of them fails the job.
                for (int k = 0; k < gruzItems; k++)
                {
                    GameObject piece = Go("Piece" + k, trailer.items[i].transform);
                    piece.AddComponent<BoxCollider>();
                    trailer.items[i].itemsDynamic.Add(piece.AddComponent<Quest_Gruz_Item_Dynamic>());
                }
            }
            // The tests find this trigger with GetComponentInChildren and send it a piece's
            // collider to count that piece as lost.
            Go("Trigger", trailer.transform).AddComponent<Quest_Gruz_Trigger>();
            gc.cargo = new List<Quest_Gruz_Trailer> { trailer };
            Quest_Taxi_Controller tc = car.AddComponent<Quest_Taxi_Controller>();
            tc.listPointStart = new List<Quest_Taxi_Start>();
            tc.localGO_Man = Go("Man", car.transform);
            car.AddComponent<Quest_Race_controller>();
            // Starts empty. The cargo start registers itself later, so cargo tests first run 160
            // frames.
            gc.listPointStart = new List<Quest_Gruz_Start>();

            // Three frames let Start run on everything built above before the window is hidden
            // again.
            EngineHost.RunFrames(3);
            questMain.SetActive(false);
        }

        /// <summary>
        /// Builds a track of three waypoints at x 0, 10 and 20, z 500. The finish action is applied
        /// to the last one.
        /// </summary>
        static TTrack Track<TTrack, TWp>(string name, Transform parent, System.Action<TWp> finish) where TTrack : Component where TWp : Component
        {
            GameObject t = Go(name, parent);
            TTrack track = t.AddComponent<TTrack>();
            for (int i = 0; i < 3; i++)
            {
                GameObject w = Go("wp" + i, t.transform);
                w.transform.position = new Vector3(i * 10, 0, 500);
                TWp wp = w.AddComponent<TWp>();
                if (i == 2) finish(wp);
                // Only the first waypoint gets spawn points. The race test expects the car to be
                // put on spawn0 at (0, 0, 490) when the round starts.
                if (i == 0) { Go("spawn0", w.transform).transform.position = new Vector3(0, 0, 490); Go("spawn1", w.transform); }
            }
            return track;
        }

        /// <summary>
        /// Sends OnTriggerEnter with the car's collider to every component on the trigger's object,
        /// as if the car drove into it.
        /// </summary>
        public void Enter(Component trigger) { trigger.gameObject.SendMessage("OnTriggerEnter", carCol); }

        /// <summary>
        /// Returns null for an unknown id, as the table test checks with "Nope_1".
        /// </summary>
        public static Quest Q(string id) { return Quest_Data.instance.getQuest(id); }

        public int Money { get { return PlayerData.money; } }

        public void NoErrors()
        {
            // Only log lines starting with "Exception" count. The assertion message lists them
            // all.
            string e = string.Join("\n", EngineHost.Log.Where(l => l.StartsWith("Exception")));
            Assert.True(e.Length == 0, e);
        }
    }

    /// <summary>
    /// Most tests build a fresh World and end with NoErrors, so any exception logged during the run
    /// fails them.
    /// </summary>
    public class QuestsTests : EngineTest
    {
        [Fact]
        public void TheQuestTableHoldsEveryQuestWithItsLocalisedTitleMoneyExpAndTime()
        {
            World w = new World();
            // An exact count, so adding or removing a quest in Quest_Data breaks this test.
            Assert.Equal(37, Quest_Data.instance.quests.Count);
            Quest gruz = World.Q("Gruz_2");
            // The title must be the localised text, not the raw key with its "т_" prefix.
            Assert.Equal(SmartLocalization.Localisation.instanceLocalisation.GetText("т_груз"), gruz.title);
            Assert.False(string.IsNullOrEmpty(gruz.title));
            Assert.DoesNotContain("т_", gruz.title);
            Assert.Equal(400, gruz.money);
            Assert.Equal(90, gruz.time);
            Assert.Equal(1500, World.Q("Race_1").exp);
            Assert.NotNull(World.Q("Taxi_3").namePass);
            Assert.Null(World.Q("Nope_1"));
            // Compared as an ordered sequence, so the order of the background quests matters too.
            Assert.Equal(new[] { "Jump_1", "Distance_1", "Checkpoint_1", "Damage_1", "Case_1", "Hunt_1" }, Quest_Data.instance.getBGQuests().Select(q => q.id));
            w.NoErrors();
        }

        [Fact]
        public void AQuestIsTakenAtItsStartAbandonedAndItsRewardAdPaysOnce()
        {
            World w = new World();
            w.Enter(w.taxiStart); // hidden until the master offers it
            Assert.False(w.btnQuest.activeSelf);
            // With three trues the start becomes offerable, so the second entry shows the quest
            // button.
            w.taxiStart.view(true, true, true);
            w.Enter(w.taxiStart);
            Assert.True(w.btnQuest.activeSelf);
            Assert.Equal("Taxi_1", w.ui.idQuest);
            w.ui.clickBtnOpenWindow();
            Assert.True(w.questMain.activeSelf);
            Assert.True(w.win.btn_Subscribe.activeSelf);
            Assert.Equal("+300", w.win.money.text);
            w.win.subscribe();
            Assert.Equal("Taxi_1", Quest_Player.instance.quest_main.id);
            Assert.True(Quest_Taxi_Controller.instance.local_isTimer);
            Assert.False(w.taxiStart.goForVisible.activeSelf);
            Assert.True(w.win.arrowCar.activeSelf);
            w.win.unscribe();
            Assert.Null(Quest_Player.instance.quest_main);
            Assert.False(w.win.arrowCar.activeSelf);

            // The reward window: the ad pays the reward once more, once, also after a skipped ad.
            w.win.setup("HardArea_2", "toReward");
            Assert.True(w.win.btn_AD.activeSelf);
            Assert.Equal("+500", w.win.money.text);
            UnityEngine.Advertisements.Advertisement.Result = UnityEngine.Advertisements.ShowResult.Skipped;
            w.win.viewAD();
            w.win.viewAD();
            // A skipped ad pays nothing, even twice, and setting up the reward window adds no
            // money itself.
            Assert.Equal(0, w.Money);
            UnityEngine.Advertisements.Advertisement.Result = UnityEngine.Advertisements.ShowResult.Finished;
            w.win.viewAD();
            Assert.Equal(500, w.Money);
            // The label shows the doubled 1000, while only 500 has been paid.
            Assert.Equal("+1000", w.win.money.text);
            Assert.False(w.win.btn_AD.activeSelf);
            AdsManager.instance.RewardedFinished();
            // A later finished callback must not pay the reward a second time.
            Assert.Equal(500, w.Money);
            w.NoErrors();
        }

        [Fact]
        public void FromThePhoneACargoJobIsTakenAfterTheCarIsMovedToItsStart()
        {
            World w = new World();
            EngineHost.RunFrames(160); // the cargo start registers after 3 s
            w.level.click();
            UI_Level_Item item = w.level.itemListGO.Select(g => g.GetComponent<UI_Level_Item>()).Single(i => i.id == "Gruz_2");
            item.click();
            Assert.True(w.level.isClick);
            Assert.False(w.level.phone.activeSelf);
            Assert.True(w.win.btn_Subscribe.activeSelf);
            w.win.btn_Subscribe.GetComponent<Button>();
            w.win.subscribe();
            // The car is moved to the start at once, but the quest is only taken some frames
            // later.
            Assert.Equal(w.gruzStart.transform.position, w.car.transform.position);
            Assert.Null(Quest_Player.instance.quest_main);
            EngineHost.RunFrames(15);
            Assert.Equal("Gruz_2", Quest_Player.instance.quest_main.id);
            Assert.True(w.phoneMsg.isWasStartFromPhone);
            w.NoErrors();
        }

        [Fact]
        public void TheMasterOffersATaxiTheFareShrinksAndTheDropOffPays()
        {
            World w = new World();
            EngineHost.RunFrames(16 * 52);
            Assert.True(w.taxiStart.goForVisible.activeSelf);
            // World adds no MapTarget to the taxi start. This one comes from the quest code and
            // shows type 11 once the fare is offered.
            Assert.Equal(11, w.taxiStart.GetComponent<MapTarget>().iconType);
            w.Enter(w.taxiStart);
            w.ui.clickBtnOpenWindow();
            w.win.subscribe();
            Assert.True(w.taxiStart.currentPoint.gameObject.activeSelf);
            Assert.Same(w.taxiStart.currentPoint.transform, w.win.arrowCar.GetComponent<ArrowCar>().target);
            Assert.True(Quest_Taxi_Controller.instance.localGO_Man.activeSelf);
            EngineHost.RunFrames(500); // 10 s of 100
            // Ten seconds gone takes a tenth off the 300 fare: 300 - 30 = 270.
            Assert.Equal(270, Quest_Taxi_Controller.instance.local_Reward);
            w.Enter(w.taxiStart.currentPoint);
            Assert.Equal(270, w.Money);
            Assert.Null(Quest_Player.instance.quest_main);
            Assert.False(Quest_Taxi_Controller.instance.localGO_Man.activeSelf);
            Assert.True(w.win.btn_Continue.activeSelf);
            Assert.EndsWith(" - ПАССАЖИР ДОСТАВЛЕН!", w.win.title.text);
            Assert.Equal("+270", w.win.money.text);
            w.win.viewAD();
            // The ad pays the fare again: 270 + 270 = 540.
            Assert.Equal(540, w.Money);
            Assert.Equal("+540", w.win.money.text);
            w.NoErrors();
        }

        [Fact]
        public void ATaxiFareFailsWhenItsTimeRunsOut()
        {
            World w = new World();
            w.taxiStart.view(true, true, true);
            w.Enter(w.taxiStart);
            w.ui.clickBtnOpenWindow();
            w.win.subscribe();
            // With a step of 1f, 102 frames run the fare out.
            EngineHost.RunFrames(102, 1f);
            Assert.Null(Quest_Player.instance.quest_main);
            Assert.Equal(0, w.Money);
            // A failed fare shows +0 and offers the ad-for-fail button instead.
            Assert.Equal("+0", w.win.money.text);
            Assert.True(w.win.btn_AD_forFail.activeSelf);
            w.NoErrors();
        }

        /// <summary>At the cargo start with the trailer shown, then the job taken at its window.</summary>
        static void TakeCargo(World w)
        {
            EngineHost.RunFrames(160); // the start registers with the controller after 3 s
            w.Enter(w.gruzStart);
            w.ui.clickBtnOpenWindow();
            Assert.Equal("+400", w.win.money.text);
            w.win.subscribe();
        }

        [Fact]
        public void ACargoJobShowsItsTrailerLostPiecesLowerThePayAndDeliveryPays()
        {
            World w = new World();
            TakeCargo(w);
            // Of the four items, only the third is shown. The test relies on which one.
            Quest_Gruz_Item item = w.trailer.items[2];
            Assert.True(w.trailer.gameObject.activeSelf);
            Assert.True(item.gameObject.activeSelf);
            Assert.False(w.trailer.items[1].gameObject.activeSelf);
            Quest_Gruz_Item_Dynamic piece = item.itemsDynamic[0];
            // The pieces take the car's PhotonView.
            Assert.Same(w.car.GetComponent<PhotonView>(), piece.photonView);
            Assert.True(piece.gameObject.activeSelf);
            EngineHost.RunFrames(120);
            Assert.False(piece.GetComponent<Rigidbody>().isKinematic);
            w.trailer.GetComponentInChildren<Quest_Gruz_Trigger>().gameObject.SendMessage("OnTriggerEnter", piece.GetComponent<Collider>());
            EngineHost.RunFrames(1);
            // With two pieces per item, losing one halves the 400 pay to 200.
            Assert.Equal(200, Quest_Gruz_Controller.instance.reward);
            w.Enter(w.gruzStart.currentPoint);
            Assert.Equal(200, w.Money);
            Assert.Null(Quest_Player.instance.quest_main);
            Assert.False(w.trailer.gameObject.activeSelf);
            w.NoErrors();
        }

        [Theory]
        [InlineData("damage")]
        [InlineData("lost")]
        [InlineData("time")]
        public void ACargoJobFailsOnDamageLostCargoOrTime(string how)
        {
            World w = new World();
            TakeCargo(w);
            if (how == "damage") w.gruzStart.addDamage(100);
            // With a step of 1f, 92 frames outlast the time of 90 that the quest table gives
            // Gruz_2.
            if (how == "time") EngineHost.RunFrames(92, 1f);
            if (how == "lost")
                foreach (Quest_Gruz_Item_Dynamic p in w.trailer.items[2].itemsDynamic)
                    w.trailer.GetComponentInChildren<Quest_Gruz_Trigger>().gameObject.SendMessage("OnTriggerEnter", p.GetComponent<Collider>());
            Assert.Null(Quest_Player.instance.quest_main);
            Assert.Equal(0, w.Money);
            Assert.True(w.win.btn_AD_forFail.activeSelf);
            // After a failure the start is shown again, ready to be taken again.
            Assert.True(w.gruzStart.goForVisible.activeSelf);
            w.NoErrors();
        }

        [Fact]
        public void AfterAForcedExitAStartPointTriggersAgain()
        {
            World w = new World();
            EngineHost.RunFrames(160);
            w.Enter(w.gruzStart);
            w.gruzStart.toExitForce(w.car);
            // After 110 frames the car enters again, and the start must offer the quest anew.
            EngineHost.RunFrames(110);
            w.Enter(w.gruzStart);
            Assert.True(w.btnQuest.activeSelf);
            w.taxiStart.view(true, true, true);
            w.Enter(w.taxiStart);
            w.taxiStart.toExitForce(w.car);
            EngineHost.RunFrames(110);
            w.Enter(w.taxiStart);
            Assert.True(w.btnQuest.activeSelf);
            w.NoErrors();
        }

        [Fact]
        public void AHardAreaMovesTheCarToItsStartAWallFailsAndTheFinishPays()
        {
            World w = new World();
            w.Enter(w.hardStart);
            EngineHost.RunFrames(1);
            GameObject other = World.Go("OtherCar");
            other.AddComponent<PhotonView>().viewID = 2001;
            // An exit by another view's car must leave isPlayerInTrigger set.
            w.hardStart.SendMessage("OnTriggerExit", other.AddComponent<BoxCollider>()); // another player's car leaves
            EngineHost.RunFrames(1);
            Assert.True(w.hardStart.isPlayerInTrigger);
            Assert.True(w.btnQuest.activeSelf);
            w.ui.clickBtnOpenWindow();
            w.win.subscribe();
            Assert.Equal(new Vector3(-50, 0, -50), w.car.transform.position);
            Assert.True(w.hardStart.track.activeSelf);
            Assert.Same(w.hardStart.endPoint, w.win.arrowCar.GetComponent<ArrowCar>().target);
            w.Enter(w.hardStart.track.GetComponentInChildren<Quest_HardArea_Waypoint>());
            Assert.Equal(250, w.Money);
            Assert.Null(Quest_Player.instance.quest_main);

            // Reset by hand so that the next entry counts as a fresh arrival.
            w.hardStart.isPlayerInTrigger = false;
            w.Enter(w.hardStart);
            EngineHost.RunFrames(1);
            w.ui.clickBtnOpenWindow();
            w.win.subscribe();
            w.hardStart.track.GetComponentInChildren<Quest_HardArea_Wall>().gameObject.SendMessage("OnCollisionEnter", new Collision(w.carCol, Vector3.zero));
            Assert.Null(Quest_Player.instance.quest_main);
            // The wall fails the run and pays nothing more. Money stays at the first run's 250.
            Assert.Equal(250, w.Money);
            Assert.True(w.win.btn_AD_forFail.activeSelf);
            w.NoErrors();
        }

        [Fact]
        public void EachHardAreaRunsOnItsOwnCourseAfterAnotherWasPassedThroughOrAbandoned()
        {
            World w = new World();
            // A copy of the first area with its own id and its start point at (60, 0, 60).
            Quest_HardArea_Start other = Object.Instantiate(w.hardStart.gameObject).GetComponent<Quest_HardArea_Start>();
            other.idQuest = "HardArea_5";
            other.startPoint.transform.position = new Vector3(60, 0, 60);
            w.Enter(w.hardStart); // driven through, not taken
            EngineHost.RunFrames(1);
            // After the first area is passed through, each area must place the car at its own
            // start and aim the arrow at its own end.
            w.hardStart.SendMessage("OnTriggerExit", w.carCol);
            foreach (Quest_HardArea_Start area in new[] { other, w.hardStart })
            {
                w.Enter(area);
                EngineHost.RunFrames(1);
                w.ui.clickBtnOpenWindow();
                w.win.subscribe();
                Assert.Equal(area.startPoint.transform.position, w.car.transform.position);
                Assert.Same(area.endPoint, w.win.arrowCar.GetComponent<ArrowCar>().target);
                w.win.unscribe();
            }
            w.NoErrors();
        }

        [Fact]
        public void ARaceWaitsGetsReadyStartsAndPaysTheWinnerAtTheFinish()
        {
            World w = new World();
            Quest_Race_controller race = Quest_Race_controller.instance;
            w.Enter(w.raceStart);
            EngineHost.RunFrames(1);
            w.ui.clickBtnOpenWindow();
            w.win.subscribe();
            EngineHost.RunFrames(1);
            Assert.Single(race.players);
            // Raising code 7 with another id and name adds a second racer, as the count shows.
            PhotonNetwork.RaiseEvent(7, new[] { "other", "Other" }, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            EngineHost.RunFrames(1);
            Assert.Equal(2, race.players.Count);
            PhotonNetwork.RaiseEvent(10, new[] { "me", "1", "1" }, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            EngineHost.RunFrames(15);
            Assert.Equal("Me", w.hud.player_1_username.text); // the HUD ranks the race's players
            while (race.state == 0) EngineHost.RunFrames(1, 1f);
            EngineHost.RunFrames(1);
            Assert.Equal(1, race.state);
            Assert.Equal(new Vector3(0, 0, 490), w.car.transform.position);
            // In state 1 the car sits on spawn0 without control. Control returns in state 2.
            Assert.False(w.car.GetComponent<RCC_CarControllerV3>().canControl);
            EngineHost.RunFrames(1);
            // The panel title shows race.time.
            Assert.Equal("" + race.time, w.panelRace.title.text);
            while (race.state == 1) EngineHost.RunFrames(1, 1f);
            EngineHost.RunFrames(1);
            Assert.Equal(2, race.state);
            Assert.True(w.car.GetComponent<RCC_CarControllerV3>().canControl);
            Quest_Race_track track = w.raceStart.tracks[0];
            w.Enter(track.waypoints[1]);
            Assert.True(track.waypoints[2].gameObject.activeSelf);
            EngineHost.RunFrames(1);
            // This event comes before our finish, and we end second, as the title shows.
            PhotonNetwork.RaiseEvent(10, new[] { "other", "1", "5" }, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            EngineHost.RunFrames(1);
            w.Enter(track.waypoints[2]); // second: paid the place's share, 0.7 of 500, and the ad doubles it
            Assert.Equal(350, w.Money);
            Assert.StartsWith("2 ", w.win.title.text);
            Assert.Equal("+350", w.win.money.text);
            w.win.viewAD();
            Assert.Equal(700, w.Money);
            Assert.Equal("+700", w.win.money.text);
            Assert.Null(Quest_Player.instance.quest_main);
            EngineHost.RunFrames(12, 1f); // the race panel is hidden, with no hide left pending
            Assert.False(w.panelRace.gameObject.activeSelf);
            Assert.False(w.ui.IsInvoking("QuestPanelOff_Race"));
            while (race.state != 0) EngineHost.RunFrames(1, 1f);
            EngineHost.RunFrames(2); // the next round keeps only its own state and track in the room cache
            Assert.Equal(new byte[] { 2, 6 }, PhotonNetwork.room.CachedEvents.Select(e => e.Key).Where(k => k >= 2 && k <= 6));
            w.NoErrors();
        }

        [Fact]
        public void ARaceAndAStuntRaceOfOthersLeaveTheCarOfAPlayerOutsideThem()
        {
            World w = new World();
            RCC_CarControllerV3 cc = w.car.GetComponent<RCC_CarControllerV3>();
            cc.maxspeed = 5; // an empty tank
            EngineHost.RunFrames(1);
            RaiseEventOptions all = new RaiseEventOptions { Receivers = ReceiverGroup.All };
            PhotonNetwork.RaiseEvent(7, new[] { "other", "Other" }, true, all);
            PhotonNetwork.RaiseEvent(7, new[] { "third", "Third" }, true, all);
            PhotonNetwork.RaiseEvent(66, new[] { "other", "Other" }, true, all);
            while (Quest_Race_controller.instance.state != 2) EngineHost.RunFrames(1, 1f);
            EngineHost.RunFrames(10, 1f); // both rounds have started
            Assert.Equal(2, Quest_Race_controller.instance.state);
            // Max speed stays 5, because neither round, both run by others, touches this car.
            Assert.Equal(5f, cc.maxspeed);
            w.NoErrors();
        }

        [Fact]
        public void AStuntRaceRespawnsAtTheLastCheckpointAndPaysAtTheFinish()
        {
            World w = new World();
            EngineHost.RunFrames(2);
            Quest_StuntRace_Controller stunt = Quest_StuntRace_Controller.instance;
            w.Enter(w.stuntStart);
            EngineHost.RunFrames(1);
            Assert.True(w.btnQuest.activeSelf);
            w.win.setup("StuntRace_1", "toSubscribe");
            w.win.subscribe();
            EngineHost.RunFrames(1);
            Assert.Single(stunt.players);
            while (stunt.state != 2) EngineHost.RunFrames(1, 1f);
            EngineHost.RunFrames(1);
            Quest_StuntRace_Track track = w.stuntStart.tracks[0];
            // Taking the stunt race adds a respawn component to the car.
            Assert.NotNull(w.car.GetComponent<Quest_StuntRace_Respawn>());
            w.Enter(track.waypoints[1]);
            EngineHost.RunFrames(1);
            w.car.transform.position = new Vector3(999, -50, 999);
            GameObject floor = World.Go("Floor");
            w.car.SendMessage("OnTriggerEnter", floor.AddComponent<BoxCollider>());
            // Entering the floor trigger puts the car back on the last checkpoint reached,
            // waypoint 1.
            Assert.Equal(track.waypoints[1].transform.position, w.car.transform.position);
            w.Enter(track.waypoints[2]);
            EngineHost.RunFrames(1);
            Assert.Equal(1000, w.Money);
            Assert.Equal(new Vector3(7, 0, 7), w.car.transform.position);
            while (stunt.state != 0) EngineHost.RunFrames(1, 1f);
            EngineHost.RunFrames(2);
            // As with the race, only keys 61 and 65 stay cached in the range 61 to 65.
            Assert.Equal(new byte[] { 61, 65 }, PhotonNetwork.room.CachedEvents.Select(e => e.Key).Where(k => k >= 61 && k <= 65));
            w.NoErrors();
        }

        [Fact]
        public void TheHudTheMapTasksAndTheArrowFollowTheRunningQuest()
        {
            World w = new World();
            UI_Map_Tasks tasks = World.Go("Tasks").AddComponent<UI_Map_Tasks>();
            tasks.main_Quest = w.hud;
            tasks.main_forHide = World.Go("mh"); tasks.bg_forHide = World.Go("bh");
            tasks.main_title = World.Txt(tasks.transform); tasks.main_desc = World.Txt(tasks.transform);
            tasks.main_reward = World.Txt(tasks.transform); tasks.main_reward_Money = World.Txt(tasks.transform);
            tasks.main_reward_Exp = World.Txt(tasks.transform); tasks.bg_title = World.Txt(tasks.transform);
            EngineHost.RunFrames(20);
            // With no quest taken, the HUD shows the localised no-task text and the tasks panel
            // stays hidden.
            Assert.Equal(SmartLocalization.Localisation.instanceLocalisation.GetText("т_нетЗадачи"), w.hud.title.text);
            Assert.False(tasks.main_forHide.activeSelf);
            // Set in the shared table before the quest is taken. The tasks panel must show it as
            // +300 EXP.
            World.Q("HardArea_1").exp = 300;
            w.Enter(w.hardStart);
            EngineHost.RunFrames(1);
            w.ui.clickBtnOpenWindow();
            w.win.subscribe();
            GameObject arrow = w.win.arrowCar;
            arrow.transform.position = Vector3.zero;
            w.hardStart.endPoint.position = new Vector3(10, 5, 0);
            EngineHost.RunFrames(20);
            Assert.Equal(World.Q("HardArea_1").title, w.hud.title.text);
            Assert.Equal(w.hud.title.text, tasks.main_title.text);
            Assert.Equal("+300 EXP", tasks.main_reward_Exp.text);
            Assert.True(arrow.GetComponentInChildren<MeshRenderer>().enabled);
            // The end point is 10 across and 5 up from the arrow, so a true aim would be about
            // (0.89, 0.45, 0). The test expects plain +x, so the arrow turns only in the ground
            // plane.
            Assert.True(Vector3.Distance(arrow.transform.forward, Vector3.right) < 0.01f);
            w.win.arrowCar.GetComponent<ArrowCar>().target = null;
            EngineHost.RunFrames(1);
            // Without a target the arrow's mesh is hidden.
            Assert.False(arrow.GetComponentInChildren<MeshRenderer>().enabled);
            w.hud.clickView();
            Assert.True(w.hud.isView);
            Assert.True(w.hud.arrow_toClose.activeSelf);
            w.NoErrors();
        }

        [Fact]
        public void TheMapsWaypointTakesTheGroundsHeightUnderTheClickAndKeeps1500OffIt()
        {
            World w = new World();
            EngineHost.RunFrames(2);
            GameObject ground = World.Go("Ground");
            ground.AddComponent<BoxCollider>().size = new Vector3(100, 2, 100);
            ground.transform.position = new Vector3(300, 7, 400);
            MapController mc = World.Go("MapClick").AddComponent<MapController>();
            mc.gameObject.AddComponent<RectTransform>();
            w.map.setUserWaypoint();
            mc.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(300, 400) });
            // The box is 2 high and centred at y 7, so its top is at 8. A click at map (300, 400)
            // lands on world x 300, z 400 on that top.
            Assert.Equal(new Vector3(300, 8, 400), w.map.userWaypoint_target.transform.position);
            mc.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(600, 400) });
            // The box spans x 250 to 350 only, so x 600 hits nothing and the waypoint is kept at
            // height 1500.
            Assert.Equal(new Vector3(600, 1500, 400), w.map.userWaypoint_target.transform.position);
        }

        [Fact]
        public void TheMapShowsTargetsWaypointZoomFiltersHelpAndOpensARaceFromItsIcon()
        {
            World w = new World();
            EngineHost.RunFrames(2);
            UI_Map_Icon gruzIcon = w.gruzStart.GetComponent<MapTarget>().icon;
            Assert.Equal(13, gruzIcon.iconType);
            Assert.Same(w.map.icons[13], gruzIcon.icon.sprite);
            Assert.Contains(w.map.list_MapTarget, t => t.questID == "Race_1");

            MapController mc = World.Go("MapClick").AddComponent<MapController>();
            mc.gameObject.AddComponent<RectTransform>();
            w.map.setUserWaypoint();
            Assert.True(w.map.userWaypoint_icon.isHide);
            mc.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { position = Vector2.zero });
            Assert.False(w.map.userWaypoint_icon.isHide);
            Assert.Contains(w.map.hud.Huds, h => h.m_Target == w.map.userWaypoint_target.transform && !h.Hide);

            for (int i = 0; i < 8; i++) w.map.zoom(true);
            // Eight zoom steps reach scale 4 and a horizontal limit of 2500.
            Assert.Equal(4f, w.map.map.localScale.x);
            Assert.Equal(2500f, w.map.limit_x);
            w.map.mapContent.localPosition = new Vector3(5000, -5000, 0);
            EngineHost.RunFrames(1);
            // The content position is clamped to the limits: x to 2500, y to -2250.
            Assert.Equal(new Vector3(2500, -2250, 0), w.map.mapContent.localPosition);
            for (int i = 0; i < 8; i++) w.map.zoom(false);
            Assert.Equal(1f, w.map.map.localScale.x);
            // Back at scale 1, scrolling is off.
            Assert.False(w.map.scroll.enabled);

            // The toggle's name is the icon type it filters: "13" for the cargo icon.
            GameObject toggle = World.Go("13");
            toggle.AddComponent<Toggle>().isOn = false;
            w.map.setFiltres(toggle);
            Assert.False(gruzIcon.gameObject.activeSelf);

            GameObject other = World.Go("OtherCar");
            MapTarget ot = other.AddComponent<MapTarget>();
            ot.iconType = 5;
            EngineHost.RunFrames(1);
            // A help call swaps the target's icon to type 4, animates it and labels its HUD
            // marker.
            w.map.callHelp(other.transform, 4);
            Assert.Equal(4, ot.icon.iconType);
            Assert.True(ot.icon.isAnim);
            Assert.Contains(w.map.hud.Huds, h => h.m_Target == other.transform && !h.Hide && h.m_Text == SmartLocalization.Localisation.instanceLocalisation.GetText("м_заправить"));

            // Clicking a race icon opens the quest window for that race, ready to subscribe.
            w.raceStart.GetComponent<MapTarget>().icon.clickOn();
            Assert.True(w.questMain.activeSelf);
            Assert.Equal("Race_1", w.win.id_curr);
            Assert.True(w.win.btn_Subscribe.activeSelf);
            w.NoErrors();
        }

        // The map: a filter turned off before any icon of its type hides the ones added later; a
        // player's entries all go with the player; the workshop marker keeps its icon.
        [Fact]
        public void TheMapKeepsFiltersDropsAPlayersEntriesAndShowsTheWorkshop()
        {
            World w = new World();
            // Type 6 is filtered out before any icon of that type exists. The repair icon added
            // later must come up hidden.
            GameObject toggle = World.Go("6");
            toggle.AddComponent<Toggle>().isOn = false;
            w.map.setFiltres(toggle);
            MapTarget repair = World.Go("Repair").AddComponent<MapTarget>();
            repair.iconType = 6;
            List<Transform> p2 = new List<Transform>();
            foreach (string n in new[] { "p2car", "p2mark" })
            {
                MapTarget t = World.Go(n).AddComponent<MapTarget>();
                t.iconType = 4;
                t.playerID = "p2";
                p2.Add(t.transform);
            }
            HelpStantion sto = World.Go("STO").AddComponent<HelpStantion>();
            EngineHost.RunFrames(2);
            Assert.False(repair.icon.gameObject.activeSelf);

            // Removing a player drops their targets, icons and HUD markers together.
            w.map.removeTargetFromMap("p2");
            Assert.DoesNotContain(w.map.list_MapTarget, t => t.playerID == "p2");
            Assert.DoesNotContain(w.map.list_Icon, i => i.playerID == "p2");
            Assert.DoesNotContain(w.map.hud.Huds, h => p2.Contains(h.m_Target));

            bl_HudInfo marker = w.map.hud.Huds.Single(h => h.m_Target == sto.transform);
            Texture2D stoIcon = marker.m_Icon;
            w.map.callHelp(sto.transform, 15);
            // The workshop marker keeps its own icon through a help call and stays visible.
            Assert.Same(stoIcon, marker.m_Icon);
            Assert.False(marker.Hide);
            w.NoErrors();
        }

        [Fact]
        public void ThePhoneListsCategoriesGoesToARandomHardAreaAndCancelsIt()
        {
            World w = new World();
            EngineHost.RunFrames(160);
            w.level.click();
            List<string> ids = w.level.questIDs;
            // Every quest id appears only once in the phone list.
            Assert.Equal(ids.Distinct().Count(), ids.Count);
            Assert.Contains("Gruz_2", ids);
            Assert.Contains("HardArea_1", ids);
            UI_Level_Item hard = w.level.itemListGO.Select(g => g.GetComponent<UI_Level_Item>()).Single(i => i.id == "HardArea_1");
            // Picking a hard area from the phone puts the player in its trigger and opens its
            // window. Cancel undoes both.
            hard.click();
            Assert.True(w.level.isClick);
            Assert.True(w.hardStart.isPlayerInTrigger);
            Assert.True(w.questMain.activeSelf);
            w.win.cancel();
            Assert.False(w.level.isClick);
            Assert.False(w.hardStart.isPlayerInTrigger);
            w.NoErrors();
        }

        [Fact]
        public void ThePhoneRingsWithADeliveryOfferAndTakingItStartsTheQuest()
        {
            World w = new World();
            EngineHost.RunFrames(160);
            w.taxiStart.view(true, true, true);
            EngineHost.RunFrames(20, 1f);
            Assert.True(w.phoneAnim.isAnim);
            // A fixed seed makes the phone's pick repeatable. The test still reads the offer from
            // level.mapTarget rather than assuming which one it is.
            UnityEngine.Random.InitState(3);
            w.phoneAnim.click();
            EngineHost.RunFrames(2);
            Assert.True(w.phoneAnim.speedQuest.activeSelf);
            Assert.False(w.phoneAnim.isAnim); // answered, the phone stops ringing
            MapTarget offer = w.level.mapTarget;
            Assert.Equal("" + World.Q(offer.questID).money, w.phoneMsg.money.text);
            w.phoneMsg.click_subscribe();
            EngineHost.RunFrames(10);
            // Taking the offer moves the car to the offered start and starts that quest.
            Assert.Equal(offer.transform.position, w.car.transform.position);
            Assert.Equal(offer.questID, Quest_Player.instance.quest_main.id);
            Assert.False(w.phoneAnim.phoneGO.activeSelf);
            w.NoErrors();
        }
    }
}
