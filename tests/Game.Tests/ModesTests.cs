/*
 * Plays the derby and football modes through on a simulated engine and a fake PlayFab title. Stage
 * logs in, sets PlayerData by hand, builds the prefabs and the garage UI, and must run before
 * anything else. Join then clicks a mode and waits for the local car. RivalCar, RivalJoins and
 * FromRival act as actor 2 from outside, so each step of the mode scripts can be checked in turn.
 * Time moves only through EngineHost.RunFrames; countdowns and match timers are driven with the
 * long Sec frame. The fields below are shared state that Stage and Join fill for the test that
 * follows.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using PlayFab;
using PlayFab.ClientModels;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Modes
{
    /// <summary>The derby and football modes: the garage UI joins a mode room, the game spawns the car and
    /// Quest_Race_controller gives it the mode's controller; a rival is played by the host (its join, its car,
    /// its network events).</summary>
    public class ModesTests : EngineTest
    {
        /// <summary>
        /// The menu controller Stage builds; it is also published as UI_Controller.instance for the
        /// mode scripts.
        /// </summary>
        UI_Controller ui;
        /// <summary>
        /// The account Stage creates. Its PlayFabId is the local player's id in every event payload
        /// and balance check.
        /// </summary>
        PlayFabTitle.Account me;
        /// <summary>
        /// root holds the whole UI and prefabs is the inactive holder of the registered prefabs.
        /// myCar is the local car that Join finds after it spawns.
        /// </summary>
        GameObject root, prefabs, myCar;
        /// <summary>
        /// Windows by name, filled by Window. Stage hands them to ui.windows, and the tests read
        /// the mode lobbies back from here.
        /// </summary>
        readonly Dictionary<string, GameObject> win = new Dictionary<string, GameObject>();
        const float Sec = 1.1f; // one frame; the master's timer ticks every second frame

        // ---- fixture ----

        static Text[] Texts(Transform parent, int n)
        {
            // Makes n children named t0, t1, … each with a Text, returned in index order; a
            // lobby's row 0 is the first player listed.
            return Enumerable.Range(0, n).Select(i => Child(parent, "t" + i).AddComponent<Text>()).ToArray();
        }

        /// <summary>
        /// Creates the window as an inactive child of root and records it by name; the caller adds
        /// the window's script afterwards.
        /// </summary>
        GameObject Window(string name)
        {
            GameObject g = Child(root.transform, name, false);
            win[name] = g;
            return g;
        }

        /// <summary>A prefab: kept under an inactive holder (so it never runs) and registered for Resources.Load.</summary>
        GameObject Prefab(string path)
        {
            // The child is named after the part of the path past the first slash, so
            // "PhotonVehicles/Niva" gives "Niva". Registering the full path lets the game's
            // Resources.Load calls return this object.
            GameObject g = Child(prefabs.transform, path.Substring(path.IndexOf('/') + 1));
            EngineHost.RegisterResource(path, g);
            return g;
        }

        /// <summary>
        /// Builds the garage in a fixed order: scene list and scene, login and PlayerData, prefabs,
        /// managers, HUD parts, windows, dialogs, then the controller. Spawns load the prefabs, so
        /// they must exist before any mode is joined.
        /// </summary>
        void Stage()
        {
            // The scenes the game loads by name on the way into a match must be listed before any
            // load.
            EngineHost.BuildScenes.AddRange(new[] { "emptyScene", "LoadGame", "scene_1" });
            EngineHost.LoadScene("Garage");
            me = PlayFabTitle.CreateAccount("rider", "pw");
            // The callbacks are ignored; the frame after it lets the login go through before
            // PlayerData is set by hand.
            PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = "rider", Password = "pw" }, r => { }, e => { });
            EngineHost.RunFrames(1);
            // A logged-in player past the tutorial, with no gold or money, one default Niva and no
            // weapon; the weapons test turns isWeapon on before joining.
            PlayerData.isLogin = true;
            PlayerData.isTutorial = PlayerData.isTutorialPrev = false;
            PlayerData.PlayFabId = me.PlayFabId;
            PlayerData.username = "Rider";
            PlayerData.avatar = "0";
            PlayerData.gold = PlayerData.money = 0;
            PlayerData.inventory = new List<CatalogLocal.CatalogLocalItem>();
            PlayerData.carData = new List<CarData> { new CarData { carCharacter = PlayerData.getCarDefaultSettings("Niva") } };
            PlayerData.car_current = "Niva";
            PlayerData.isWeapon = false;
            // No pending friend room, so the mode menu joins the room it picks itself.
            FriendsWindow.room = string.Empty;
            MakePrefabs();

            Make<Localisation>();
            Make<AccountManager>();
            root = new GameObject("UI");
            Transform t = root.transform;
            Part<bl_HudManager>(t, "Hud");
            Part<SoundData>(t, "SoundData");
            Part<AdsManager>(t, "Ads");
            Part<GoogleAnalyticsV3>(t, "Analytics");
            UI_Header.instance = Part<UI_Header>(t, "Header");
            RCC_PhotonDemo demo = Part<RCC_PhotonDemo>(t, "PhotonDemo");
            // Six spawn points at (i*5, 0, i%3*20). Point 0 is (0,0,0), where the derby puts my
            // car, and point 3 is (15,0,0), the late joiner's place, since 3%3 is 0.
            for (int i = 0; i < 6; i++)
                Child(demo.spawnPoint, "point" + i).transform.position = new Vector3(i * 5, 0, i % 3 * 20);
            // The daily-reward claim button starts hidden.
            Part<NiobiumStudios.DailyRewardsInterface>(t, "DailyRewards").buttonClaimGo.SetActive(false);
            MenuAvto_UI.instance = Part<MenuAvto_UI>(t, "MenuAvto", false);
            UI_Map.instance = Part<UI_Map>(t, "Map", false);
            UI_DailyQuest.instance = Part<UI_DailyQuest>(t, "DailyQuest", false);
            DailyQuestController.instance = Part<DailyQuestController>(t, "DailyQuestController", false);
            Child(t, "Quest_HUD_BG");
            Child(t, "Quest_HUD");
            UI_Derbi_Stat stat = Part<UI_Derbi_Stat>(t, "DerbiStat");
            // The derby scoreboard gets four rows. With two players the extra rows are expected to
            // be hidden.
            stat.playersStatUI = Enumerable.Range(0, 4).Select(i => Part<UI_Derbi_Player>(t, "row" + i)).ToArray();
            Part<UI_FootBall_Stat>(t, "FootballStat");

            Window("MainMenu");
            Fill(Window("SelectMode").AddComponent<UI_SelectMode>());
            UI_Derbi derbi = Window("DerbiMode").AddComponent<UI_Derbi>();
            // Six roster labels for the derby lobby; the football lobby gets three per team.
            derbi.players = Texts(derbi.transform, 6);
            Fill(derbi);
            UI_FootBall football = Window("FootballMode").AddComponent<UI_FootBall>();
            football.team_blue = Texts(football.transform, 3);
            football.team_red = Texts(football.transform, 3);
            Fill(football);
            Fill(Window("Quest_Main").AddComponent<Quest_Window>());

            GameObject message = Child(t, "Message", false);
            Child(message.transform, "Text").AddComponent<Text>();
            GameObject loadingGO = Child(t, "Loading", false);
            AdviceOfLoading loading = Fill(loadingGO.AddComponent<AdviceOfLoading>());
            // The loading screen gets two empty car sprite slots.
            loading.cars = new Sprite[2];

            ui = Fill(root.AddComponent<UI_Controller>());
            UI_Controller.instance = ui;
            ui.BG_Texture.AddComponent<Image>();
            ui.avatar = Part<UI_AvatarIcon>(t, "Avatar");
            ui.loading = loading;
            // Every window goes to the controller. The dialogs list is message, disconnected,
            // loading, in that order.
            ui.windows = win.Values.ToList();
            ui.dialogs = new List<GameObject> { message, Child(t, "Disconnected", false), loadingGO };
            // All windows are switched on for one frame so their scripts start, then openWindow
            // leaves only the main menu showing.
            foreach (GameObject w in win.Values)
                w.SetActive(true);
            EngineHost.RunFrames(1);
            ui.openWindow("MainMenu");
        }

        void MakePrefabs()
        {
            // The holder is inactive so its children never run, and DontDestroyOnLoad keeps them
            // through the scene change in Join.
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            Object.DontDestroyOnLoad(prefabs);
            // Health, BangEffect and HitSensor are loaded by path by the mode scripts; the hit
            // sensor carries the football touch logic.
            Prefab("Other/Health");
            Prefab("Other/BangEffect");
            Prefab("Other/HitSensor").AddComponent<Mode_Football_HitSensor>();
            GameObject ball = Prefab("PhotonObjs/Ball");
            ball.AddComponent<Rigidbody>();
            ball.AddComponent<BoxCollider>();
            ball.AddComponent<PhotonView>();
            ball.AddComponent<Mode_Football_Ball>();

            // Bullet and Explosion are not registered: the game reaches them only through
            // gun.bulletPrefab and bullet.explosionPrefab.
            Weapon_Bullet bullet = Child(prefabs.transform, "Bullet").AddComponent<Weapon_Bullet>();
            bullet.explosionPrefab = Child(prefabs.transform, "Explosion");
            bullet.explosionPrefab.AddComponent<Weapon_Explosion>();
            Weapon_Controller gun = Fill(Prefab("Other/WeaponPrefab").AddComponent<Weapon_Controller>());
            gun.bulletPrefab = bullet.gameObject;

            // The car as its Photon prefab holds it (what the mode scripts reach); its stats component
            // stays off: the test gives it the ids that its RPC would bring.
            GameObject car = Prefab("PhotonVehicles/Niva");
            car.AddComponent<Rigidbody>();
            car.AddComponent<BoxCollider>();
            car.AddComponent<PhotonView>();
            // The four wheel transforms are children of the car so the vehicle controller has
            // wheels to drive.
            RCC_CarControllerV3 rcc = car.AddComponent<RCC_CarControllerV3>();
            rcc.FrontLeftWheelTransform = Child(car.transform, "FL").transform;
            rcc.FrontRightWheelTransform = Child(car.transform, "FR").transform;
            rcc.RearLeftWheelTransform = Child(car.transform, "RL").transform;
            rcc.RearRightWheelTransform = Child(car.transform, "RR").transform;
            CarUpgrade upgrade = car.AddComponent<CarUpgrade>();
            upgrade.carName = "Niva";
            upgrade.engine = new CatalogLocal.CatalogLocalItem { speed = 1 };
            upgrade.def = new CarCharDefault.CarCharDefault_Item { speed_max = 120 };
            CarInnerCharacteristics inner = car.AddComponent<CarInnerCharacteristics>();
            inner.enabled = false;
            // PlayerData.PlayFabId was set in Stage before this call, so the spawned local car
            // carries my id. RivalCar overwrites the id on its copies.
            inner.playfabID = PlayerData.PlayFabId;
            inner.carChar = new string[0];
            car.AddComponent<HelpManager>().repairIcon = Child(car.transform, "repairIcon", false);
            VehicleDamage damage = car.AddComponent<VehicleDamage>();
            damage.carUpgrade = upgrade;
            damage.carInner = inner;
            damage.fuelController = car.AddComponent<FuelController2>();
            damage.smoke = Child(car.transform, "smoke", false);
            damage.kuzovNormal = Child(car.transform, "kuzovNormal");
            damage.kuzovCrash = Child(car.transform, "kuzovCrash", false);
            // The derby test expects a hit reported as 25 to leave 750 of these 1000, and the bar
            // to show 0.75.
            damage.vehicleHealth = damage.currentHealth = 1000;
            damage.detachableParts = new List<DetachablePart>();
            // Join finds the spawned car by this component, and the mode controllers are added to
            // the same object.
            car.AddComponent<Quest_Race_controller>();
            // The Player/GameObject sprite is the team marker: blue for my derby car, red for the
            // football rival.
            Child(Child(car.transform, "Player").transform, "GameObject").AddComponent<SpriteRenderer>();
        }

        /// <summary>Joins a room of the mode from the mode menu and waits for the spawned car.</summary>
        void Join(string button, string scene)
        {
            // Clicks the mode button and expects the mode's scene after one frame. Single() throws
            // unless exactly one Quest_Race_controller exists, so Join must run before any
            // RivalCar copy is made.
            win["SelectMode"].GetComponent<UI_SelectMode>().click(button);
            EngineHost.RunFrames(1);
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            // 115 frames cover the loading screen and the car's spawn.
            EngineHost.RunFrames(115);
            myCar = Object.FindObjectsOfType<Quest_Race_controller>().Single().gameObject;
            // Two more frames let the spawned car set up its mode before the test reads it.
            EngineHost.RunFrames(2);
        }

        /// <summary>A rival's car, owned by actor 2.</summary>
        static GameObject RivalCar(string id = "rival")
        {
            // A fresh, active copy of the car prefab. Photon view ids are the actor number times
            // 1000 plus a counter, so 2001 belongs to actor 2; the ball's 2002 and the extra car's
            // 2003 follow the same rule.
            GameObject car = (GameObject)Object.Instantiate(Resources.Load("PhotonVehicles/Niva"));
            car.GetComponent<PhotonView>().viewID = 2001;
            // The default "rival" matches the id that RivalJoins puts in the room.
            car.GetComponent<CarInnerCharacteristics>().playfabID = id;
            return car;
        }

        /// <summary>A rival joins the room; the master adds it and starts the countdown (its events are back in two frames).</summary>
        static void RivalJoins()
        {
            // The rival joins the current room with id "rival" and name "Rival".
            PutPlayer(PhotonNetwork.room.Name, "rival", "Rival");
            EngineHost.RunFrames(2);
        }

        /// <summary>An event from the rival's client (actor 2).</summary>
        static void FromRival(byte code, object content)
        {
            // Raises the event as if it came from actor 2. The tests use codes 81, 85 and 86 in
            // the derby, 78 and 79 in football, and 71 and 73–75 as the late-join cache.
            PhotonNetwork.OnEventCall(code, content, 2);
        }

        static string Text(string key)
        {
            // Lobby messages are compared with the localised text for their key rather than with
            // literal strings.
            return Localisation.instanceLocalisation.GetText(key);
        }

        /// <summary>The derby with the rival, from the lobby to the game.</summary>
        Mode_Derbi_Controller DerbyStarted(out GameObject rivalCar)
        {
            Join("Derbi", "derbi");
            rivalCar = RivalCar();
            RivalJoins();
            // The two frames after the join plus 120 more, at 1.1 s each, run the whole countdown.
            EngineHost.RunFrames(122, Sec);
            Mode_Derbi_Controller derby = Mode_Derbi_Controller.instance;
            // gameState 3 is the running match in these tests; 1 is waiting, 2 is the countdown
            // and 5 is the end.
            Assert.Equal(3, derby.gameState);
            return derby;
        }

        // ---- 1. derby ----

        [Fact]
        public void DerbyWaitsForARivalCountsDownPlaysHitsKillsRespawnsAndPaysTheBest()
        {
            Stage();
            Join("Derbi", "derbi");
            Mode_Derbi_Controller derby = myCar.GetComponent<Mode_Derbi_Controller>();
            UI_Derbi lobby = win["DerbiMode"].GetComponent<UI_Derbi>();
            Assert.Same(derby, Mode_Derbi_Controller.instance);
            // Alone in the room, the derby waits in state 1 with the waiting message and me in
            // roster row 0.
            Assert.Equal(1, derby.gameState);
            Assert.True(lobby.lobby.activeSelf);
            Assert.Equal("Rider", lobby.players[0].text);
            Assert.Equal(Text("т_ожидаемИгроков"), lobby.message.text);
            // My car stands on spawn point 0.
            Assert.Equal(Vector3.zero, myCar.transform.position);

            GameObject rivalCar = RivalCar();
            RivalJoins();
            // A second copy of the rival's join changes nothing: there are still two players.
            FromRival(81, new[] { "rival", "Rival", "0", "1" }); // the same join delivered again
            Assert.Equal(2, derby.players.Count);
            Assert.Equal("Rival", lobby.players[1].text);
            Assert.Equal(2, derby.gameState);
            EngineHost.RunFrames(2, Sec);
            // Two 1.1-second frames into the countdown, the lobby message shows the start text
            // followed by 59.
            Assert.Equal(Text("т_началоЧерез") + 59, lobby.message.text);

            // 120 more frames end the countdown. The lobby closes, the car gets control and its
            // rigidbody stops being kinematic.
            EngineHost.RunFrames(120, Sec);
            Assert.Equal(3, derby.gameState);
            Assert.False(win["DerbiMode"].activeSelf);
            Assert.True(myCar.GetComponent<RCC_CarControllerV3>().canControl);
            Assert.False(myCar.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(Color.blue, myCar.transform.FindChild("Player/GameObject").GetComponent<SpriteRenderer>().color);
            // The rival's health bar is placed under its Player child.
            Assert.Same(rivalCar.transform.FindChild("Player"), rivalCar.GetComponent<VehicleDamage>().health.transform.parent);
            UI_Derbi_Stat stat = UI_Derbi_Stat.instance;
            UI_Derbi_Player myRow = stat.playersStatUI.Single(r => r.playerName.text == "Rider");
            Assert.True(myRow.playerBG.activeSelf);
            // Only my own scoreboard row has its highlight on. With two players, row 2 is hidden.
            Assert.Equal(1, stat.playersStatUI.Count(r => r.playerBG.activeInHierarchy));
            Assert.False(stat.playersStatUI[2].gameObject.activeSelf);

            // The rival's car hits mine, then kills it.
            VehicleDamage damage = myCar.GetComponent<VehicleDamage>();
            // Event 85 reports a hit on my car worth 25. Health drops 1000 → 750, and the bar
            // scale becomes 750/1000 = 0.75.
            FromRival(85, new[] { "rival", me.PlayFabId, "rival", "25" });
            Assert.Equal(750, damage.currentHealth);
            Assert.Equal(0.75f, stat.health.localScale.x);
            // A further 80 would take health below zero, so the car is destroyed. The bang effect
            // shows, control is cut, the rival scores 1 and moves to scoreboard row 0.
            FromRival(85, new[] { "rival", me.PlayFabId, "rival", "80" });
            EngineHost.RunFrames(1);
            Assert.True(damage.bangEffect.activeSelf);
            Assert.False(myCar.GetComponent<RCC_CarControllerV3>().canControl);
            Assert.Equal(1, derby.getPlayer("rival").score);
            Assert.Equal("Rival", stat.playersStatUI[0].playerName.text);
            Assert.Equal("1", stat.playersStatUI[0].playerScore.text);

            myCar.transform.position = new Vector3(50, 0, 50);
            // Five 1.1-second frames run the respawn. The car moved to (50,0,50) is back on spawn
            // point 0 with full health and control.
            EngineHost.RunFrames(5, Sec);
            Assert.Equal(Vector3.zero, myCar.transform.position);
            Assert.False(damage.bangEffect.activeSelf);
            Assert.True(myCar.GetComponent<RCC_CarControllerV3>().canControl);
            Assert.Equal(1000, damage.currentHealth);

            // The rival's client reports two deaths by my hand.
            FromRival(86, new[] { "rival", me.PlayFabId });
            // Event 86 reports the rival's car destroyed by me, twice. With two kills against the
            // rival's one, my row rises to row 0 showing 2.
            FromRival(86, new[] { "rival", me.PlayFabId });
            Assert.True(rivalCar.GetComponent<VehicleDamage>().bangEffect.activeSelf);
            Assert.Equal("2", stat.playersStatUI[0].playerScore.text);

            // 200 frames run the match clock out: state 5, the end screen, and my car frozen as
            // kinematic.
            EngineHost.RunFrames(200, Sec);
            Assert.Equal(5, derby.gameState);
            Assert.True(lobby.endGame.activeSelf);
            Assert.Equal("Rider", lobby.playerName.text);
            Assert.Equal("2", lobby.kills.text);
            // Two kills pay 2000 SC. The balance reaches the server one frame later.
            Assert.Equal("2000", lobby.money.text);
            Assert.True(myCar.GetComponent<Rigidbody>().isKinematic);
            EngineHost.RunFrames(1);
            Assert.Equal(2000, PlayFabTitle.GetBalance(me.PlayFabId, "SC"));

            // Watching the ad pays the same again, 2000 more for 4000 in all, and hides the ad
            // button.
            lobby.viewAD();
            EngineHost.RunFrames(1);
            Assert.Equal("4000", lobby.money_added.text);
            Assert.False(lobby.btnAD.activeSelf);
            Assert.Equal(4000, PlayFabTitle.GetBalance(me.PlayFabId, "SC"));

            // Back to the garage: the room is left and the Garage scene loads.
            lobby.toGarage();
            EngineHost.RunFrames(1);
            Assert.False(PhotonNetwork.inRoom);
            Assert.Equal("Garage", SceneManager.GetActiveScene().name);
        }

        // ---- 2. derby weapons ----

        [Fact]
        public void DerbyGunsAimAtTheRivalFireOnceASecondAndTheBulletReportsTheHit()
        {
            Stage();
            // Weapons are switched on before joining so that both spawned cars get a gun.
            PlayerData.isWeapon = true;
            GameObject rivalCar;
            DerbyStarted(out rivalCar);
            Weapon_Controller gun = myCar.GetComponentInChildren<Weapon_Controller>();
            Assert.NotNull(rivalCar.GetComponentInChildren<Weapon_Controller>());
            // The gun aims at the only other car.
            Assert.Same(rivalCar.transform, gun.target);
            Func<Weapon_Bullet[]> mine = () => Object.FindObjectsOfType<Weapon_Bullet>().Where(b => b.myParent == myCar.transform).ToArray();
            int fired = mine().Length;
            // 50 frames of 0.02 s make one second, and exactly one new bullet appears in it.
            EngineHost.RunFrames(50, 0.02f);
            Assert.Equal(fired + 1, mine().Length);

            Weapon_Bullet bullet = mine()[0];
            // A fired bullet is detached from the car; myParent still records the shooter.
            Assert.True(bullet.transform.parent == null);
            PhotonNetwork.EventsToOthers.Clear();
            // A bullet touching its own car sends nothing. Touching the rival sends one event 85
            // naming me, the rival and me, with the damage "2.5".
            bullet.SendMessage("OnTriggerEnter", myCar.GetComponent<BoxCollider>());
            Assert.Empty(PhotonNetwork.EventsToOthers);
            bullet.SendMessage("OnTriggerEnter", rivalCar.GetComponent<BoxCollider>());
            KeyValuePair<byte, object> hit = PhotonNetwork.EventsToOthers.Single();
            Assert.Equal(85, hit.Key);
            Assert.Equal(new[] { me.PlayFabId, "rival", me.PlayFabId, "2.5" }, (string[])hit.Value);
            // The bullet is destroyed on the next frame and leaves one explosion, which is gone
            // after ten more 0.02-second frames.
            EngineHost.RunFrames(1, 0.02f);
            Assert.True(bullet == null);
            Assert.Single(Object.FindObjectsOfType<Weapon_Explosion>());
            EngineHost.RunFrames(10, 0.02f);
            Assert.Empty(Object.FindObjectsOfType<Weapon_Explosion>());

            // A bullet that hits nothing is gone after 10 seconds.
            Weapon_Bullet[] before = mine();
            EngineHost.RunFrames(50, 0.02f);
            Weapon_Bullet missed = mine().Except(before).Single();
            // After the 50-frame window, 490 more frames (9.8 s) leave the missed bullet alive and
            // 12 more (0.24 s) remove it. This brackets its ten-second life.
            EngineHost.RunFrames(490, 0.02f);
            Assert.True(missed != null);
            EngineHost.RunFrames(12, 0.02f);
            Assert.True(missed == null);
        }

        [Theory]
        [InlineData("Derbi", "derbi")]
        [InlineData("Football", "football")]
        public void ALeaversPlaceGoesToTheNextToJoinAndTheLastLeaverPutsTheLobbyBackToWaiting(string button, string scene)
        {
            Stage();
            // Only registers the football scene's objects; the derby case never loads that scene.
            FootballField();
            Join(button, scene);
            // Both controllers expose getPlayer by id, so the same steps serve either mode.
            Func<string, Quest_Player_Data> player = button == "Derbi" ? Mode_Derbi_Controller.instance.getPlayer : (Func<string, Quest_Player_Data>)Mode_Football_Controller.instance.getPlayer;
            // A join is PutPlayer plus one frame. A leave is the disconnect message sent to my
            // car, where the mode controller sits, plus two frames.
            Func<string, PhotonPlayer> joins = id => { PhotonPlayer p = PutPlayer(PhotonNetwork.room.Name, id, id); EngineHost.RunFrames(1); return p; };
            Action<PhotonPlayer> leaves = p => { myCar.SendMessage("OnPhotonPlayerDisconnected", p); EngineHost.RunFrames(2); };
            // Three joins start the countdown. The slot "a" held (team and team position) must
            // pass unchanged to "d", the next to join.
            PhotonPlayer a = joins("a"), b = joins("b"), c = joins("c");
            Quest_Player_Data left = player("a");
            leaves(a);
            PhotonPlayer d = joins("d");
            Assert.Null(player("a"));
            Assert.Equal(new[] { left.playerTeam, left.playerTeam_Pos }, new[] { player("d").playerTeam, player("d").playerTeam_Pos });

            // The countdown runs; the others leave one by one.
            foreach (PhotonPlayer p in new[] { b, c, d })
                leaves(p);
            // Once all the others have left, the mode drops back to waiting (state 1) and nothing
            // has been paid.
            Assert.Equal(1, button == "Derbi" ? Mode_Derbi_Controller.instance.gameState : Mode_Football_Controller.instance.gameState);
            Assert.Equal(0, PlayFabTitle.GetBalance(me.PlayFabId, "SC"));
        }

        // ---- 3. football ----

        /// <summary>The football scene: the ball's spawn and the two goals (a goal's team is the team that defends it).</summary>
        static Collider[] FootballField()
        {
            // Indexed by team, so goals[1] and goals[2] are the two goals and index 0 stays null.
            // The array is filled only when the hook runs as the football scene loads, so read it
            // after Join.
            Collider[] goals = new Collider[3];
            EngineHost.SceneHooks["football"] = () =>
            {
                // The ball resets to this point, (0,1,0).
                new GameObject("ballSpawnPos").transform.position = new Vector3(0, 1, 0);
                for (int team = 1; team <= 2; team++)
                {
                    GameObject g = new GameObject("goal" + team);
                    BoxCollider c = g.AddComponent<BoxCollider>();
                    c.isTrigger = true;
                    Mode_Football_Trigger trigger = g.AddComponent<Mode_Football_Trigger>();
                    // Each goal is a trigger flagged as a goal, with the team that defends it.
                    trigger.isForGoal = true;
                    trigger.team = team;
                    goals[team] = c;
                }
            };
            return goals;
        }

        [Fact]
        public void FootballSplitsTeamsPlaysTwoHalvesCountsGoalsAndOwnGoalsAndPaysTheBest()
        {
            Stage();
            Collider[] goals = FootballField();
            Join("Football", "football");
            Mode_Football_Controller match = Mode_Football_Controller.instance;
            UI_FootBall lobby = win["FootballMode"].GetComponent<UI_FootBall>();
            UI_FootBall_Stat stat = UI_FootBall_Stat.instance;
            Assert.Equal(1, match.gameState);
            // The first player goes to blue row 0 and the rival to red, team 2; two players start
            // the countdown (state 2).
            Assert.Equal("Rider", lobby.team_blue[0].text);
            GameObject rivalCar = RivalCar();
            RivalJoins();
            // A second car under view 2003 whose id is not on the roster is added while the match
            // runs.
            RivalCar("unlisted").GetComponent<PhotonView>().viewID = 2003;
            Assert.Equal("Rival", lobby.team_red[0].text);
            Assert.Equal(2, match.getPlayer("rival").playerTeam);
            Assert.Equal(2, match.gameState);

            EngineHost.RunFrames(122, Sec);
            Assert.Equal(3, match.gameState);
            Assert.False(win["FootballMode"].activeSelf);
            Assert.Equal(Color.red, rivalCar.transform.FindChild("Player/GameObject").GetComponent<SpriteRenderer>().color);
            // The match starts in the first half, shown as "1/2".
            Assert.Equal("1/2", stat.time.text);
            // A push on my car reported by the rival, and one sent by me, in a locale with a decimal comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            FromRival(79, new[] { me.PlayFabId, "rival", "2.5" });
            match.hitPlayerSend("rival", 2.5f);
            CultureInfo.CurrentCulture = culture;
            // The push from event 79 gives my car a speed of 2.5 × hitForceK × fixedDeltaTime, to
            // three decimals.
            Assert.Equal(2.5f * myCar.GetComponent<VehicleDamage>().hitForceK * Time.fixedDeltaTime, myCar.GetComponent<Rigidbody>().velocity.magnitude, 3);
            Assert.Equal("2.5", ((string[])PhotonNetwork.EventsToOthers.Last().Value)[2]);
            GameObject ball = Object.FindObjectOfType<Mode_Football_Ball>().gameObject;
            Assert.Same(ball, match.ball);
            ball.transform.position = new Vector3(0, 0, 30);
            // After the ball moves to (0,0,30), one frame turns the arrow on my car towards it; a
            // dot product above 0.999 means it points almost straight at the ball.
            EngineHost.RunFrames(1, Sec);
            Transform arrow = match.arrowCar.transform;
            Assert.Same(myCar.transform, arrow.parent);
            Assert.True(Vector3.Dot(arrow.forward, (ball.transform.position - arrow.position).normalized) > 0.999f);

            // The rival's client reports its hit; the ball then enters my team's goal.
            FromRival(78, new[] { "30", "rival", "0", "0", "29" });
            // Event 78 makes the rival the ball's last toucher and sets the ball moving.
            Assert.Equal("rival", ball.GetComponent<Mode_Football_Ball>().playerID);
            Assert.NotEqual(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
            // goals[1] is defended by blue, so the ball entering it scores for red (1) and shows
            // the red goal panel.
            ball.SendMessage("OnTriggerEnter", goals[1]);
            EngineHost.RunFrames(1);
            Assert.Equal("1", stat.score_red.text);
            Assert.True(lobby.panelGoal.activeSelf && lobby.panelGoal_red.activeSelf);
            // A second entry before the ball resets adds nothing.
            ball.SendMessage("OnTriggerEnter", goals[1]);
            EngineHost.RunFrames(1);
            Assert.Equal("1", stat.score_red.text);
            myCar.transform.position = new Vector3(40, 0, 40);
            // Three 1.1-second frames after a goal, the ball is back at (0,1,0), my car at spawn
            // point 0, and the panel hidden.
            EngineHost.RunFrames(3, Sec);
            Assert.Equal(new Vector3(0, 1, 0), ball.transform.position);
            Assert.Equal(Vector3.zero, myCar.transform.position);
            Assert.False(lobby.panelGoal.activeSelf);

            // I touch the ball and put it in my own goal, then in the rival's.
            ball.SendMessage("OnCollisionEnter", new Collision(myCar.GetComponent<BoxCollider>(), Vector3.zero));
            // Touched last by me and entering my own team's goal, the ball counts as an own goal:
            // red goes to 2 and the own-goal panel shows.
            ball.SendMessage("OnTriggerEnter", goals[1]);
            EngineHost.RunFrames(1);
            Assert.True(lobby.panelAutoGoal.activeSelf);
            Assert.Equal("2", stat.score_red.text);
            EngineHost.RunFrames(3, Sec);
            // The ball entering the red goal scores for blue (1).
            ball.SendMessage("OnTriggerEnter", goals[2]);
            EngineHost.RunFrames(1);
            Assert.Equal("1", stat.score_blue.text);
            EngineHost.RunFrames(3, Sec);

            // 200 frames end the first half ("2/2"), with play still running; 200 more end the
            // match in state 5 with red the winner, 2–1.
            EngineHost.RunFrames(200, Sec);
            Assert.Equal("2/2", stat.time.text);
            Assert.Equal(3, match.gameState);
            EngineHost.RunFrames(200, Sec);
            Assert.Equal(5, match.gameState);
            Assert.True(lobby.win_red.activeSelf);
            Assert.False(lobby.win_blue.activeSelf || lobby.win_game_StandOff.activeSelf);
            Assert.Equal("Rider", lobby.playerName.text);
            Assert.Equal("2", lobby.goals.text);
            EngineHost.RunFrames(1);
            // The end pays 2000 SC, which the ad doubles to 4000.
            Assert.Equal(2000, PlayFabTitle.GetBalance(me.PlayFabId, "SC"));
            lobby.viewAD();
            EngineHost.RunFrames(1);
            Assert.Equal("4000", lobby.money_added.text);
            Assert.Equal(4000, PlayFabTitle.GetBalance(me.PlayFabId, "SC"));
        }

        // ---- 4. joining late ----

        [Fact]
        public void AFootballPlayerJoiningAMatchInPlayGetsItsRosterScoreHalfAndPlaceFromTheBuffer()
        {
            Stage();
            FootballField();
            // With a remote master this client is not in charge: the room's state comes from the
            // rival's cached events rather than from a local controller.
            PhotonNetwork.MasterIsRemote = true;
            win["SelectMode"].GetComponent<UI_SelectMode>().click("Football");
            EngineHost.RunFrames(1);
            GameObject rivalCar = RivalCar();
            GameObject ball = (GameObject)Object.Instantiate(Resources.Load("PhotonObjs/Ball"));
            ball.GetComponent<PhotonView>().viewID = 2002;
            // The room's cache, sent by the master (the rival) as this player enters.
            string[] rival = { "rival", "Rival", "0", "1", "0" };
            // The rival's roster entry arrives twice and mine once; the roster keeps two players.
            FromRival(71, rival);
            FromRival(71, new[] { me.PlayFabId, "Rider", "0", "2", "0" });
            FromRival(71, rival);
            // The remaining cached events carry the state the later checks expect: a running
            // match, blue leading 1–0, the second half.
            FromRival(73, 3);
            FromRival(74, "rival");
            FromRival(75, 1);
            // Until my car exists the roster waits in Quest_Window. 160 frames later the match
            // holds it and that list is empty.
            Assert.Equal(2, Quest_Window.instance.football_players.Count);
            EngineHost.RunFrames(160);

            Mode_Football_Controller match = Object.FindObjectOfType<Mode_Football_Controller>();
            myCar = match.gameObject;
            Assert.Equal(2, match.players.Count);
            Assert.Equal(3, match.gameState);
            Assert.Equal(new[] { 1, 0 }, match.score);
            Assert.Equal("1", UI_FootBall_Stat.instance.score_blue.text);
            Assert.Equal("2/2", UI_FootBall_Stat.instance.time.text);
            Assert.Empty(Quest_Window.instance.football_players);
            // My place from the cache is spawn point 3, (15,0,0), and the car is already live.
            Assert.Equal(new Vector3(15, 0, 0), myCar.transform.position);
            Assert.False(myCar.GetComponent<Rigidbody>().isKinematic);
            Assert.Same(ball, match.ball);

            // My hit sensor reports a touch of the ball to the master.
            Mode_Football_HitSensor sensor = myCar.GetComponentInChildren<Mode_Football_HitSensor>();
            PhotonNetwork.EventsToOthers.Clear();
            // Touching the rival's car sends nothing. Touching the ball sends one event 78 with my
            // id in slot 1.
            sensor.SendMessage("OnTriggerStay", rivalCar.GetComponent<BoxCollider>());
            sensor.SendMessage("OnTriggerStay", ball.GetComponent<BoxCollider>());
            KeyValuePair<byte, object> hit = PhotonNetwork.EventsToOthers.Single();
            Assert.Equal(78, hit.Key);
            Assert.Equal(me.PlayFabId, ((string[])hit.Value)[1]);
        }
    }
}
