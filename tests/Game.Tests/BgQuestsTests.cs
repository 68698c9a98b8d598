/*
 * Builds the open world the shared background quests run in and checks each quest kind end to end.
 * Covered are the timed random quest, distance, jump, checkpoints, the hunt from both sides, the
 * case and the payout. World logs in and joins a room that holds a second player. It then creates
 * the quest UI, the map, two checkpoints of each kind, two cases, and the local and other cars.
 * Tests drive the quests through room events: code 20 starts a quest by id, 21 ends it, and 30
 * starts a hunt naming its animal's player id. Trigger messages and the other car's setStat RPC do
 * the rest.
 */
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.BgQuests
{
    /// <summary>The open world as the host builds it for the shared quests: the quest UI, the map, the
    /// "Quest_BG_*" scene objects, the player's car and a second player's car.</summary>
    public class World
    {
        public PlayFabTitle.Account account;
        public GameObject car, other;
        public Collider carCol;
        public Quest_BG_Controller bg;
        public Quest_BG_Player me, them;
        public Quest_Panel panel;
        public Quest_Window win;
        public UI_Map map;
        public DailyQuest daily;
        /// <summary>
        /// Points fills each list with two waypoints: wps for the checkpoint quest, hunt for the
        /// points the animal collects.
        /// </summary>
        public List<Quest_BG_Waypoint> wps = new List<Quest_BG_Waypoint>(), hunt = new List<Quest_BG_Waypoint>();
        public List<Quest_BG_Case> cases = new List<Quest_BG_Case>();

        static GameObject Go(string name, Transform parent = null)
        {
            GameObject g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent);
            return g;
        }

        static Text Txt(Transform parent) { return Go("t", parent).AddComponent<Text>(); }

        static Image Img(Transform parent)
        {
            GameObject g = Go("img", parent);
            // The image's object gets a RectTransform before the Image component is added.
            g.AddComponent<RectTransform>();
            return g.AddComponent<Image>();
        }

        public World(string bufferedQuest = null)
        {
            account = PlayFabTitle.CreateAccount("bg", "secret");
            PlayerData.isTutorial = false;
            PhotonNetwork.ConnectUsingSettings("1");
            PhotonNetwork.CreateRoom("room");
            // PutPlayer puts a second player, id "other", into the room; the two-player ranking
            // and the hunt depend on it.
            EngineTest.PutPlayer("room", "other", "Other");
            Go("Localisation").AddComponent<SmartLocalization.Localisation>();
            Go("AccountManager").AddComponent<AccountManager>().login("bg", "secret");
            // The login needs two frames before the scene objects that read PlayerData are
            // created.
            EngineHost.RunFrames(2);
            Go("Quest_Data").AddComponent<Quest_Data>();
            Go("SoundData").AddComponent<SoundData>();
            Go("DailyQuest").AddComponent<DailyQuestController>();
            bl_HudManager huds = Go("hudManager").AddComponent<bl_HudManager>();

            GameObject questMain = Go("Quest_Main");
            win = questMain.AddComponent<Quest_Window>();
            // The entry is keyed by event code 20, the quest-start code, so the controller can
            // replay it once the car exists.
            if (bufferedQuest != null) win.questBG_buffer.Add(new KeyValuePair<byte, string>(20, bufferedQuest));

            GameObject panelGo = Go("Quest_Panel");
            panelGo.AddComponent<RectTransform>();
            panel = panelGo.AddComponent<Quest_Panel>();
            panel.title = Txt(panelGo.transform); panel.desc = Txt(panelGo.transform); panel.money = Txt(panelGo.transform);
            panel.place = Txt(panelGo.transform); panel.endText = Txt(panelGo.transform);
            panel.type_1 = Go("type_1", panelGo.transform); panel.type_2 = Go("type_2", panelGo.transform); panel.type_3 = Go("type_3", panelGo.transform);

            UI_Controller ui = Go("UI").AddComponent<UI_Controller>();
            // The quest window and panel are registered with UI_Controller as windows next to
            // MainMenu.
            ui.windows = new List<GameObject> { Go("MainMenu"), questMain, panelGo };
            ui.BG_Texture = Go("BG");
            ui.btnQuest = Go("btnQuest");
            ui.btnQuest.SetActive(false);

            GameObject mapGo = Go("Map");
            map = mapGo.AddComponent<UI_Map>();
            map.hud = huds;
            map.map = Go("mapImg", mapGo.transform).transform;
            map.mapContent = Go("content", mapGo.transform).AddComponent<RectTransform>();
            map.scroll = mapGo.AddComponent<ScrollRect>();
            map.icons = Enumerable.Range(0, 18).Select(i => new Sprite { name = "icon" + i }).ToArray();
            GameObject iconPrefab = Go("MapIcon");
            iconPrefab.SetActive(false);
            UI_Map_Icon ip = iconPrefab.AddComponent<UI_Map_Icon>();
            ip.icon = Img(iconPrefab.transform); ip.avatar = Img(iconPrefab.transform);
            // The avatar image carries a UI_AvatarIcon that points back at that same image.
            ip.avatar.gameObject.AddComponent<UI_AvatarIcon>().icon = ip.avatar;
            ip.bgLevel = Go("bgl", iconPrefab.transform); ip.goLevel = Go("gol", iconPrefab.transform);
            ip.textLevel = Txt(iconPrefab.transform);
            map.mapIconPrefab = iconPrefab;

            // The scene's checkpoints, hunt checkpoints and cases.
            Points("Quest_BG_Waypoints", wps, false);
            Points("Quest_BG_Waypoints_Hunt", hunt, true);
            GameObject cs = Go("Quest_BG_Cases");
            // Two cases are placed; after Case_1 starts, exactly one of them is expected to be
            // active.
            for (int i = 0; i < 2; i++)
            {
                Quest_BG_Case c = Go("Case" + i, cs.transform).AddComponent<Quest_BG_Case>();
                c.mesh = c.gameObject.AddComponent<MeshRenderer>();
                c.area = Go("Quest_BG_Case_Area", c.transform);
                cases.Add(c);
            }

            // The player's car and another player's car, as the room spawns them.
            car = Car("Car", "Player", 0, account.PlayFabId);
            carCol = car.AddComponent<BoxCollider>();
            car.AddComponent<Quest_Player>();
            bg = car.AddComponent<Quest_BG_Controller>();
            me = car.GetComponent<Quest_BG_Player>();
            other = Car("Other", "PlayerAvatar", 2001, "other");
            // The other car sits 100 units along x; the hunt test moves the local car to x 97 to
            // reach it.
            other.transform.position = new Vector3(100, 0, 0);
            them = other.GetComponent<Quest_BG_Player>();

            EngineHost.RunFrames(1);
            questMain.SetActive(false); // the quest window registered itself and stays closed
            DailyQuestController dq = DailyQuestController.instance;
            // The QuestBG daily quest becomes the only current one, with state 1, so a win's
            // effect shows up in its count.
            daily = dq.dailyQuests_All.First(q => q.typeQuest == DailyQuestType.QuestBG);
            daily.state = 1;
            dq.dailyQuests_Curr = new List<DailyQuest> { daily };
            Sec(5.5f); // the cars measure their scores once a second after their first five

        }

        static GameObject Car(string name, string tag, int viewID, string playfabID)
        {
            GameObject c = Go(name);
            c.tag = tag;
            c.AddComponent<PhotonView>().viewID = viewID;
            c.AddComponent<Rigidbody>();
            MapTarget t = c.AddComponent<MapTarget>();
            t.playerID = playfabID;
            t.playerName = name;
            c.AddComponent<Quest_BG_Player>();
            return c;
        }

        void Points(string root, List<Quest_BG_Waypoint> list, bool isHunt)
        {
            GameObject ws = Go(root);
            for (int i = 0; i < 2; i++)
            {
                Quest_BG_Waypoint w = Go("wp" + i, ws.transform).AddComponent<Quest_BG_Waypoint>();
                w.mesh = w.gameObject.AddComponent<MeshRenderer>();
                w.meshGO = Go("mesh", w.transform);
                w.isHunt = isHunt;
                list.Add(w);
            }
        }

        /// <summary>
        /// Seconds become 0.1 s frames, rounded: Sec(1.1f) runs 11 frames, Sec(5.5f) 55 and
        /// Sec(0.5f) 5.
        /// </summary>
        public static void Sec(float s) { EngineHost.RunFrames(Mathf.RoundToInt(s / 0.1f), 0.1f); }

        /// <summary>An event of the room, as the master client sends it to everybody; it is back the next frame.</summary>
        public static void Raise(byte code, object content)
        {
            // ReceiverGroup.All delivers the event to the raising client as well, so the local
            // quest controller receives its own start and end events.
            PhotonNetwork.RaiseEvent(code, content, true, new RaiseEventOptions { Receivers = ReceiverGroup.All });
            EngineHost.RunFrames(1);
        }

        /// <summary>The car enters the trigger; its event and the master's answer come back in two frames.</summary>
        public void Enter(Component trigger) { trigger.gameObject.SendMessage("OnTriggerEnter", carCol); EngineHost.RunFrames(2); }

        /// <summary>The other player's scores, as its setStat RPC brings them.</summary>
        public void TheirStat(float jump = 0, float distance = 0, int damage = 0)
        {
            // The RPC's arguments are, in order, jump, distance and damage, followed by three
            // zeros; AllBuffered also delivers it to clients that join later.
            other.GetComponent<PhotonView>().RPC("setStat", PhotonTargets.AllBuffered, jump, distance, damage, 0, 0, 0);
        }

        public int ServerMoney { get { return PlayFabTitle.GetBalance(account.PlayFabId, "SC"); } }

        public void NoErrors()
        {
            // Only log lines starting with "Exception" count; an empty join means none were
            // logged.
            string e = string.Join("\n", EngineHost.Log.Where(l => l.StartsWith("Exception")));
            Assert.True(e.Length == 0, e);
        }
    }

    public class BgQuestsTests : EngineTest
    {
        [Fact]
        public void TheMastersCountdownStartsARandomQuestAndItsTimeFinishesIt()
        {
            World w = new World();
            // 112 s covers the master's countdown to a random quest from getBGQuests. With both
            // cars registered, the panel shows its first state and the quest's title.
            World.Sec(112);
            Quest q = w.bg.currentQuest;
            Assert.NotNull(q);
            Assert.Contains(q.id, Quest_Data.instance.getBGQuests().Select(b => b.id));
            Assert.True(w.panel.type_1.activeSelf);
            Assert.Equal(q.title, w.panel.title.text);
            Assert.Equal(2, w.bg.players.Count);
            // After 104 more seconds the quest has ended: currentQuest is null, prevQuest keeps
            // its id, and the panel shows its type_3 end state.
            World.Sec(104);
            Assert.Null(w.bg.currentQuest);
            Assert.Equal(q.id, w.bg.prevQuest.id);
            Assert.True(w.panel.gameObject.activeSelf);
            Assert.True(w.panel.type_3.activeSelf);
            Assert.Equal("ЗАВЕРШЕНО", w.panel.endText.text);
            w.NoErrors();
        }

        [Fact]
        public void WithAnotherPlayerInTheRoomTheMasterStartsTheHunt()
        {
            World w = new World();
            // The seed is set before the countdown, so the draw at the end of it picks Hunt_1.
            Random.InitState(6); // the draw that picks the hunt
            World.Sec(112);
            Assert.Equal("Hunt_1", w.bg.currentQuest.id);
            Assert.Equal(w.bg.currentQuest.title, w.panel.title.text);
            w.NoErrors();
        }

        [Fact]
        public void AQuestAnnouncedBeforeTheCarStartedIsReplayedFromTheBuffer()
        {
            World w = new World("Damage_1");
            // The buffered start is replayed while World is being built, and the window's buffer
            // is set to null afterwards.
            Assert.Equal("Damage_1", w.bg.currentQuest.id);
            Assert.Null(w.win.questBG_buffer);
            Assert.Equal(Quest_Data.instance.getQuest("Damage_1").title, w.panel.title.text);
            w.NoErrors();
        }

        [Fact]
        public void EachCarMeasuresItsDistanceAndSharesItAndTheControllerRanksThePlayers()
        {
            World w = new World();
            World.Raise(20, "Distance_1");
            World.Sec(1.1f);
            // A 30-unit move inside one measured second gives 30. Moving on to z 50 adds the
            // 20-unit stretch, so the total is 30 + 20 = 50.
            w.car.transform.position = new Vector3(0, 0, 30);
            World.Sec(1.1f);
            Assert.Equal(30f, w.me.stat_Distance, 3);
            w.car.transform.position = new Vector3(0, 0, 50); // every second's stretch counts
            World.Sec(1.1f);
            Assert.Equal(50f, w.me.stat_Distance, 3);
            w.TheirStat(distance: 80);
            World.Sec(1.1f);
            // Our 50 and their 80 are both in the ranking, so the end event puts us in place 2
            // with the type_2 panel.
            Assert.Equal(new[] { 50, 80 }, w.bg.players.Select(p => p.score).OrderBy(s => s));
            World.Raise(21, "Distance_1");
            Assert.True(w.panel.type_2.activeSelf);
            Assert.Equal("2", w.panel.place.text);
            w.NoErrors();
        }

        [Fact]
        public void TheJumpIsMeasuredOverTheGroundAndTheLongestJumperWins()
        {
            World w = new World();
            GameObject ground = new GameObject("Ground");
            ground.AddComponent<BoxCollider>().size = new Vector3(1000, 1, 1000);
            // The ground slab is 1000 by 1000 with its top just below the car's starting height.
            ground.transform.position = new Vector3(0, -1, 0);
            World.Raise(20, "Jump_1");
            World.Sec(1.1f);
            w.car.transform.position = new Vector3(0, 10, 0);
            World.Sec(1.1f);
            w.car.transform.position = new Vector3(0, 0, 20);
            World.Sec(2.1f);
            // The car leaves the ground at (0, 10, 0) and lands at (0, 0, 20); the jump is the
            // straight distance between them, √(10² + 20²) ≈ 22.361.
            Assert.Equal(22.361f, w.me.stat_Jump, 3);
            w.TheirStat(jump: 10);
            World.Sec(1.1f);
            World.Raise(21, "Jump_1");
            // 22.361 beats the other player's 10, so we take place 1.
            Assert.Equal("1", w.panel.place.text);
            w.NoErrors();
        }

        [Fact]
        public void CollectingEveryCheckpointFinishesTheQuestWithTheCollectorFirst()
        {
            World w = new World();
            World.Raise(20, "Checkpoint_1");
            // Starting the quest shows every checkpoint's mesh.
            Assert.All(w.wps, p => Assert.True(p.meshGO.activeSelf));
            w.Enter(w.wps[0]);
            World.Sec(1.1f);
            Assert.True(w.wps[0].isComplete);
            // The first checkpoint gives the collector a score of 1.
            Assert.Equal(1, w.bg.players.First(p => p.go == w.car).score);
            w.Enter(w.wps[1]);
            // The second and last checkpoint ends the quest at once, with the collector in place
            // 1.
            Assert.Null(w.bg.currentQuest);
            Assert.Equal("1", w.panel.place.text);
            w.NoErrors();
        }

        [Fact]
        public void TheHunterWhoReachesTheAnimalWinsTheHunt()
        {
            World w = new World();
            // The animal is "other", so the local player is a hunter. The animal's map icon is
            // hidden from us, and so are the hunt checkpoints.
            World.Raise(30, new[] { "Hunt_1", "other" });
            Assert.True(w.me.isHunter);
            Assert.False(w.them.isHunter);
            Assert.False(w.other.GetComponent<MapTarget>().icon.gameObject.activeSelf);
            Assert.All(w.hunt, p => Assert.False(p.meshGO.activeSelf));
            // At x 97 the local car is 3 units from the animal at x 100; within the next measured
            // second the hunt ends with the hunter in place 1.
            w.car.transform.position = new Vector3(97, 0, 0);
            World.Sec(1.1f);
            Assert.Null(w.bg.currentQuest);
            Assert.Equal("1", w.panel.place.text);
            w.NoErrors();
        }

        [Fact]
        public void TheAnimalWhoCollectsEveryHuntCheckpointWinsTheHunt()
        {
            World w = new World();
            // The animal's id is our own, so we are not a hunter; the description tells us to
            // collect every checkpoint, and the hunt checkpoints are shown.
            World.Raise(30, new[] { "Hunt_1", w.account.PlayFabId });
            Assert.False(w.me.isHunter);
            Assert.Equal("Вы - зверь! Соберите все чекпоинты", w.panel.desc.text);
            Assert.All(w.hunt, p => Assert.True(p.meshGO.activeSelf));
            w.Enter(w.hunt[0]);
            // Both hunt checkpoints collected end the hunt, with the animal in place 1.
            w.Enter(w.hunt[1]);
            Assert.Null(w.bg.currentQuest);
            Assert.True(w.panel.type_2.activeSelf);
            Assert.Equal("1", w.panel.place.text);
            w.NoErrors();
        }

        [Fact]
        public void FindingTheCaseScoresTheFinderAndRemovesItsMarkers()
        {
            World w = new World();
            World.Raise(20, "Case_1");
            World.Sec(0.5f);
            // Half a second after the start exactly one case is active, and a QuestStroika marker
            // is on the HUD.
            Quest_BG_Case found = w.cases.Single(c => c.gameObject.activeSelf);
            Assert.Contains(bl_HudManager.instance.Huds, h => h.iconType == IconTypes.QuestStroika);
            w.Enter(found);
            // Entering the case scores one find and gives place 1.
            Assert.Equal(1, w.me.stat_Case);
            Assert.Equal("1", w.panel.place.text);
            World.Sec(1.1f);
            // A second later the QuestStroika marker is gone from both the HUD and the map icons.
            Assert.DoesNotContain(bl_HudManager.instance.Huds, h => h.iconType == IconTypes.QuestStroika);
            Assert.DoesNotContain(w.map.list_Icon, i => i != null && i.iconType == IconTypes.QuestStroika);
            w.NoErrors();
        }

        [Fact]
        public void AWinIsCountedInTheStatisticsAndTheDailyQuestsAndPaid()
        {
            World w = new World();
            World.Raise(20, "Damage_1");
            // Our 40 damage beats their 10. The end event gives place 1 and pays 100, shown on the
            // panel, added to PlayerData.money and, one frame later, to the server SC balance. It
            // also adds one win and one count to the daily quest.
            w.me.addDamageScore(40);
            w.TheirStat(damage: 10);
            World.Sec(1.1f);
            int wins = PlayerData.stat_Wins;
            World.Raise(21, "Damage_1");
            Assert.Equal("1", w.panel.place.text);
            Assert.Equal("100", w.panel.money.text);
            Assert.Equal(wins + 1, PlayerData.stat_Wins);
            Assert.Equal(1, w.daily.count);
            Assert.Equal(100, PlayerData.money);
            EngineHost.RunFrames(1);
            Assert.Equal(100, w.ServerMoney);
            w.NoErrors();
        }

        [Fact]
        public void WithoutAScoreThePlayerOnlySeesTheQuestEndAndIsNotPaid()
        {
            World w = new World();
            World.Raise(20, "Damage_1");
            // Only the other player scores, so we see just the end state: no win, no daily count
            // and no money.
            w.TheirStat(damage: 10);
            World.Sec(1.1f);
            int wins = PlayerData.stat_Wins;
            World.Raise(21, "Damage_1");
            Assert.True(w.panel.type_3.activeSelf);
            Assert.Equal(wins, PlayerData.stat_Wins);
            Assert.Equal(0, w.daily.count);
            Assert.Equal(0, PlayerData.money);
            w.NoErrors();
        }
    }
}
