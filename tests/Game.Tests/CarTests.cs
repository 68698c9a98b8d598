/*
 * Tests the player's car systems on hand-built cars. MakeCar assembles the components the
 * networked car carries and links them to each other. The constructor sets up PlayerData, the
 * static singletons, the HUD and the HelpMenu those components reach. Each test drives one job:
 * fuel, damage and parts, help requests, the SOS prompt, towing, the winch, culling or the plate.
 * It moves transforms, sends Unity messages and calls Photon RPCs, then reads components,
 * FPlayerPrefs keys named after the car, and PlayerData statistics. Dispose clears the singletons
 * and car data set here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Car
{
    /// <summary>The player's car in the world: fuel, damage and repair, help requests, towing.</summary>
    public class CarTests : EngineTest, System.IDisposable
    {
        /// <summary>
        /// Holds one car's components, so a test reaches each part without repeated GetComponent
        /// calls.
        /// </summary>
        private sealed class Car
        {
            public GameObject go;
            public RCC_CarControllerV3 rcc;
            public CarUpgrade upgrade;
            public CarInnerCharacteristics inner;
            public FuelController2 fuel;
            public VehicleDamage damage;
            public HelpManager help;
            public Towing towing;
            public FuelingRepairDetector detector;
        }

        private HelpMenu menu;

        private static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        /// <summary>A component whose Start never runs (the scene's singletons are set by hand).</summary>
        private static T Inert<T>() where T : Component
        {
            return Obj(typeof(T).Name, null, false).AddComponent<T>();
        }

        /// <summary>The world with its HUD, map, help menu and services; the local player is "me".</summary>
        public CarTests()
        {
            // With Photon offline, the RPCs the tests call run on this client straight away.
            PhotonNetwork.offlineMode = true;
            PlayerData.PlayFabId = "me";
            PlayerData.username = "Me";
            PlayerData.isTutorial = false;
            PlayerData.car_current = "UAZ_me";
            // The current car's character array has 15 slots, with winch_1 in the last one, index
            // 14.
            PlayerData.carData = new List<CarData> { new CarData { carCharacter = new[] { "UAZ_me", "", "", "", "", "", "", "", "", "", "", "", "", "", "winch_1" } } };
            // The statistics start at zero, so the tests can assert exact values such as stat_Time
            // 2 and stat_PlayersFuel 1.
            PlayerData.stat_Time = PlayerData.stat_Distance = PlayerData.stat_PlayersFuel = PlayerData.stat_PlayerRepair = 0;
            PlayerData.count_stat_Time = PlayerData.count_stat_Distance = 0;
            new GameObject("GA").AddComponent<GoogleAnalyticsV3>();
            AccountManager.instance = Inert<AccountManager>();
            DailyQuestController.instance = Inert<DailyQuestController>();
            // The fuel-help test reads the FuelPlayer quest as dailyQuests_Curr[0], so the order
            // of these two matters.
            DailyQuestController.instance.dailyQuests_Curr = new List<DailyQuest>
            {
                new DailyQuest { typeQuest = DailyQuestType.FuelPlayer, countMax = 5, state = 1 },
                new DailyQuest { typeQuest = DailyQuestType.RepairPlayer, countMax = 5, state = 1 },
            };
            UI_Map.instance = Inert<UI_Map>();
            UI_Controller.instance = Inert<UI_Controller>();
            GameObject hud = new GameObject("HUD") { tag = "HUD" };
            CarCharacteristicsUI ui = hud.AddComponent<CarCharacteristicsUI>();
            ui.fuelIndicator = Obj("fuel", hud);
            // The bar is 240 wide for a full 60 l tank, 4 per litre: 50 l shows 200 and 42 l shows
            // 168.
            ui.fuelIndicator.AddComponent<RectTransform>().sizeDelta = new Vector2(240, 20);
            ui.timerIdicator = Obj("timer", hud).AddComponent<Text>();
            menu = HelpMenu.instance = Make<HelpMenu>();
            Make<SmartLocalization.Localisation>();
            // Every public GameObject field of HelpMenu gets its own active child object, so
            // buttons such as helpToPlayer and unhookButton exist and can be checked for
            // activeSelf.
            foreach (var f in typeof(HelpMenu).GetFields())
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(menu, Obj(f.Name, menu.gameObject));
            // An empty array of ad buttons.
            menu.adsHelpBtn = new GameObject[0];
        }

        /// <summary>The scene's singletons set here are cleared, so no other test sees them.</summary>
        void System.IDisposable.Dispose()
        {
            // The statics set in the constructor or by single tests are cleared, and the car list
            // is emptied. Then EngineTest's own cleanup runs.
            AccountManager.instance = null;
            DailyQuestController.instance = null;
            UI_Map.instance = null;
            UI_Controller.instance = null;
            HelpMenu.instance = null;
            Quest_BG_Controller.instance = null;
            Quest_Player.instance = null;
            Quest_BG_Player.instance = null;
            AdsManager.instance = null;
            UI_SOS_Check.instance = null;
            SmartLocalization.Localisation.instanceLocalisation = null;
            PlayerData.carData = new List<CarData>();
            PlayerData.car_current = PlayerData.PlayFabId = null;
            Dispose();
        }

        /// <summary>A car as the Photon prefab holds it: 60 l tank, 1000 hp, one detachable door.</summary>
        private static Car MakeCar(string id, bool player)
        {
            Car c = new Car();
            c.go = new GameObject("car_" + id);
            if (player)
                c.go.tag = "Player";
            c.go.AddComponent<Rigidbody>();
            c.go.AddComponent<BoxCollider>();
            c.go.AddComponent<PhotonView>();
            c.rcc = c.go.AddComponent<RCC_CarControllerV3>();
            c.upgrade = c.go.AddComponent<CarUpgrade>();
            // The car name is the prefix of every saved key the tests read, such as UAZ_me_fuel
            // and UAZ_me_DetachablePartHealth_door.
            c.upgrade.carName = "UAZ_" + id;
            c.upgrade.rCC_CarControllerV3 = c.rcc;
            c.upgrade.tank = new CatalogLocal.CatalogLocalItem { fuel = 1 };
            c.upgrade.engine = new CatalogLocal.CatalogLocalItem { speed = 1 };
            // With tank and engine factors of 1, the defaults decide the car's figures. The tests
            // expect a full tank of 60 l and a top speed of 120 after a refuel or repair.
            c.upgrade.def = new CarCharDefault.CarCharDefault_Item { fuel = 60, speed_max = 120 };
            c.inner = c.go.AddComponent<CarInnerCharacteristics>();
            c.inner.playfabID = id;
            c.inner.username = "Player " + id;
            c.help = c.go.AddComponent<HelpManager>();
            c.help.towIcon = Obj("towIcon", c.go, false);
            c.help.gasIcon = Obj("gasIcon", c.go, false);
            c.help.repairIcon = Obj("repairIcon", c.go, false);
            c.fuel = c.go.AddComponent<FuelController2>();
            c.fuel.carUpgrade = c.upgrade;
            c.fuel.carInner = c.inner;
            c.fuel.carController = c.rcc;
            // At 10 l per km, 1000 m uses 10 l, taking a full 60 l tank down to 50.
            c.fuel.fuelConsumPerKM = 10;
            c.damage = c.go.AddComponent<VehicleDamage>();
            c.damage.carUpgrade = c.upgrade;
            c.damage.carInner = c.inner;
            c.damage.fuelController = c.fuel;
            c.fuel.vehicleDamage = c.damage;
            c.damage.smoke = Obj("smoke", c.go, false);
            c.damage.kuzovNormal = Obj("kuzovNormal", c.go);
            c.damage.kuzovCrash = Obj("kuzovCrash", c.go, false);
            c.damage.vehicleHealth = c.damage.currentHealth = 1000;
            // The car has a single detachable door; tests that need a second part add a hood with
            // Part.
            c.damage.detachableParts = new List<DetachablePart> { Part(c.go, "door") };
            c.towing = c.go.AddComponent<Towing>();
            c.towing.towDetector = Obj("towDetector", c.go);
            c.towing.towDetector.AddComponent<TowDetector>();
            for (int i = 0; i < 2; i++)
            {
                TowPoint p = Obj("towPoint" + i, c.go).AddComponent<TowPoint>();
                // The two tow points sit at x -1 and +1, 2 units forward. Each has an inactive
                // rope and a rope bone.
                p.transform.localPosition = new Vector3(i == 0 ? -1 : 1, 0, 2);
                p.ropeGo = Obj("rope", p.gameObject, false);
                p.ropeBone = Obj("ropeBone", p.gameObject);
                c.towing.towPoints.Add(p.gameObject);
            }
            c.detector = Obj("helpDetector", c.go).AddComponent<FuelingRepairDetector>();
            // The help detector is linked to the same TowDetector that Towing uses.
            c.detector.towDetector = c.towing.towDetector.GetComponent<TowDetector>();
            // SetVehicleFuel loads the saved level when there is one. With nothing saved the tank
            // starts full at 60; the fuel test later expects saved levels of 50 and 2 to be loaded
            // back.
            c.fuel.SetVehicleFuel(false, 60);
            return c;
        }

        private static DetachablePart Part(GameObject car, string name)
        {
            DetachablePart part = Obj(name, car).AddComponent<DetachablePart>();
            // A part has one joint, a visible base model, a damaged model that starts inactive,
            // and a glass ShatterPart with a renderer; it starts at its maximum health.
            part.joints = new[] { new PartJoint() };
            part.baseGameObject = Obj(name + "_base", car);
            part.destroyedGameObject = Obj(name + "_damaged", car, false);
            part.glass = Obj(name + "_glass", car).AddComponent<ShatterPart>();
            part.glass.gameObject.AddComponent<MeshRenderer>();
            part.currentHealth = part.maxHealth;
            return part;
        }

        /// <summary>
        /// The distance is split evenly over 0.1 s frames: 1000 m over 20 frames is 50 m a frame
        /// and 2 s in all.
        /// </summary>
        private static void Drive(Car car, float metres, int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                car.go.transform.position += new Vector3(metres / frames, 0, 0);
                EngineHost.RunFrames(1, 0.1f);
            }
        }

        // Job 1: the tank fills, driving spends it by distance (with the distance and time
        // statistics), the HUD bar follows, the level is saved and loaded back as a float, a low
        // tank slows the car, and refuelling restores tank and speed.
        [Fact]
        public void FuelIsSpentByDistanceSavedReloadedAndRefilled()
        {
            Car me = MakeCar("me", true);
            Assert.Equal(60f, me.fuel.fuelCurr);
            EngineHost.RunFrames(1);
            Drive(me, 1000, 20);

            // 10 l of the 60 are used and the remaining 50 is saved. The distance statistic shows
            // about 1000 m and the time statistic 2, from the 2 s driven.
            Assert.Equal(50f, me.fuel.fuelCurr, 2);
            Assert.Equal(50f, FPlayerPrefs.GetFloat("UAZ_me_fuel", -1), 2);
            Assert.InRange(PlayerData.stat_Distance, 999, 1000);
            Assert.Equal(2, PlayerData.stat_Time);
            EngineHost.RunFrames(1);
            // One more frame brings the HUD bar to 50/60 of 240, which is 200.
            Assert.Equal(200f, GameObject.Find("fuel").GetComponent<RectTransform>().sizeDelta.x, 1);

            me.fuel.SetVehicleFuel(false, 60);
            // Reloading now takes the saved 50 instead of refilling the tank.
            Assert.Equal(50f, me.fuel.fuelCurr, 2);

            FPlayerPrefs.SetFloat("UAZ_me_fuel", 2);
            me.fuel.SetVehicleFuel(false, 60);
            // A saved level of 2 l counts as an empty tank, and the top speed is capped at 5.
            Assert.True(me.fuel.isNoFuel);
            Assert.Equal(5f, me.rcc.maxspeed);

            // A refill restores 60 l, saves it, and lifts the top speed back to 120.
            me.fuel.addFuelToPlayer("me");
            Assert.Equal(60f, me.fuel.fuelCurr);
            Assert.Equal(60f, FPlayerPrefs.GetFloat("UAZ_me_fuel"));
            Assert.Equal(120f, me.rcc.maxspeed);
        }

        // Job 3, the charging module: 28 l from the helper's module go to a car that asked for
        // fuel (14 of 60 l); the module is emptied and the request is cleared.
        [Fact]
        public void TheChargingModuleFillsTheTankOfACarThatAskedForFuel()
        {
            Car me = MakeCar("me", true);
            Car other = MakeCar("other", false);
            foreach (Car c in new[] { me, other })
                c.go.AddComponent<CarSpecifications>().carName = c.upgrade.carName;
            // The helper's module holds 28 l and the other car's tank 14 of 60 l, so charging
            // should leave 14 + 28 = 42 and an empty module.
            me.inner.baseTank = 60;
            me.inner.chargingModuleLevels = new[] { 40f };
            FPlayerPrefs.SetInt("UAZ_me_ChargingModule", 1);
            FPlayerPrefs.SetFloat("UAZ_me_CurrentChargingModule_", 28);
            FPlayerPrefs.SetFloat("UAZ_other_currentTank", 14);
            (Object.FindObjectOfType<CarCharacteristicsUI>().сhargingModuleIndicator = Obj("module")).AddComponent<RectTransform>();
            FuelController charger = me.go.AddComponent<FuelController>(), tank = other.go.AddComponent<FuelController>();
            me.help.helpMenu = menu;
            // Two frames let the FuelControllers and the help parts start before the request is
            // made.
            EngineHost.RunFrames(2);
            other.go.GetComponent<PhotonView>().RPC("NeedGasHelpRPC", PhotonTargets.AllBuffered);
            // The detector's OnTriggerStay on the asking car makes it the helper's target for
            // ChargingOtherCar.
            me.detector.SendMessage("OnTriggerStay", other.go.GetComponent<Collider>());

            charger.ChargingOtherCar();

            Assert.Equal(42f, tank.currentTank);
            Assert.Equal(42f, FPlayerPrefs.GetFloat("UAZ_other_currentTank"));
            // The bar follows the helped tank: 42/60 of 240 is 168. The fuel request and its icon
            // are cleared.
            Assert.Equal(168f, GameObject.Find("fuel").GetComponent<RectTransform>().sizeDelta.x, 1);
            Assert.Equal(0f, me.inner.CurrentChargingModule);
            Assert.False(other.help.needFuel || other.help.gasIcon.activeSelf);
        }

        // Job 2: a part's saved damage loads with the car; hits damage the parts and the car
        // unless a protective frame is on; a total smash destroys it; a repair restores it all.
        [Fact]
        public void PartsAndHealthAreDamagedSavedAndRepaired()
        {
            // The door's health is saved as 60 before the car exists, so SetVehicleHealth loads
            // it.
            FPlayerPrefs.SetInt("UAZ_me_DetachablePartHealth_door", 60);
            Car me = MakeCar("me", true);
            DetachablePart door = me.damage.detachableParts[0];
            DetachablePart hood = Part(me.go, "hood");
            me.damage.detachableParts.Add(hood);
            me.damage.SetVehicleHealth();

            Assert.Equal(60, door.currentHealth);
            Assert.Equal("Damaged", door.condition);
            Assert.True(door.destroyedGameObject.activeSelf);
            Assert.False(door.glass.rend.enabled);
            // The door loads as Damaged, shows its damaged model and hides its glass; the hood,
            // with nothing saved, stays at 100.
            Assert.Equal(100, hood.currentHealth);
            EngineHost.RunFrames(1);

            hood.protectiveCarcass = Obj("frame", me.go);
            hood.TakeDamage(null, 30);
            // An active protective frame blocks the hit entirely.
            Assert.Equal(100, hood.currentHealth);
            hood.protectiveCarcass.SetActive(false);
            hood.TakeDamage(null, 30);
            Assert.Equal(70, hood.currentHealth);
            // Without the frame, 30 damage leaves the hood at 70. The car drops from 1000 to 970,
            // the glass shatters and 70 is saved under the hood's key.
            Assert.Equal(970, me.damage.currentHealth);
            Assert.True(hood.glass.shattered);
            Assert.Equal(70, FPlayerPrefs.GetInt("UAZ_me_DetachablePartHealth_hood"));

            me.damage.hitPlayer(80, Vector3.zero);
            // hitPlayer(80) takes 800 from 970, leaving 170, and switches to the crashed body
            // model.
            Assert.Equal(170, me.damage.currentHealth);
            Assert.True(me.damage.kuzovCrash.activeSelf);
            me.damage.VehicleDamagedAll(100000);
            Assert.True(me.damage.isDestroy);
            Assert.True(me.damage.smoke.activeSelf);
            // A total smash destroys the car: smoke is shown and the top speed drops to 5.
            Assert.Equal(5f, me.rcc.maxspeed);

            me.damage.addRepairToPlayer("me");
            Assert.Equal(1000, me.damage.currentHealth);
            Assert.False(me.damage.isDestroy);
            Assert.Equal(1000, FPlayerPrefs.GetInt("UAZ_me_currentHealth_"));
            Assert.Equal(100, FPlayerPrefs.GetInt("UAZ_me_DetachablePartHealth_door"));
            Assert.Equal("Normal", door.condition);
            Assert.True(door.glass.rend.enabled);
            Assert.True(me.damage.kuzovNormal.activeSelf);
            // The repair restores 1000 health and full part health, both saved, and returns the
            // door to Normal with its glass. It also brings back the normal body and the 120 top
            // speed.
            Assert.Equal(120f, me.rcc.maxspeed);
        }

        // Job 2: a crash at 15 m/s on the door damages it and the car and scores for the shared
        // "Damage" quest; a bump at 10 m/s does nothing.
        [Fact]
        public void ACrashDamagesThePartHitAndTheCar()
        {
            Car me = MakeCar("me", true);
            Quest_BG_Player bg = me.go.AddComponent<Quest_BG_Player>();
            DetachablePart door = me.damage.detachableParts[0];
            Collider wall = Obj("wall").AddComponent<BoxCollider>();
            // The contact point's collider is on the door, so the crash is applied to that part.
            ContactPoint hit = new ContactPoint(door.gameObject.AddComponent<BoxCollider>());
            EngineHost.RunFrames(1);
            me.go.SendMessage("OnCollisionEnter", new Collision(wall, new Vector3(10, 0, 0), hit));
            // At 10 m/s the crash is below the damage threshold and the door stays at 100.
            Assert.Equal(100, door.currentHealth);
            me.go.SendMessage("OnCollisionEnter", new Collision(wall, new Vector3(0, 0, 15), hit));
            Assert.Equal(78, door.currentHealth);
            Assert.Equal("Damaged", door.condition);
            Assert.Equal(978, me.damage.currentHealth);
            // At 15 m/s the door loses 22, leaving 78 and Damaged. The car drops from 1000 to 978,
            // and the same 22 is counted as damage for the shared quest.
            Assert.Equal(22, bg.stat_Damage);
        }

        // Football only pushes cars (hitPlayer): a crash there damages neither the part nor the car.
        [Fact]
        public void ACrashInFootballDamagesNothing()
        {
            // The football scene is loaded before the car exists, so the car starts up inside it.
            EngineHost.LoadScene("football");
            Car me = MakeCar("me", true);
            DetachablePart door = me.damage.detachableParts[0];
            EngineHost.RunFrames(1);
            me.go.SendMessage("OnCollisionEnter", new Collision(Obj("wall").AddComponent<BoxCollider>(), new Vector3(0, 0, 15), new ContactPoint(door.gameObject.AddComponent<BoxCollider>())));
            Assert.Equal(100, door.currentHealth);
            Assert.Equal(1000, me.damage.currentHealth);
        }

        // Job 2 on another player's client: the owner's part RPCs show a hit on a part with a
        // damaged model, leave one without it whole, drop one loose copy of a lost part (the owner
        // sends the loss twice); the owner's health answer keeps them, as this client sends none.
        [Fact]
        public void AnotherPlayersPartsFollowTheOwnersRpcs()
        {
            Car other = MakeCar("other", false);
            PhotonView view = other.go.GetComponent<PhotonView>();
            // Owner 2 makes this car another player's, so this client only applies the RPCs it
            // receives.
            view.ownerId = 2;
            DetachablePart door = other.damage.detachableParts[0], hood = Part(other.go, "hood");
            hood.destroyedGameObject = null;
            other.damage.detachableParts.Add(hood);
            EngineHost.RunFrames(1);
            view.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, "door", 60, false);
            view.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, "hood", 60, false);
            Assert.Equal("Damaged", door.condition);
            // At 60 health the door, which has a damaged model, turns Damaged. The hood has no
            // damaged model, so it keeps its base model and stays Normal.
            Assert.True(hood.baseGameObject.activeSelf && hood.condition == "Normal");

            view.RPC("SynchronizeVehicleDamageRPC", PhotonTargets.All, 880);
            Assert.Equal("Damaged", door.condition);
            // The health RPC sets the car to 880 and leaves the parts as they are.
            Assert.Equal(880, other.damage.currentHealth);

            view.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, "hood", 0, false);
            view.RPC("SynchronizeDetachablePartRPC", PhotonTargets.All, "hood", 0, false);
            // The hood's loss arrives twice but leaves exactly one loose copy, marked by
            // DestroyObjectAfterSpawn, at the scene root.
            Assert.Single(UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects(), g => g.GetComponent<DestroyObjectAfterSpawn>());
        }

        // A body part's SetChar puts the paint into its "kuzov" slots.
        [Fact]
        public void TheBodyPartTakesThePaintInItsBodySlot()
        {
            Kuzov body = Obj("body").AddComponent<Kuzov>();
            body.meshRenderer = body.gameObject.AddComponent<MeshRenderer>();
            Material glass = new Material { name = "glass" }, paint = new Material { name = "red" };
            body.meshRenderer.sharedMaterials = new[] { glass, new Material { name = "kuzov" } };
            body.SetChar(paint, Color.red, 0, 0, null, null, null, null);
            // Only the material slot named kuzov receives the paint; the glass slot keeps its own
            // material.
            Assert.Same(paint, body.meshRenderer.sharedMaterials[1]);
            Assert.NotSame(paint, body.meshRenderer.sharedMaterials[0]);
        }

        // Job 3: another player asks for fuel; driving up to them offers help; helping fills their
        // tank and counts the daily quest; cancelling clears the request.
        [Fact]
        public void HelpingAPlayerWhoAskedForFuelFillsTheirTank()
        {
            Car me = MakeCar("me", true);
            Car other = MakeCar("other", false);
            me.help.helpMenu = menu;
            other.fuel.fuelCurr = 1;
            other.go.GetComponent<PhotonView>().RPC("NeedGasHelpRPC", PhotonTargets.AllBuffered);
            // The request RPC marks the car as needing fuel and shows its gas icon.
            Assert.True(other.help.needFuel && other.help.gasIcon.activeSelf);

            me.detector.SendMessage("OnTriggerStay", other.go.GetComponent<Collider>());
            Assert.True(menu.helpToPlayer.activeSelf);
            // The detector opens the help offer; type 2 is the fuel help, while HookATow expects
            // type 1 for a tow.
            Assert.Equal(2, menu.helpToPlayerType);
            menu.clickHelpToPlayer();

            Assert.Equal(60f, other.fuel.fuelCurr);
            Assert.Equal(1, PlayerData.stat_PlayersFuel);
            // Helping fills the other tank to 60, counts one fuelled player, and adds one to the
            // FuelPlayer daily quest.
            Assert.Equal(1, DailyQuestController.instance.dailyQuests_Curr[0].count);

            other.go.GetComponent<PhotonView>().RPC("CancelFuelingRequestRPC", PhotonTargets.AllBuffered);
            // Cancelling clears both the flag and the icon.
            Assert.False(other.help.needFuel || other.help.gasIcon.activeSelf);
        }

        // Job 3: the player's own request and cancel, and a station refuel paid in SC.
        [Fact]
        public void OwnRequestsAndStationRefuelForSC()
        {
            Car me = MakeCar("me", true);
            menu.RepairRequest();
            Assert.True(me.help.needRepair && me.help.repairIcon.activeSelf);
            // Our own repair request shows the repair icon and the cancel button; cancelling
            // removes both.
            Assert.True(menu.cancelRepearButton.activeSelf);
            menu.CancelRepairRequest();
            Assert.False(me.help.needRepair || me.help.repairIcon.activeSelf);

            HelpStantion station = Obj("station").AddComponent<HelpStantion>();
            station.isFuel = true;
            station.gameObject.AddComponent<BoxCollider>();
            me.help.helpMenu = menu;
            me.detector.SendMessage("OnTriggerStay", station.GetComponent<Collider>());
            Assert.True(menu.btn_FuelStantion.activeSelf);
            // A fuel station offers only the fuel button, not the repair one.
            Assert.False(menu.btn_RepairStantion.activeSelf);

            me.fuel.fuelCurr = 3;
            PlayerData.money = 1500;
            menu.click_FuelStantion();
            Assert.Equal(60f, me.fuel.fuelCurr);
            // The refill from 3 l to 60 is paid in SC, taking 1000 of the 1500.
            Assert.Equal(500, PlayerData.money);
        }

        /// <summary>"other", z ahead, asks for a tow; our car ("me") hooks it from the help menu.</summary>
        private Car[] HookATow(float z)
        {
            Car me = MakeCar("me", true);
            Car other = MakeCar("other", false);
            other.go.transform.position = new Vector3(0, 0, z);
            // Owner 2 makes the asking car another player's; the extra frame lets both cars start
            // before the RPC.
            other.go.GetComponent<PhotonView>().ownerId = 2;
            me.help.helpMenu = menu;
            EngineHost.RunFrames(1);
            other.go.GetComponent<PhotonView>().RPC("NeedTowHelpRPC", PhotonTargets.AllBuffered);
            me.detector.SendMessage("OnTriggerStay", other.go.GetComponent<Collider>());
            // Type 1 is the tow offer, and clicking it hooks the other car.
            Assert.Equal(1, menu.helpToPlayerType);
            menu.clickHelpToPlayer();
            return new[] { me, other };
        }

        // Job 5: a player asks for a tow; the helper hooks the asker's car behind its own,
        // both are capped at 20; unhooking restores speeds and the towed car's brakes.
        [Fact]
        public void TowingJoinsTheCarsAndUnhookRestoresThem()
        {
            Car[] cars = HookATow(6);
            Car me = cars[0], other = cars[1];

            Towing hooked = me.towing;
            Assert.True(hooked.isHook);
            Assert.Same(other.go, hooked.towDetector.GetComponent<TowDetector>().connectedBody);
            Assert.NotEmpty(hooked.towLinks);
            // While hooked, both cars' top speeds are capped at 20 and the unhook button is shown.
            Assert.Equal(20f, me.rcc.maxspeed);
            Assert.Equal(20f, other.rcc.maxspeed);
            Assert.True(menu.unhookButton.activeSelf);

            menu.Unhook();
            EngineHost.RunFrames(1);
            Assert.False(hooked.isHook);
            Assert.Empty(hooked.towLinks);
            Assert.Equal(220f, me.rcc.maxspeed);
            Assert.Equal(220f, other.rcc.maxspeed);
            // Unhooking removes the links and returns both cars to a top speed of 220 and brake
            // torque of 2000.
            Assert.Equal(2000f, me.rcc.brakeTorque);
            Assert.Equal(2000f, other.rcc.brakeTorque);
        }

        // Job 5: tow points under a unit apart make one link, tied to both cars.
        [Fact]
        public void AOneLinkTowJoinsBothCars()
        {
            // With the other car only 0.5 ahead, its tow points are under a unit from ours, so a
            // single link is built.
            Car[] cars = HookATow(0.5f);
            Car me = cars[0], other = cars[1];

            GameObject link = Assert.Single(me.towing.towLinks);
            Assert.Same(me.go.GetComponent<Rigidbody>(), link.GetComponent<ConfigurableJoint>().connectedBody);
            // The link's joint holds our car's body, and the towed car's own joint holds the link.
            Assert.Same(link.GetComponent<Rigidbody>(), other.go.GetComponent<ConfigurableJoint>().connectedBody);
        }

        // Job 5, the towed player's side: our unhook button, once the helper has hooked our car,
        // releases both cars.
        [Fact]
        public void TheTowedPlayersUnhookReleasesBothCars()
        {
            Car me = MakeCar("me", true);
            Car other = MakeCar("other", false);
            other.go.transform.position = new Vector3(0, 0, 6);
            me.help.helpMenu = menu;
            EngineHost.RunFrames(1);
            // The helper's towing call is made on the other car's Towing, as the helper's client
            // would make it. Our car, "me", is the towed one and is capped at 20.
            other.towing.towToPlayer("me", "other"); // HelpMenu.TowingHelp on the helper's client
            Assert.NotEmpty(other.towing.towLinks);
            Assert.Equal(20f, me.rcc.maxspeed);

            // Our unhook releases the helper's links and restores both top speeds to 220.
            menu.Unhook();
            EngineHost.RunFrames(1);
            Assert.Empty(other.towing.towLinks);
            Assert.Equal(220f, me.rcc.maxspeed);
            Assert.Equal(220f, other.rcc.maxspeed);
        }

        private static void Set(object target, string field, object value)
        {
            // Writes a private instance field by name, for fields the scene would fill in the
            // inspector.
            target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
        }

        // Job 2: a damaged part's hinged copy breaks off: it is saved as lost, the car takes the
        // hit, and the loose copy goes after 10 s (DestroyObjectAfterSpawn, DeactivateGO).
        [Fact]
        public void APartThatBreaksOffIsSavedAsLostAndClearedAway()
        {
            FPlayerPrefs.SetInt("UAZ_me_DetachablePartHealth_door", 60);
            Car me = MakeCar("me", true);
            me.damage.SetVehicleHealth();
            // With the door saved at 60, loading the health produces a hinged copy of the door,
            // and the copy is active.
            DetachablePart copy = me.damage.detachableParts[0].duplicateGO.GetComponent<DetachablePart>();
            Assert.True(copy.gameObject.activeSelf);
            EngineHost.RunFrames(1);

            copy.SendMessage("OnJointBreak", 1000f);
            // The broken joint saves the door as 0, marks it Destroyed, and detaches the copy from
            // the car.
            Assert.Equal(0, FPlayerPrefs.GetInt("UAZ_me_DetachablePartHealth_door", -1));
            Assert.Equal("Destroyed", me.damage.detachableParts[0].condition);
            Assert.Null(copy.transform.parent);
            EngineHost.RunFrames(520);
            // After 520 frames the copy is destroyed, so Unity's equality reports it as null; its
            // damaged model is inactive as well.
            Assert.True(copy == null);
            Assert.False(copy.destroyedGameObject.activeSelf);
        }

        // Job 4: pressing the pedals for half of 15 s without moving shows the SOS prompt;
        // moving away hides it again, each with its HUD message.
        [Fact]
        public void StuckCarGetsTheSosPromptUntilItMoves()
        {
            Car me = MakeCar("me", true);
            GameObject body = Obj("bgController", null, false);
            // The controller's object stays inactive, and its position is what the SOS check
            // watches for movement.
            Quest_BG_Controller.instance = body.AddComponent<Quest_BG_Controller>();
            Quest_Player.instance = Inert<Quest_Player>();
            AdsManager.instance = Inert<AdsManager>();
            AdsManager.instance.adsReady = true;
            UI_SOS_Check sos = Make<UI_SOS_Check>();
            sos.sos_plashka = Obj("sos", sos.gameObject, false);
            sos.sos_help_1 = Obj("help1", sos.gameObject, false);
            sos.sos_help_2 = Obj("help2", sos.gameObject, false);
            sos.btn_Gas = Make<RCC_UIController>();
            sos.btn_Brake = Make<RCC_UIController>();
            sos.btn_Gas.pressing = true;

            // 36 half-second frames with the gas pressed and no movement show the SOS prompt, with
            // exactly one type 7 message.
            EngineHost.RunFrames(36, 0.5f);
            Assert.True(sos.sos_plashka.activeSelf);
            Assert.Single(EngineHost.Log, l => l.Contains("typeMessage: 7"));

            // Moving the watched object 30 units hides the prompt within three frames and sends a
            // type 8 message.
            body.transform.position = new Vector3(30, 0, 0);
            EngineHost.RunFrames(3, 0.5f);
            Assert.False(sos.sos_plashka.activeSelf);
            Assert.Contains(EngineHost.Log, l => l.Contains("typeMessage: 8"));
        }

        /// <summary>The car's winch and the HUD's winch buttons and error labels.</summary>
        private static WinchUI MakeWinch(Car me, out Transform hook)
        {
            Winch winch = me.go.AddComponent<Winch>();
            hook = Obj("hook", me.go).transform;
            Set(winch, "_hook", hook);
            Set(winch, "_torquePoint", Obj("torquePoint", me.go).transform);
            // The winch pulls from the car's first tow point; the UI's control buttons and error
            // labels start inactive and the winch button active.
            winch.winchPoint = me.towing.towPoints[0].GetComponent<TowPoint>();
            WinchUI ui = Make<WinchUI>();
            foreach (string f in new[] { "_controllButtons", "m_DistanceErrorUI", "m_CarErrorUI" })
                Set(ui, f, Obj(f, ui.gameObject, false));
            Set(ui, "_winchButton", Obj("winchButton", ui.gameObject));
            return ui;
        }

        private static GameObject Get(WinchUI ui, string field)
        {
            // Reads a private GameObject field of WinchUI by name.
            return (GameObject)typeof(WinchUI).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ui);
        }

        // Job 6: the winch button, then a right click: a rock beyond the rope's reach shows the
        // distance error, a car the car error; within reach the hook goes to the point clicked on the rock and reels the
        // car toward it, holds it on stop, lets go on cancel.
        [Fact]
        public void TheWinchButtonThenARightClickHooksThePointReelsHoldsAndReleases()
        {
            Car me = MakeCar("me", true);
            Transform hook;
            WinchUI ui = MakeWinch(me, out hook);
            Winch winch = me.go.GetComponent<Winch>();
            GameObject buttons = Get(ui, "_controllButtons"), start = Get(ui, "_winchButton");
            Camera cam = Make<Camera>("camera");
            cam.tag = "MainCamera";
            // The camera at (0, 1, 0) faces +z by default, and the pointer sits at the screen
            // centre, so clicks aim straight ahead.
            cam.transform.position = new Vector3(0, 1, 0);
            GameObject rock = Obj("rock");
            rock.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
            rock.transform.position = new Vector3(0, 1, 80);
            EngineHost.SetPointer(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            EngineHost.RunFrames(1);

            ui.ShowTargetsUI();
            EngineHost.RunFrames(30);
            EngineHost.PressKey(KeyCode.Mouse1);
            EngineHost.RunFrames(1);
            // The rock 80 units ahead is out of the rope's reach, so the click shows the distance
            // error.
            Assert.True(Get(ui, "m_DistanceErrorUI").activeSelf);
            GameObject other = MakeCar("other", false).go;
            other.transform.position = new Vector3(0, 1, 10);
            EngineHost.PressKey(KeyCode.Mouse1);
            EngineHost.RunFrames(1);
            // A car 10 units ahead blocks the aim, so the car error replaces the distance error
            // and no rope appears.
            Assert.True(Get(ui, "m_CarErrorUI").activeSelf && !Get(ui, "m_DistanceErrorUI").activeSelf);
            Assert.False(winch.winchPoint.ropeGo.activeSelf);
            other.transform.position = new Vector3(0, 1, 300);
            rock.transform.position = new Vector3(0, 1, 20);
            EngineHost.PressKey(KeyCode.Mouse1);
            EngineHost.RunFrames(10);
            Assert.False(Get(ui, "m_DistanceErrorUI").activeSelf || Get(ui, "m_CarErrorUI").activeSelf);
            // With the car moved away and the rock at z 20, the hook lands on the rock's near
            // face: its depth of 2 puts that face at z 19.
            Assert.Equal(new Vector3(0, 1, 19), hook.position);
            Assert.True(winch.winchPoint.ropeGo.activeSelf && buttons.activeSelf);
            // The rope and control buttons are shown, and the car is pulled toward the rock.
            Assert.True(me.go.GetComponent<Rigidbody>().velocity.z > 0);

            ui.OnReelStop();
            // Stopping the reel holds the car with a ConfigurableJoint.
            Assert.NotNull(me.go.GetComponent<ConfigurableJoint>());
            ui.OnCancel();
            EngineHost.RunFrames(1);
            Assert.Null(winch.Target);
            Assert.Null(me.go.GetComponent<ConfigurableJoint>());
            // Cancelling clears the target and the joint, hides the rope and buttons, and shows
            // the winch button again.
            Assert.False(winch.winchPoint.ropeGo.activeSelf || buttons.activeSelf);
            Assert.True(start.activeSelf);
        }

        // Job 7: far cars stop rendering and simulating, near ones come back; the plate shows the
        // player's number.
        [Fact]
        public void FarCarsAreCulledAndThePlateShowsTheNumber()
        {
            Car other = MakeCar("other", false);
            Camera cam = Make<Camera>("camera");
            cam.tag = "MainCamera";
            Optimizer opt = other.go.AddComponent<Optimizer>();
            opt.distanceRenderOff = 300;
            // Rendering stops beyond 300 and physics beyond 100 from the camera at the origin.
            opt.distancePhysicsOff = 100;
            other.go.transform.position = new Vector3(500, 0, 0);
            EngineHost.RunFrames(1);
            Assert.False(other.go.GetComponentInChildren<Renderer>().enabled);
            // At 500 both are off; at 50 both are back on.
            Assert.False(other.rcc.activatePhysics);
            other.go.transform.position = new Vector3(50, 0, 0);
            EngineHost.RunFrames(1);
            Assert.True(other.go.GetComponentInChildren<Renderer>().enabled);
            Assert.True(other.rcc.activatePhysics);

            NumberAuto plate = other.go.AddComponent<NumberAuto>();
            plate.numbers = new[] { Obj("front", other.go).AddComponent<TMPro.TextMeshPro>() };
            plate.countryregions = new[] { Obj("region", other.go).AddComponent<TMPro.TextMeshPro>() };
            plate.setup("A123BC77RUS");
            Assert.Equal("A123BC", plate.numbers[0].text);
            // The first six characters form the number; the rest is split into region 77 and
            // country RUS, joined by a line-break tag.
            Assert.Equal("77<br>RUS", plate.countryregions[0].text);
        }
    }
}
