/*
 * Exercises the tutorial run, first-time hints, the loading tip screen, the garage camera and
 * several small sample components by building their objects by hand and driving frames through
 * EngineHost. Obj and Set are the shared helpers: Obj makes named, optionally parented and
 * optionally inactive objects, and Set writes private fields by reflection. BuildTutorial is
 * registered as the "tutorial" scene hook so the scene is built at load time, and the test then
 * steps it with nextStep, trigger messages, key presses and frame counts. Singletons the tests
 * assign are cleared on Dispose, so each test starts without them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Tutorial
{
    /// <summary>The tutorial, first-time hints, loading tips, the garage camera and the small samples.</summary>
    public class TutorialTests : EngineTest, System.IDisposable
    {
        /// <summary>
        /// Keeps the objects BuildTutorial creates so the first test can drive and check them after
        /// the scene hook has run; windows and points are filled by index, so windows[i] is the
        /// i-th child under ScreensParent.
        /// </summary>
        private sealed class TutorialScene
        {
            public UI_Tutorial ui;
            public GameObject car, chat;
            public VehicleDamage damage;
            public GameObject[] windows = new GameObject[16];
            public GameObject[] points = new GameObject[4];
            public WinchUI winch;
        }

        /// <summary>
        /// The parent is set before SetActive, so an object made with active false starts hidden
        /// under its parent; the tests later expect several of these hidden objects to be switched
        /// on.
        /// </summary>
        private static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// Only non-public instance fields match these flags; a public, static or misspelled name
        /// makes GetField return null, and the SetValue call then throws NullReferenceException.
        /// </summary>
        private static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>The scene's singletons set here are cleared, so no other test sees them.</summary>
        void System.IDisposable.Dispose()
        {
            // Each singleton a test may have set is nulled before the remaining disposal runs, so
            // a later test cannot pick up a stale instance.
            UI_Tutorial.instance = null;
            AdviceManager.instance = null;
            camMainMenu.instance = null;
            UI_Controller.instance = null;
            Localisation.instanceLocalisation = null;
            Dispose();
        }

        /// <summary>What the "tutorial" scene holds: the quality tuner, the car with its damage and
        /// winch, the tutorial canvas with 16 windows, 4 checkpoints and the winch UI.</summary>
        private static TutorialScene BuildTutorial()
        {
            TutorialScene s = new TutorialScene();
            // The camera exists before the car, and the first test reads
            // RCC_Camera.instance.playerCar after the damage and repair steps.
            new GameObject("RCC Camera").AddComponent<RCC_Camera>();
            GameObject aqc = Obj("AQC");
            aqc.AddComponent<FPSCounter>().tx = Obj("fps", aqc).AddComponent<Text>();
            aqc.AddComponent<AQC>().ql = new[] { new QualityLevels { Resolution = 50, CamDist = 100, LOD = 1 } };

            // The car carries a BoxCollider, so Enter can pass it to the checkpoints through
            // GetComponent<Collider>.
            s.car = new GameObject("UAZ") { tag = "Player" };
            s.car.AddComponent<Rigidbody>();
            s.car.AddComponent<BoxCollider>();
            s.car.AddComponent<PhotonView>();
            s.car.AddComponent<RCC_CarControllerV3>();
            CarUpgrade upgrade = s.car.AddComponent<CarUpgrade>();
            upgrade.carName = "UAZ";
            upgrade.engine = new CatalogLocal.CatalogLocalItem { speed = 1 };
            upgrade.def = new CarCharDefault.CarCharDefault_Item { speed_max = 120 };
            s.car.AddComponent<HelpManager>().repairIcon = Obj("repairIcon", s.car, false);
            s.damage = s.car.AddComponent<VehicleDamage>();
            s.damage.carUpgrade = upgrade;
            // Because inert is inactive, the components on it get no Update calls, yet
            // VehicleDamage can still hold references to them.
            GameObject inert = Obj("inert", null, false);
            s.damage.carInner = inert.AddComponent<CarInnerCharacteristics>();
            s.damage.fuelController = inert.AddComponent<FuelController2>();
            s.damage.smoke = Obj("smoke", s.car, false);
            s.damage.kuzovNormal = Obj("kuzovNormal", s.car);
            s.damage.kuzovCrash = Obj("kuzovCrash", s.car, false);
            // Health starts at 1000; the test expects 0 after the damage step and 1000 again after
            // the repair step.
            s.damage.vehicleHealth = s.damage.currentHealth = 1000;
            s.damage.detachableParts = new List<DetachablePart>();
            Winch winch = s.car.AddComponent<Winch>();
            // _hook and _torquePoint are private, so they are written through Set rather than
            // assigned.
            Set(winch, "_hook", Obj("hook", s.car).transform);
            Set(winch, "_torquePoint", Obj("torquePoint", s.car).transform);
            winch.winchPoint = Obj("winchPoint", s.car).AddComponent<TowPoint>();
            winch.winchPoint.ropeGo = Obj("rope", s.car, false);
            winch.winchPoint.ropeBone = Obj("ropeBone", s.car);
            s.winch = Obj("WinchUI").AddComponent<WinchUI>();
            // The winch controls and both error panels start hidden and only the winch button is
            // visible, matching what the winch step expects at its start.
            Set(s.winch, "_controllButtons", Obj("winchControls", s.winch.gameObject, false));
            Set(s.winch, "_winchButton", Obj("winchButton", s.winch.gameObject));
            Set(s.winch, "m_DistanceErrorUI", Obj("distanceError", s.winch.gameObject, false));
            Set(s.winch, "m_CarErrorUI", Obj("carError", s.winch.gameObject, false));

            GameObject canvas = Obj("TutorialCanvas");
            UI_Tutorial ui = s.ui = canvas.AddComponent<UI_Tutorial>();
            ui.myCar = s.car;
            ui.myCar_Kuzov = Obj("cargoBody", s.car, false);
            ui.myCar_Gruz = Obj("cargo", s.car, false);
            ui.myCar_Arrow = Obj("arrow", s.car, false);
            ui.respawnPoint = Obj("respawn").transform;
            // A car that leaves the course is expected to be put back here, at (0,1,0).
            ui.respawnPoint.position = new Vector3(0, 1, 0);
            ui.spawnPoint_Winch = Obj("winchSpawn").transform;
            // The winch step is expected to move the car here; the first test places the camera
            // and rock relative to (50,0,50).
            ui.spawnPoint_Winch.position = new Vector3(50, 0, 50);
            ui.controlBtns = Obj("controls", canvas);
            ui.btns = Obj("buttons", canvas);
            s.chat = Obj("chat", canvas);
            // The array holds chat and a null entry; the first test expects chat to be off after
            // start and no UI_Tutorial frame in the log at the end.
            ui.forDisableIfTutorial = new[] { s.chat, null };
            ui.ScreensParent = Obj("screens", canvas).transform;
            // Sixteen windows are created; the test checks windows 0, 1, 2, 7, 14 and 15 at their
            // steps.
            for (int i = 0; i < s.windows.Length; i++)
                s.windows[i] = Obj("window" + i, ui.ScreensParent.gameObject);
            ui.PointsParent = Obj("points").transform;
            for (int i = 0; i < s.points.Length; i++)
            {
                s.points[i] = Obj("point" + i, ui.PointsParent.gameObject);
                // The checkpoints sit at z = 100, 200, 300 and 400; the stray test puts the car at
                // z = 401, just past the last one.
                s.points[i].transform.position = new Vector3(0, 0, 100 * (i + 1));
                s.points[i].AddComponent<BoxCollider>().isTrigger = true;
                s.points[i].AddComponent<TutorialPoint>();
            }
            return s;
        }

        private static void Enter(TutorialScene s, int point)
        {
            // SendMessage calls OnTriggerEnter on every component of the checkpoint with the car's
            // collider, so no physics step or real overlap is needed.
            s.points[point].SendMessage("OnTriggerEnter", s.car.GetComponent<Collider>());
        }

        // Job 1: steps 0 to 25 through the window buttons (nextStep), the checkpoints, the winch and
        // the timed steps; a stray car comes back; damage and repair; the end is saved and the
        // garage loads after LoadGame.
        [Fact]
        public void TheTutorialRunsToItsEndAndTheGarageLoadsAfter()
        {
            TutorialScene s = null;
            // The hook is registered before LoadScene so that s is assigned by the lambda while
            // the scene loads.
            EngineHost.SceneHooks["tutorial"] = () => s = BuildTutorial();
            EngineHost.SceneHooks["LoadGame"] = Program.FillLoadGame;
            EngineHost.LoadScene("tutorial");
            // After 30 start-up frames the tutorial is expected at step 0 with the chat hidden and
            // the screen width at 960; the final step restores 1920.
            EngineHost.RunFrames(30);
            UI_Tutorial ui = s.ui;
            Assert.Equal(0, ui.step);
            Assert.False(s.chat.activeSelf);
            Assert.Equal(960, Screen.width);

            ui.nextStep();
            Assert.True(s.windows[0].activeSelf);
            Assert.False(ui.controlBtns.activeSelf || ui.btns.activeSelf);
            ui.nextStep();
            ui.nextStep();
            Assert.Equal(3, ui.step);
            Assert.True(s.points[0].activeSelf && !s.points[1].activeSelf);
            Assert.False(s.windows[1].activeSelf);

            // With step at 3, moving the car to z = 401 drops the step back to 2 within one frame
            // and places the car at the respawn point.
            s.car.transform.position = new Vector3(0, 0, 401);
            EngineHost.RunFrames(1);
            Assert.Equal(2, ui.step);
            Assert.Equal(ui.respawnPoint.position, s.car.transform.position);
            Assert.True(s.windows[1].activeSelf);
            ui.nextStep();
            // Step goes 2 to 3 by nextStep, then 3 to 4 on the first entry; the second entry into
            // the same checkpoint leaves it at 4.
            Enter(s, 0);
            Enter(s, 0);
            Assert.Equal(4, ui.step);
            Assert.True(s.windows[2].activeSelf);

            // 4 to 5 by nextStep, 6 by checkpoint 1, then 7 and 8 by two more nextStep calls.
            ui.nextStep();
            Enter(s, 1);
            ui.nextStep();
            ui.nextStep();
            Assert.Equal(8, ui.step);
            Assert.True(ui.myCar_Gruz.activeSelf && s.points[2].activeSelf);
            Enter(s, 2);
            Assert.Equal(9, ui.step);
            Assert.False(ui.myCar_Gruz.activeSelf || ui.myCar_Kuzov.activeSelf);

            // Step 10 wrecks the car: health 0, crash body and smoke shown, and the camera's
            // playerCar becomes a child of the car transform.
            ui.nextStep();
            Assert.Equal(0, s.damage.currentHealth);
            Assert.True(s.damage.kuzovCrash.activeSelf && s.damage.smoke.activeSelf && s.damage.isDestroy);
            Assert.Same(s.car.transform, RCC_Camera.instance.playerCar.parent);
            // Step 11 repairs the car and points the camera at the car itself; step 12 then
            // arrives on its own within six frames.
            ui.nextStep();
            Assert.Equal(1000, s.damage.currentHealth);
            Assert.True(s.damage.kuzovNormal.activeSelf && !s.damage.kuzovCrash.activeSelf && !s.damage.smoke.activeSelf);
            Assert.Equal(60f, s.car.GetComponent<RCC_CarControllerV3>().maxspeed);
            Assert.Same(s.car.transform, RCC_Camera.instance.playerCar);
            EngineHost.RunFrames(6);
            Assert.Equal(12, ui.step);
            Assert.True(ui.btns.activeSelf && s.windows[7].activeSelf);

            // Four calls take the step from 12 to 16, where the arrow and the last checkpoint
            // appear.
            for (int i = 0; i < 4; i++)
                ui.nextStep();
            Assert.True(ui.myCar_Arrow.activeSelf && s.points[3].activeSelf);
            Enter(s, 3);
            Assert.Equal(17, ui.step);
            Assert.False(ui.myCar_Arrow.activeSelf);
            // 17 to 18 by nextStep; the move to 19 and to the winch spawn point comes from frames
            // alone.
            ui.nextStep();
            EngineHost.RunFrames(6);
            Assert.Equal(19, ui.step);
            Assert.Equal(ui.spawnPoint_Winch.position, s.car.transform.position);
            ui.nextStep();
            // The camera at (50,1,50) keeps its default rotation and looks along +z, so a ray
            // through the screen centre meets the rock 30 units ahead at (50,1,80).
            Camera cam = Obj("camera").AddComponent<Camera>();
            cam.tag = "MainCamera";
            cam.transform.position = new Vector3(50, 1, 50);
            Obj("rock").AddComponent<BoxCollider>().transform.position = new Vector3(50, 1, 80);
            EngineHost.SetPointer(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            s.winch.ShowTargetsUI(); // the winch button, then a right click on the rock
            EngineHost.RunFrames(30);
            // One right click with the pointer on the rock moves the step to 21.
            EngineHost.PressKey(KeyCode.Mouse1);
            EngineHost.RunFrames(1);
            Assert.Equal(21, ui.step);
            // Step 21 is timed: it still holds after 240 frames and has passed to 22 within 15
            // more.
            EngineHost.RunFrames(240);
            Assert.Equal(21, ui.step);
            EngineHost.RunFrames(15);
            Assert.Equal(22, ui.step);
            Assert.True(s.windows[14].activeSelf);

            ui.nextStep();
            EngineHost.RunFrames(6);
            Assert.Equal(24, ui.step);
            Assert.True(s.windows[15].activeSelf);
            // By step 24 the end of the tutorial is saved as the string "false" under
            // "isTutorial".
            Assert.Equal("false", PlayerPrefs.GetString("isTutorial"));
            ui.nextStep();
            Assert.Equal(1920, Screen.width);
            // The last nextStep loads LoadGame on the next frame, and FillLoadGame's scene moves
            // on to Garage within five frames.
            EngineHost.RunFrames(1);
            Assert.Equal("LoadGame", SceneManager.GetActiveScene().name);
            EngineHost.RunFrames(5);
            Assert.Equal("Garage", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain(EngineHost.Log, l => l.Contains("at UI_Tutorial") || l.Contains("at TutorialPoint"));
        }

        // Job 2: the hint of a target shows on its second enable, hides with the target and is gone
        // after 10 s; later enables do not bring it back.
        [Fact]
        public void AHintShowsOnTheSetEnableAndGoesAfterTenSeconds()
        {
            GameObject target = Obj("ShopButton", null, false), hint = Obj("ShopHint", null, false);
            AdviceManager manager = Make<AdviceManager>();
            // The hint belongs to the target's second enable; one frame lets the manager start
            // before the target is toggled.
            manager.advices = new[] { new Advice { target = target, advice = hint, countEnable = 2 } };
            EngineHost.RunFrames(1);

            target.SetActive(true);
            Assert.False(hint.activeSelf);
            target.SetActive(false);
            target.SetActive(true);
            Assert.True(hint.activeSelf);
            // The enable count is saved under "advice" plus the target's name, here 2 after two
            // enables.
            Assert.Equal(2, PlayerPrefs.GetInt("adviceShopButton"));
            // Nine frames of 1 s each: at 9 s the hint still exists and is active.
            EngineHost.RunFrames(9, 1f);
            Assert.True(hint != null && hint.activeSelf);
            target.SetActive(false);
            Assert.False(hint.activeSelf);
            // Two more seconds bring the total to 11 s, and the hint object has been destroyed, so
            // Unity's null comparison is true.
            EngineHost.RunFrames(2, 1f);
            Assert.True(hint == null);
            target.SetActive(true);
            // The third enable still counts and saves 3, though the destroyed hint cannot return.
            Assert.Equal(3, PlayerPrefs.GetInt("adviceShopButton"));
        }

        // Job 2: a target placed with no hint object still counts and saves its enables.
        [Fact]
        public void ATargetWithNoHintCountsAndSavesItsEnables()
        {
            GameObject target = Obj("GarageButton", null, false);
            target.AddComponent<AdviceTarget>().needActivate = 1;
            target.SetActive(true);
            // The assertion reads the PlayerPrefs file on disk, so the enable must have written
            // the key there, not only to memory.
            Assert.Contains("adviceGarageButton", System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt")));
        }

        // Job 2: the loading screen's tip changes first after about 5 s, then every 15 s; the bar
        // fills at its speed; hide fills it and starts the fade.
        [Fact]
        public void TheLoadingTipChangesEveryFifteenSecondsAndHideFillsTheBar()
        {
            Make<Localisation>();
            // The UI controller is inactive with alpha 1 so the fade started by hide can be seen
            // as alpha dropping to 0.
            UI_Controller.instance = Obj("UI", null, false).AddComponent<UI_Controller>();
            UI_Controller.instance.alpha = 1;
            GameObject screen = Obj("Loading", null, false);
            AdviceOfLoading loading = screen.AddComponent<AdviceOfLoading>();
            loading.tx_advice = Obj("tip").AddComponent<Text>();
            loading.img = Obj("car").AddComponent<Image>();
            loading.progressBar = Obj("bar").AddComponent<Image>();
            loading.progressBar.fillAmount = 0;
            loading.cars = new[] { new Sprite(), new Sprite() };
            loading.speedLoading = 0.5f;
            screen.SetActive(true);
            // The raw key must not show, so the tip text has been replaced when the screen is
            // enabled; the car image is expected to be the second sprite.
            Assert.DoesNotContain("adviceLoading", loading.tx_advice.text);
            Assert.Same(loading.cars[1], loading.img.sprite);

            // Eight frames of 0.125 s make 1 s; at speed 0.5 the bar reaches 0.5.
            EngineHost.RunFrames(8, 0.125f);
            Assert.Equal(0.5f, loading.progressBar.fillAmount);
            Assert.False(loading.isCanHide);
            // "x" is a marker: it survives to 6 s in total and has been replaced by 7 s.
            loading.tx_advice.text = "x";
            EngineHost.RunFrames(5, 1f);
            Assert.Equal("x", loading.tx_advice.text);
            EngineHost.RunFrames(1, 1f);
            Assert.NotEqual("x", loading.tx_advice.text);
            // After that change the marker survives 15 more seconds and is replaced on the
            // sixteenth.
            loading.tx_advice.text = "x";
            EngineHost.RunFrames(15, 1f);
            Assert.Equal("x", loading.tx_advice.text);
            EngineHost.RunFrames(1, 1f);
            Assert.NotEqual("x", loading.tx_advice.text);

            loading.progressBar.fillAmount = 0.3f;
            // From 0.3 the bar is expected full within one frame, with isCanHide set and the
            // controller's alpha timer started at 0.
            loading.hide();
            EngineHost.RunFrames(1);
            Assert.Equal(1f, loading.progressBar.fillAmount);
            Assert.True(loading.isCanHide && UI_Controller.instance.isTimerAlpha);
            Assert.Equal(0f, UI_Controller.instance.alpha);
        }

        // Job 3: the garage camera settles behind the chosen car's point at that car's distance and
        // height, looking at it.
        private static camMainMenu MenuCamera()
        {
            // Builds the garage camera with an EventSystem and two car points; point1 stays at the
            // origin with no rotation.
            Obj("EventSystem").AddComponent<EventSystem>();
            GameObject camGo = Obj("Main Camera");
            camGo.tag = "MainCamera";
            camGo.AddComponent<Camera>();
            camMainMenu cam = camGo.AddComponent<camMainMenu>();
            cam.point1 = Obj("point1");
            cam.point2 = Obj("point2");
            return cam;
        }

        [Fact]
        public void TheGarageCameraFollowsTheChosenCar()
        {
            camMainMenu cam = MenuCamera();
            GameObject camGo = cam.gameObject;
            // Car 2's point is at (10,1,0) facing +x (yaw 90).
            cam.point2.transform.position = new Vector3(10, 1, 0);
            cam.point2.transform.rotation = Quaternion.Euler(0, 90, 0);
            EngineHost.RunFrames(1);

            cam.ChoseCar(2);
            EngineHost.RunFrames(400);
            // 400 frames let the camera settle: 6 units behind the point along -x gives x = 10 - 6
            // = 4, and y = 2.45 is 1.45 above it; looking along (6,-0.7,0) from there aims at
            // (10,1.75,0).
            Assert.Equal(6f, cam.distance);
            Assert.True(Vector3.Distance(new Vector3(4, 2.45f, 0), camGo.transform.position) < 0.01f);
            Assert.True(Vector3.Dot(new Vector3(6, -0.7f, 0).normalized, camGo.transform.forward) > 0.9999f);

            cam.ChoseCar(1);
            EngineHost.RunFrames(400);
            // For car 1 at the origin facing +z the camera settles 5 units behind at z = -5 and
            // 1.11 up.
            Assert.True(Vector3.Distance(new Vector3(0, 1.11f, -5), camGo.transform.position) < 0.01f);
        }

        // Job 3: on car 2 a one-finger swipe turns the car's pivot and lowers the camera; a
        // two-finger pinch zooms in.
        [Fact]
        public void ASwipeTurnsTheCarAndMovesTheCameraAndAPinchZooms()
        {
            camMainMenu cam = MenuCamera();
            EngineHost.RunFrames(1);
            cam.ChoseCar(2);
            // A one-finger move of (10,-20) pixels is expected to turn point2 to yaw 5 and leave
            // height at 1.85.
            EngineHost.SetTouches(new Touch { phase = TouchPhase.Moved, deltaPosition = new Vector2(10, -20) });
            EngineHost.RunFrames(1);
            Assert.Equal(5f, cam.point2.transform.eulerAngles.y, 3);
            Assert.Equal(1.85f, cam.height, 3);
            // The previous finger positions are position minus deltaPosition, 110 and 190, so the
            // gap grows from 80 to 100 pixels; distance is expected at 5.68.
            EngineHost.SetTouches(new Touch { position = new Vector2(100, 0), deltaPosition = new Vector2(-10, 0) }, new Touch { position = new Vector2(200, 0), deltaPosition = new Vector2(10, 0) });
            EngineHost.RunFrames(1);
            Assert.Equal(5.68f, cam.distance, 3);
        }

        // Job 4: Benchmark03 spawns its yellow "@" labels.
        [Fact]
        public void Benchmark03SpawnsItsLabels()
        {
            // One frame after start, five labels exist, each "@" at size 96, centred and yellow
            // (1,1,0,1).
            Make<Benchmark03>().NumberOfNPC = 5;
            EngineHost.RunFrames(1);
            TextMeshPro[] labels = Object.FindObjectsOfType<TextMeshPro>();
            Assert.Equal(5, labels.Length);
            Assert.All(labels, l => Assert.True(l.text == "@" && l.fontSize == 96 && l.alignment == TextAlignmentOptions.Center && l.color == new Color(1, 1, 0, 1)));
        }

        // Job 4: VertexShakeB shakes its characters in place every 0.1 s, each keeping its size within
        // 5%, without moving textInfo's own vertices, and keeps shaking after the text grows.
        [Fact]
        public void VertexShakeBShakesTheCharactersAndFollowsTextChanges()
        {
            TextMeshPro text = Make<TextMeshPro>("label");
            text.text = "ab";
            text.gameObject.AddComponent<VertexShakeB>();
            // The textInfo vertices are copied before the first frame to check later that the
            // shake never writes into them.
            Vector3[] source = (Vector3[])text.textInfo.meshInfo[0].vertices.Clone();
            EngineHost.RunFrames(1);
            Vector3[] first = text.mesh.vertices;
            // "ab" gives two quads of four vertices each, 8 in all.
            Assert.Equal(8, first.Length);
            Assert.NotEqual(source, first);
            // The distance between vertices 0 and 2 is the first character's diagonal; a shaken
            // size within 5% plus 0.01 and a centre moved at most 0.1 mean it shook in place.
            float diagonal = Vector3.Distance(source[0], source[2]);
            float shaken = Vector3.Distance(first[0], first[2]);
            Assert.InRange(shaken, diagonal * 0.95f - 0.01f, diagonal * 1.05f + 0.01f);
            Assert.InRange(Vector3.Distance((source[0] + source[2]) / 2, (first[0] + first[2]) / 2), 0f, 0.1f); // shaken in place
            EngineHost.RunFrames(6);
            Assert.NotEqual(first, text.mesh.vertices);
            Assert.Equal(source, text.textInfo.meshInfo[0].vertices);

            text.text = "ab cd";
            Vector3[] grown = (Vector3[])text.textInfo.meshInfo[0].vertices.Clone();
            EngineHost.RunFrames(6);
            // "ab cd" gives 16 vertices, four quads of four, one per letter, and the new mesh
            // still differs from the fresh textInfo vertices.
            Assert.Equal(16, text.mesh.vertices.Length);
            Assert.NotEqual(grown, text.mesh.vertices);
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
        }

        // Job 5: MB_ExampleMover swings its axis by sin(time) around 5.
        [Fact]
        public void ExampleMoverSwingsAlongItsAxis()
        {
            MB_ExampleMover mover = Make<MB_ExampleMover>();
            // Axis 1 is y; after 25 frames the position is (5, 5·sin(Time.time), 5) with y between
            // 1 and 5.
            mover.axis = 1;
            EngineHost.RunFrames(25);
            Vector3 p = mover.transform.position;
            Assert.Equal(new Vector3(5, 5 * Mathf.Sin(Time.time), 5), p);
            Assert.True(p.y > 1f && p.y < 5f);
        }

        // Job 5: the fill mirrors the scrollbar; the button mutes both controls and restores them.
        [Fact]
        public void ScrollbarFillsMutesAndRestores()
        {
            UI_Scrollbar bar = Make<UI_Scrollbar>();
            bar.bgFilled = Obj("fill").AddComponent<Image>();
            bar.scrollBar = Obj("scrollbar").AddComponent<Scrollbar>();
            bar.slider = Obj("slider").AddComponent<Slider>();
            bar.btnState = Obj("button").AddComponent<Image>();
            bar.btnImgEnabled = new Sprite();
            bar.btnImgDisabled = new Sprite();
            // Both controls start at 0.75, and the fill copies that value on the first frame.
            bar.scrollBar.value = bar.slider.value = 0.75f;
            EngineHost.RunFrames(1);
            Assert.Equal(0.75f, bar.bgFilled.fillAmount);

            // The first changeState drops the fill and the slider to 0 and shows the disabled
            // sprite; the second puts 0.75 and the enabled sprite back, so the earlier value is
            // kept across the mute.
            bar.changeState();
            EngineHost.RunFrames(1);
            Assert.Equal(0f, bar.bgFilled.fillAmount);
            Assert.Equal(0f, bar.slider.value);
            Assert.Same(bar.btnImgDisabled, bar.btnState.sprite);
            bar.changeState();
            EngineHost.RunFrames(1);
            Assert.Equal(0.75f, bar.bgFilled.fillAmount);
            Assert.Equal(0.75f, bar.slider.value);
            Assert.Same(bar.btnImgEnabled, bar.btnState.sprite);
        }

        // Job 5: FPSCounter reports the mean rate of each one-second interval.
        [Fact]
        public void FpsCounterReportsEachSecondsFrameRate()
        {
            FPSCounter counter = Make<FPSCounter>();
            counter.tx = Obj("fps").AddComponent<Text>();
            int reports = 0;
            counter.onFramerateCalculated.AddListener(() => reports++);
            // Nine frames of 0.125 s make 1.125 s at 8 frames per second; the test expects rate 8,
            // text "8" and two listener calls.
            EngineHost.RunFrames(9, 0.125f);
            Assert.Equal(8f, counter.currentFrameRate);
            Assert.Equal("8", counter.tx.text);
            Assert.Equal(2, reports);
        }

        // Job 5: Coroutiner runs the work on its own object, which outlives a scene load and removes
        // itself when the work ends.
        [Fact]
        public void CoroutinerRunsTheWorkAndRemovesItsObject()
        {
            bool done = false;
            IEnumerator Work()
            {
                // The work waits one second of game time before setting done.
                yield return new WaitForSeconds(1f);
                done = true;
            }
            Coroutiner.StartCoroutine(Work());
            GameObject runner = GameObject.Find("Coroutiner");
            Assert.NotNull(runner);
            // Loading another scene leaves the runner object in place; after 40 frames the wait
            // has not ended.
            EngineHost.LoadScene("other");
            EngineHost.RunFrames(40);
            Assert.False(done);
            Assert.True(runner != null);
            // Within 20 more frames the work finishes and the runner object is destroyed.
            EngineHost.RunFrames(20);
            Assert.True(done);
            Assert.True(runner == null);
        }
    }
}
