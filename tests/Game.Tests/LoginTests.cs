/*
 * Drives the game's sign-in flows through xUnit tests on an engine host that loads scenes, runs
 * frames, keeps a log and calls a hook for each scene it loads. Each test loads the Garage scene
 * through such a hook and creates PlayFab accounts that carry a saved car and a GC balance. It
 * then signs in through the nickname dialog, the login screen or the test account screen, and
 * checks PlayerData, the Photon connection, the active scene and the loading dialog. The hook
 * makes the kept objects only on the first Garage load, so later reloads share one UI_Controller,
 * menu and loading dialog across log-outs and new logins. Every component is made on an inactive
 * object and its fields are filled before it is activated.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.calroRix.VkUnityPlugin;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Login
{
    /// <summary>Signing in: the nickname-and-password dialog (AccountManager_UI), the Google Play Games
    /// and PC login screen (LoginPlayFabGPSCustom), logging out, and the test account screen
    /// (PlayFabLoginTestVK).</summary>
    public class LoginTests : EngineTest
    {
        /// <summary>
        /// The saved car set that Account writes as car_1. A newly registered player is expected to
        /// get this same string, compared whole.
        /// </summary>
        private const string UazSet = ">UAZ/Color_red/0/0/0/0/Car_Tire_Standart/Car_Disc_Standart/0.4/0.1/UAZ_power_0/UAZ_fuel_0/UAZ_strength_0/UAZ_carry_0/UAZ_winch_0/<";

        /// <summary>
        /// The kept UI_Controller. While it is null, the Garage hook knows the kept objects have
        /// not been made yet.
        /// </summary>
        private UI_Controller ui;
        private MenuAvto_UI menu;
        private CarUpgrade uaz;
        private Rigidbody uazBody;
        private AccountManager_UI accountUI;
        /// <summary>
        /// Sets whether the DailyRewards claim button is active on each Garage load. Tests that
        /// reload the garage and expect the main menu to open set this to false first.
        /// </summary>
        private bool rewardOnOffer = true;

        /// <summary>
        /// xUnit makes a new instance of the class for each test, so these three scene names are
        /// added again before every test.
        /// </summary>
        public LoginTests()
        {
            EngineHost.BuildScenes.AddRange(new[] { "emptyScene", "LoadGame", "Garage" });
        }

        // ---------- fixture ----------

        /// <summary>The component on a new object, every empty GameObject, Text, Image and InputField
        /// field given an object of its own (a child), as the scene's inspector does.</summary>
        private static T Part<T>(string name, bool active = true) where T : Component
        {
            // The object stays inactive while the component and its fields are set up, so the
            // component's Awake and OnEnable only run at SetActive(active), with the fields
            // already filled.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            T c = go.AddComponent<T>();
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // A field the component already set to a live object is kept. Unity's overloaded
                // null test also counts a destroyed object as empty, so such a field gets a new
                // child.
                if (f.GetValue(c) is Object o && o != null)
                    continue;
                GameObject child = new GameObject(f.Name);
                child.transform.SetParent(go.transform);
                // A GameObject field takes the child itself, and a Text, Image or InputField field
                // takes that component added to the child. For any other field type the child is
                // destroyed and the field keeps its value.
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(c, child);
                else if (f.FieldType == typeof(Text) || f.FieldType == typeof(Image) || f.FieldType == typeof(InputField))
                    f.SetValue(c, child.AddComponent(f.FieldType));
                else
                    Object.Destroy(child);
            }
            // When active is false, as for the loading dialog and the login screen, the caller can
            // set more fields before activating the part itself.
            go.SetActive(active);
            return c;
        }

        /// <summary>The "Garage" scene as the login finds it: UI_Controller with its dialogs
        /// (Loading at 2), the menu camera, MenuAvto_UI with one car, AccountManager and its UI.
        /// What the game keeps across loads is made on the first load only.</summary>
        private void Garage()
        {
            // The hook runs on every load of Garage. Each load gets a new camera, car,
            // DailyRewards and AccountManager_UI, while the objects from Kept are made only while
            // ui is still null.
            EngineHost.SceneHooks["Garage"] = () =>
            {
                if (ui == null)
                    Kept();
                // With the daily reward on offer, a loaded scene leaves the windows as they are.
                Part<NiobiumStudios.DailyRewardsInterface>("DailyRewards").buttonClaimGo.SetActive(rewardOnOffer);
                GameObject camera = new GameObject("MainCamera") { tag = "MainCamera" };
                camera.AddComponent<Camera>();
                camMainMenu cam = camera.AddComponent<camMainMenu>();
                cam.point1 = new GameObject("point1");
                cam.point2 = new GameObject("point2");

                GameObject car = new GameObject("UAZ") { tag = "Player" };
                // The car stays inactive while its body, CarUpgrade, wheel and paint are added and
                // wired. It is activated at the end, so its components start with every reference
                // set.
                car.SetActive(false);
                uazBody = car.AddComponent<Rigidbody>();
                // The car starts kinematic. AssertLoggedIn expects it to be non-kinematic after
                // sign-in, which is how the tests tell that the login made the garage car
                // drivable.
                uazBody.isKinematic = true;
                uaz = car.AddComponent<CarUpgrade>();
                uaz.rCC_CarControllerV3 = car.AddComponent<RCC_CarControllerV3>();
                // wheels stays empty. The only wheel is one RCC_WheelCollider set as the
                // front-left collider, with its own transform as the wheel model.
                uaz.wheels = new GameObject[0];
                RCC_WheelCollider wheel = new GameObject("Wheel").AddComponent<RCC_WheelCollider>();
                wheel.transform.SetParent(car.transform);
                wheel.gameObject.AddComponent<WheelCollider>();
                wheel.wheelModel = wheel.transform;
                uaz.rCC_CarControllerV3.FrontLeftWheelCollider = wheel;
                uaz.rCC_CarControllerV3.FrontLeftWheelTransform = wheel.transform;
                ChooserMat paint = car.AddComponent<ChooserMat>();
                paint.carUpgrade = uaz;
                paint.baseMat = new Material();
                paint.matsCars = new[] { new Material(), new Material(), new Material(), new Material(), new Material(), new Material() };
                car.AddComponent<SetCarInGarage>();
                car.AddComponent<VehicleDamage>().enabled = false;
                car.SetActive(true);
                // A new AccountManager_UI is made on each load. Part gives its login and password
                // fields objects of their own, which the dialog tests type into.
                accountUI = Part<AccountManager_UI>("AccountManager_UI");
            };
            // Loading runs the hook above. The single frame afterwards lets the new objects start
            // before the test acts.
            EngineHost.LoadScene("Garage");
            EngineHost.RunFrames(1);
        }

        private void Kept()
        {
            // The catalog holds a single item: Color_red, with class Color and the colour red.
            CatalogLocal catalog = new GameObject("CatalogLocal").AddComponent<CatalogLocal>();
            catalog.items = new List<CatalogLocal.CatalogLocalItem> { new CatalogLocal.CatalogLocalItem { ItemId = "Color_red", ItemClass = "Color", color = Color.red } };
            // ui is assigned here, so every later Garage load skips Kept.
            ui = Part<UI_Controller>("UI_Controller");
            ui.windows = new List<GameObject> { new GameObject("MainMenu") };
            ui.windows[0].transform.SetParent(ui.transform);
            ui.BG_Texture.AddComponent<Image>();
            foreach (string hud in new[] { "Quest_HUD_BG", "Quest_HUD" })
                new GameObject(hud).transform.SetParent(ui.transform);
            // Message and Connect become dialogs 0 and 1. Each gets a Text child and starts
            // inactive.
            foreach (string name in new[] { "Message", "Connect" })
            {
                GameObject dialog = new GameObject(name);
                new GameObject("Text").AddComponent<Text>().transform.SetParent(dialog.transform);
                dialog.SetActive(false);
                ui.dialogs.Add(dialog);
            }
            // The loading dialog is added third, so ui.dialogs[2] is the one the tests check. It
            // starts inactive and holds two car sprites.
            ui.loading = Part<AdviceOfLoading>("Loading", false);
            ui.loading.cars = new Sprite[2];
            ui.dialogs.Add(ui.loading.gameObject);
            // All three dialogs are parented to the UI_Controller object, so they live with the
            // kept canvas.
            foreach (GameObject dialog in ui.dialogs)
                dialog.transform.SetParent(ui.transform);
            ui.bg = ui.gameObject.AddComponent<CanvasRenderer>();
            menu = Part<MenuAvto_UI>("MenuAvto_UI");
            // AccountManager is made once, with the kept objects, while its UI is remade on every
            // load.
            new GameObject("AccountManager").AddComponent<AccountManager>();
        }

        /// <summary>What openMenu needs beside UI_Controller: the header, the HUD markers, the
        /// avatar icon, the daily-quest parts.</summary>
        private void MainMenu()
        {
            // The header and the HUD markers are kept with the canvas.
            Part<UI_Header>("Header").transform.SetParent(ui.transform);
            // The HUD manager is parented to the canvas. SoundData is a separate root object.
            new GameObject("Hud").AddComponent<bl_HudManager>().transform.SetParent(ui.transform);
            new GameObject("SoundData").AddComponent<SoundData>();
            ui.avatar = Part<UI_AvatarIcon>("Avatar");
            ui.avatar.icon = ui.avatar.gameObject.AddComponent<Image>();
            // Both daily-quest parts are made inactive and stored in their static instance fields,
            // where openMenu can reach them.
            UI_DailyQuest.instance = Part<UI_DailyQuest>("DailyQuest", false);
            DailyQuestController.instance = Part<DailyQuestController>("DailyQuestController", false);
            // One frame lets the new parts start before the test logs out or in.
            EngineHost.RunFrames(1);
        }

        private static PlayFabTitle.Account Account(string nick, string password)
        {
            // The display name set next is what the tests expect as PlayerData.username and as the
            // Photon DisplayName property.
            PlayFabTitle.Account account = PlayFabTitle.CreateAccount(nick, password);
            account.DisplayName = "Ivan";
            account.Data["car_1"] = new PlayFab.ClientModels.UserDataRecord { Value = UazSet };
            account.Data["car_current"] = new PlayFab.ClientModels.UserDataRecord { Value = "UAZ" };
            // A GC balance of 7. The dialog test expects PlayerData.gold to read 7 after sign-in.
            PlayFabTitle.SetBalance(account.PlayFabId, "GC", 7);
            return account;
        }

        private LoginPlayFabGPSCustom LoginScreen(bool testBuild)
        {
            // The screen is made inactive so testBulid is set before it starts. As the tests
            // assert, true shows the PC nickname form, and false signs in to Google Play Games on
            // its own.
            LoginPlayFabGPSCustom screen = Part<LoginPlayFabGPSCustom>("LoginScreen", false);
            screen.testBulid = testBuild;
            screen.gameObject.SetActive(true);
            return screen;
        }

        /// <summary>The player is signed in, the garage car shown and ready to drive.</summary>
        private void AssertLoggedIn(PlayFabTitle.Account account)
        {
            // The joined engine log is the failure message, so a failed sign-in shows what the
            // game logged.
            Assert.True(PlayerData.isLogin, string.Join("\n", EngineHost.Log));
            Assert.Equal(account.PlayFabId, PlayerData.PlayFabId);
            Assert.Equal("UAZ", PlayerData.car_current);
            // The menu must hold the garage UAZ, and the car must have left the kinematic state
            // the hook gave it.
            Assert.Same(uaz, menu.carUpgrade);
            Assert.False(uazBody.isKinematic);
        }

        // ---------- job 2: the nickname-and-password dialog ----------

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheLoginButtonLoadsThePlayerThenConnectsOrStartsTheTutorial(bool tutorial)
        {
            Garage();
            PlayFabTitle.Account account = Account("ivan", "secret");
            PlayerData.isTutorial = tutorial;
            accountUI.text_log_Login.text = "ivan";
            accountUI.text_log_Pass.text = "secret";

            // login shows the loading dialog at once, before any frame runs. The next two frames
            // finish the sign-in.
            accountUI.login();
            Assert.True(ui.dialogs[2].activeSelf);
            EngineHost.RunFrames(2);

            AssertLoggedIn(account);
            Assert.Equal(7, PlayerData.gold);
            Assert.Equal("Ivan", PlayerData.username);
            // With isTutorial set, the login is expected to end in scene_1. Otherwise it stays in
            // Garage and connects to Photon with the display name as a custom property.
            Assert.Equal(tutorial ? "scene_1" : "Garage", SceneManager.GetActiveScene().name);
            if (!tutorial)
            {
                Assert.True(PhotonNetwork.connected);
                Assert.Equal("Ivan", PhotonNetwork.player.CustomProperties["DisplayName"]);
            }
            // Connected or in the new scene, the loading dialog fades out.
            EngineHost.RunFrames(110);
            // After 110 more frames the loading dialog must be inactive in both cases.
            Assert.False(ui.dialogs[2].activeSelf);
        }

        [Fact]
        public void ANewPlayerAfterTheTutorialGetsTheUazAndConnects()
        {
            // Set before the garage loads, as for a player who has just finished the tutorial.
            PlayerData.isTutorialPrev = true;
            Garage();
            accountUI.text_log_Login.text = "ol";
            accountUI.text_log_Pass.text = "secret";
            // A two-letter nickname creates no account, so Accounts must still be empty.
            accountUI.login();
            EngineHost.RunFrames(2);
            Assert.Empty(PlayFabTitle.Accounts);
            accountUI.text_log_Login.text = "olga";
            // The longer nickname with the same password registers a new account. Three frames
            // cover the registration and the sign-in.
            accountUI.login();
            EngineHost.RunFrames(3);

            PlayFabTitle.Account account = PlayFabTitle.FindByUsername("olga");
            AssertLoggedIn(account);
            // The new account is saved with the same car set and current car that Account writes
            // for an existing player.
            Assert.Equal(UazSet, account.Data["car_1"].Value);
            Assert.Equal("UAZ", account.Data["car_current"].Value);
            Assert.True(PhotonNetwork.connected);
            EngineHost.RunFrames(110);
            Assert.False(ui.dialogs[2].activeSelf);
        }

        // ---------- job 3: LoginPlayFabGPSCustom ----------

        [Fact]
        public void GooglePlayGamesSignsInThroughPlayFabAndTheFailurePanelStaysHidden()
        {
            Garage();
            // A player whose Google account is linked (the stand-in's auth code stands for it).
            PlayFabTitle.Account account = Account("ivan", "secret");
            account.GoogleId = "local-auth-code-" + Social.localUser.id;
            // This is not a test build, so the screen signs in to Google Play Games by itself.
            // After one frame the local user is authenticated, the loading dialog and the panel
            // are shown, and the PC form stays hidden.
            LoginPlayFabGPSCustom screen = LoginScreen(false);
            EngineHost.RunFrames(1);
            Assert.True(Social.localUser.authenticated);
            Assert.True(ui.dialogs[2].activeSelf);
            Assert.True(screen.panel.activeSelf);
            Assert.False(screen.LoginPC.activeSelf);

            // Two more frames finish the PlayFab sign-in and hide the panel.
            EngineHost.RunFrames(2);
            AssertLoggedIn(account);
            Assert.False(screen.panel.activeSelf);
            Assert.True(PhotonNetwork.connected);

            // Five seconds on, the check of LoginGPG finds the sign-in done.
            EngineHost.RunFrames(260);
            // 260 frames later the failure panel must still be hidden.
            Assert.False(screen.FailLoginGPS.activeSelf);
        }

        [Fact]
        public void ThePcFormOfATestBuildLogsInWithNicknameAndPassword()
        {
            Garage();
            PlayFabTitle.Account account = Account("ivan", "secret");
            // A test build shows the PC form and does not sign in to Google.
            LoginPlayFabGPSCustom screen = LoginScreen(true);
            EngineHost.RunFrames(1);
            Assert.True(screen.LoginPC.activeSelf);
            Assert.False(Social.localUser.authenticated);

            screen.nickname.text = "ivan";
            screen.password.text = "secret";
            // LoginPlayfabPC hides the panel at once. The sign-in itself completes over the next
            // two frames.
            screen.LoginPlayfabPC();
            Assert.False(screen.panel.activeSelf);
            EngineHost.RunFrames(2);

            AssertLoggedIn(account);
            Assert.True(PhotonNetwork.connected);
        }

        [Fact]
        public void APlayFabRefusalShowsItsPanelAndKeepsTheLoginScreen()
        {
            Garage();
            LoginPlayFabGPSCustom screen = LoginScreen(true);
            EngineHost.RunFrames(1);

            // Not signed in to Google: PlayFab gets no auth code and refuses.
            screen.LoginPlayFabGoogle();
            // One frame later FailLoginPlayfab is shown, the panel is still up and nobody is
            // logged in.
            EngineHost.RunFrames(1);

            Assert.True(screen.FailLoginPlayfab.activeSelf);
            Assert.True(screen.panel.activeSelf);
            Assert.False(PlayerData.isLogin);
        }

        [Fact]
        public void LogOutLeavesEverySocialNetworkAndGoesBackToSceneZero()
        {
            Garage();
            // LogOut opens the main menu, so the header, HUD, avatar and daily-quest parts must
            // exist first.
            MainMenu();
            Make<SocialController>();
            LoginPlayFabGPSCustom screen = LoginScreen(true);
            EngineHost.RunFrames(1);
            // The login state is set by hand and each social network is signed in, so LogOut has
            // something to leave.
            PlayerData.isLogin = true;
            PlayerData.username = "Ivan";
            Social.localUser.Authenticate(null);
            FB.Init();
            FB.LogInWithReadPermissions();
            VkApi.VkApiInstance.Login();

            // LogOut opens MainMenu as the last window and puts the username in the header at
            // once. The sign-outs and the load of emptyScene are checked one frame later.
            screen.LogOut();
            Assert.Equal("MainMenu", ui.windowsPath[ui.windowsPath.Count - 1]);
            Assert.Equal("Ivan", UI_Header.instance.title.text);
            EngineHost.RunFrames(1);

            Assert.False(FB.IsLoggedIn);
            Assert.False(VkApi.VkApiInstance.IsUserLoggedIn);
            Assert.False(Social.localUser.authenticated);
            Assert.Equal("emptyScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PlayersLogOutAndInAgainInTurn()
        {
            // No daily reward on offer: each loaded garage opens the main menu, which waits for the login.
            rewardOnOffer = false;
            Garage();
            Make<SocialController>().transform.SetParent(ui.transform);
            LoginPlayFabGPSCustom screen = LoginScreen(true);
            screen.transform.SetParent(ui.transform);
            // Three accounts take turns. On the first pass nobody is logged in, so it goes
            // straight to the form.
            foreach (string nick in new[] { "ivan", "olga", "lev" })
            {
                PlayFabTitle.Account account = Account(nick, "secret");
                if (PlayerData.isLogin)
                {
                    if (nick == "olga")
                        MainMenu(); // made once, after the first login
                    screen.LogOut();
                    // Both the login and the Photon connection must be gone as soon as LogOut
                    // returns.
                    Assert.False(PlayerData.isLogin || PhotonNetwork.connected);
                    EngineHost.RunFrames(1);
                    // The loading chain brings the garage back with the login form.
                    EngineHost.LoadScene("Garage");
                    EngineHost.RunFrames(110);
                    // After the garage reload and 110 frames, the PC form is shown again.
                    Assert.True(screen.LoginPC.activeSelf);
                }
                screen.nickname.text = nick;
                screen.password.text = "secret";
                screen.LoginPlayfabPC();
                EngineHost.RunFrames(2);
                AssertLoggedIn(account);
                Assert.True(PhotonNetwork.connected);
                EngineHost.RunFrames(110);
                Assert.False(ui.dialogs[2].activeSelf);
                // After each sign-in, windowsPath must hold exactly MainMenu and nothing may be
                // left queued in windowsForOpenAfterLoading.
                Assert.Equal(new[] { "MainMenu" }, ui.windowsPath); // what waited for the login is open
                Assert.Empty(ui.windowsForOpenAfterLoading);
            }
        }

        [Fact]
        public void AfterLogOutAndANewLoginTheWorldSpawnsTheCurrentCar()
        {
            rewardOnOffer = false;
            PlayerPrefs.SetString("isTutorial", "false");
            // scene_1 joins the build list at index 2 so the OpenWorld mode can load it.
            EngineHost.BuildScenes.Insert(2, "scene_1");
            // These hooks give emptyScene, LoadGame and scene_1 the components that the log-out
            // chain and the world load run through.
            EngineHost.SceneHooks["emptyScene"] = () => new GameObject("emptyScene").AddComponent<emptyScene>();
            EngineHost.SceneHooks["LoadGame"] = () =>
            {
                AdviceOfLoading advice = Part<AdviceOfLoading>("AdviceOfLoading", false);
                advice.cars = new Sprite[2];
                advice.gameObject.SetActive(true);
                new GameObject("LoadGarage").AddComponent<LoadGarage>();
            };
            EngineHost.SceneHooks["scene_1"] = () =>
            {
                RCC_PhotonDemo demo = Part<RCC_PhotonDemo>("PhotonDemo", false);
                // point0 under SpawnPoint sits at (10, 0, 5), the position the test expects the
                // spawned car to take.
                demo.spawnPoint = Child(null, "SpawnPoint").transform;
                Child(demo.spawnPoint, "point0").transform.position = new Vector3(10, 0, 5);
                demo.gameObject.SetActive(true);
            };
            GameObject prefab = new GameObject("UAZ_Hunter");
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<RCC_CarControllerV3>();
            // The prefab is kept across loads, so the registered resource still exists when
            // scene_1 spawns from it.
            Object.DontDestroyOnLoad(prefab);
            EngineHost.RegisterResource("PhotonVehicles/UAZ_Hunter", prefab);
            Garage();
            Make<SocialController>().transform.SetParent(ui.transform);
            Part<UI_SelectMode>("SelectMode").transform.SetParent(ui.transform);
            UI_Connect.instance = Part<UI_Connect>("Connect", false); // the closed lobby window
            UI_Connect.instance.transform.SetParent(ui.transform);
            LoginPlayFabGPSCustom screen = LoginScreen(true);
            screen.transform.SetParent(ui.transform);
            PlayFabTitle.Account account = Account("ivan", "secret");
            // The same account signs in twice. The second time follows LogOut and 110 frames,
            // which must end back in Garage.
            for (int login = 0; login < 2; login++)
            {
                if (login == 1)
                {
                    MainMenu();
                    screen.LogOut();
                    EngineHost.RunFrames(110);
                    Assert.Equal("Garage", SceneManager.GetActiveScene().name);
                }
                screen.nickname.text = "ivan";
                screen.password.text = "secret";
                screen.LoginPlayfabPC();
                EngineHost.RunFrames(2);
            }
            AssertLoggedIn(account);

            // OpenWorld loads scene_1. Sixty frames cover the load and the spawn.
            Object.FindObjectOfType<UI_SelectMode>().click("OpenWorld");
            EngineHost.RunFrames(60);

            Assert.Equal("scene_1", SceneManager.GetActiveScene().name);
            // Single requires exactly one spawned copy. The registered prefab itself is named
            // plainly UAZ_Hunter, so the "(" in the prefix leaves it out.
            RCC_CarControllerV3 car = Object.FindObjectsOfType<RCC_CarControllerV3>().Single(c => c.name.StartsWith("UAZ_Hunter("));
            Assert.Equal(new Vector3(10, 0, 5), car.transform.position);
            // No exception line may appear in the log anywhere in the flow.
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
        }

        // ---------- job 3: the test account screen ----------

        [Fact]
        public void TheTestAccountScreenSignsInAndCountsFacebookFriendsUntilLogOut()
        {
            PlayFabTitle.Account tester = PlayFabTitle.CreateAccount("test_player", "PASSWORD_PLACEHOLDER");
            // Two Facebook friends are added for the friend count.
            FB.LocalUser.Friends.Add(new FBLocalUser("2", "Pal"));
            FB.LocalUser.Friends.Add(new FBLocalUser("3", "Lev"));
            // The screen is made active at once and its VK panel is hidden afterwards. Two frames
            // later the test account is current, the PlayFab panel is hidden and the VK panel is
            // shown again.
            PlayFabLoginTestVK screen = Part<PlayFabLoginTestVK>("AccountScreen");
            screen.panelLoginVK.SetActive(false);
            Part<vk_exmpl>("VK");
            Facebooktest facebook = Part<Facebooktest>("Facebook");
            EngineHost.RunFrames(2);
            Assert.Same(tester, PlayFabTitle.Current);
            Assert.False(screen.panelLoginPlayfab.activeSelf);
            Assert.True(screen.panelLoginVK.activeSelf);

            // LoginGPG swaps the login button for the logout button and links a Google id to an
            // account.
            screen.LoginGPG();
            EngineHost.RunFrames(1);
            Assert.False(screen.btnLoginGPG.activeSelf);
            Assert.True(screen.btnLogoutGPG.activeSelf);
            Assert.NotNull(PlayFabTitle.Accounts.Find(a => a.GoogleId != null));

            facebook.Login();
            EngineHost.RunFrames(1);
            // With the two friends added, the count text reads 2/3. After LogOut it reads 0/3,
            // Facebook is signed out and the test account is still current.
            Assert.Equal("2/3", screen.txcoutn.text);
            Assert.True(facebook.btnLogout.activeSelf);

            screen.LogOut();
            EngineHost.RunFrames(2);
            Assert.Equal("0/3", screen.txcoutn.text);
            Assert.False(FB.IsLoggedIn);
            Assert.True(facebook.btnLogin.activeSelf);
            Assert.Same(tester, PlayFabTitle.Current);
        }
    }
}
