/*
 * Tests the garage menu: the start-up, the car carousel, the shop tiles, engine levels, clearance
 * and wheel-size sliders, protective frames, fuel and repair services, and menu navigation. Each
 * test builds its objects inactive, fills the fields the scene would set, and then activates them,
 * so their Awake sees complete data. It drives them through pointer-down handlers, button clicks
 * and frames. Purchases and choices are read back from FPlayerPrefs under keys that begin with the
 * car name, and from GameManager.instance's Gold, Bucks and CurrentCar. With nothing saved, both
 * balances are expected to start at 9000. InitMainMenu, made through Menu, is built before the
 * tiles and menus that dress the current car and charge for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NiobiumStudios;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.MainMenu
{
    /// <summary>The "Main Menu" garage: carousel, shop tiles and upgrades paid in Gold and Bucks.</summary>
    public class MainMenuTests : EngineTest
    {
        /// <summary>
        /// Handles to the parts of one built car that the asserts read.
        /// </summary>
        private sealed class Car
        {
            public GameObject go;
            public CarSpecifications spec;
            public RCC_CarControllerV3 rcc;
            public CarInnerCharacteristics inner;
            public VehicleDamage damage;
            public DetachablePart door;
            public List<RCC_WheelCollider> wheels = new List<RCC_WheelCollider>();
        }

        /// <summary>
        /// The parent is set before the active state, so an inactive object's components wait until
        /// it is activated.
        /// </summary>
        private static GameObject Obj(string name, GameObject parent = null, bool active = true)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            go.SetActive(active);
            return go;
        }

        private static Text Label(string name, GameObject parent = null)
        {
            return Obj(name, parent).AddComponent<Text>();
        }

        /// <summary>
        /// Calls OnPointerDown directly, as a press would. The component must implement
        /// IPointerDownHandler or the cast throws, and the event data has no EventSystem.
        /// </summary>
        private static void Press(Component handler)
        {
            ((IPointerDownHandler)handler).OnPointerDown(new PointerEventData(null));
        }

        /// <summary>A car prefab of the menu: four wheels with disk_1/2 and koleso_1/2 variants, two
        /// flags, a front and a back frame, a front door, a 40 l tank (+20, +40) and two engine levels.</summary>
        private static Car MakeCar(string name, CarSpecifications.TypeCar type = CarSpecifications.TypeCar.Passenger)
        {
            // The car stays inactive until its last component is set, so every component starts
            // with complete data.
            Car c = new Car();
            c.go = Obj(name, null, false);
            c.go.tag = "Player";
            c.go.AddComponent<Rigidbody>();
            c.go.AddComponent<PhotonView>();
            c.rcc = c.go.AddComponent<RCC_CarControllerV3>();
            c.rcc.engineTorque = 2800;
            c.rcc.maxspeed = 150;
            // Wheels are built in the order FL, FR, RL, RR, so wheels[0] to wheels[3] match the
            // collider fields set below.
            foreach (string side in new[] { "FL", "FR", "RL", "RR" })
            {
                GameObject w = Obj("wheel_" + side, c.go);
                w.AddComponent<WheelCollider>().suspensionDistance = 0.3f;
                RCC_WheelCollider rw = w.AddComponent<RCC_WheelCollider>();
                // The wheel model is a child of the car, not of the collider. It holds both disk
                // and both tire variants, so Shows can find each one by name.
                GameObject model = Obj("model_" + side, c.go);
                model.AddComponent<WheelsVisual>();
                foreach (string n in new[] { "disk_1", "disk_2" })
                    Obj(n, model).AddComponent<Disk>();
                foreach (string n in new[] { "koleso_1", "koleso_2" })
                    Obj(n, model).AddComponent<Tire>();
                rw.wheelModel = model.transform;
                c.wheels.Add(rw);
            }
            c.rcc.FrontLeftWheelCollider = c.wheels[0];
            c.rcc.FrontRightWheelCollider = c.wheels[1];
            c.rcc.RearLeftWheelCollider = c.wheels[2];
            c.rcc.RearRightWheelCollider = c.wheels[3];

            c.spec = c.go.AddComponent<CarSpecifications>();
            c.spec.carName = name;
            c.spec.typeCar = type;
            // Every car costs 1000 gold or 500 bucks. The carousel tests read these as the price
            // labels and expect 1000 gold to be taken on purchase.
            c.spec.priceForGold = 1000;
            c.spec.priceForBucks = 500;
            c.spec.defaultCarColor = new Color32(255, 255, 255, 255);
            c.spec.defaultDiskName = "disk_1";
            c.spec.defaulTireName = "koleso_1";
            c.spec.defaulWheelTruck = "Wheel1";
            // Clearance runs from 0.2 to 0.6 with a default of 0.3, so the slider starts at (0.3 -
            // 0.2) / (0.6 - 0.2) = 0.25. Wheel size runs from 0.8 to 1.2 with a default of 1, so
            // its slider starts at 0.5.
            c.spec.minClearance = 0.2f; c.spec.maxClearance = 0.6f; c.spec.defaultClearance = 0.3f;
            c.spec.minWheelSize = 0.8f; c.spec.maxWheelSize = 1.2f; c.spec.defaultWheelSize = 1f;
            // 9000 is the anti-roll value the slider test expects when the clearance slider is at
            // 1.
            c.spec.minAntiRoll = 1000; c.spec.maxAntiRoll = 9000;
            c.spec.rightFlag = Obj("rightFlag", c.go, false);
            c.spec.rightFlag.AddComponent<MeshRenderer>();
            c.spec.leftFlag = Obj("leftFlag", c.go, false);
            c.spec.leftFlag.AddComponent<MeshRenderer>();
            // Index 0 is named ru and index 1 kz. A saved RightFlag_kz puts index 1 on the right
            // flag, and LeftFlag_ru puts index 0 on the left.
            c.spec.flagsMaterial = new[] { new Material { name = "ru" }, new Material { name = "kz" } };
            // The single body material is the one whose colour the colour saves and tiles change.
            c.spec.carColors = new[] { new Material { name = "body" } };

            c.inner = c.go.AddComponent<CarInnerCharacteristics>();
            // The base tank is 40, with level steps of 20 and 40. With UAZ_Hunter_Tank saved as 1,
            // the fuel test expects a full tank of 60, that is 40 + 20.
            c.inner.baseTank = 40;
            c.inner.tankLevels = new float[] { 20, 40 };
            c.inner.baseEngine = new Engine { fuelConsumption = 14 };
            // Two engine levels add 10 and 20 power. Over the base of 100 that the menu shows,
            // level 1 previews 110 and level 2 previews 120.
            c.inner.engineLevels = new[]
            {
                new Engine { power = 10, fuelConsumption = 12, maxSpeed = 20 },
                new Engine { power = 20, fuelConsumption = 11, maxSpeed = 40 },
            };

            // What VehicleDamage's repair reaches on the prefab.
            CarUpgrade upgrade = c.go.AddComponent<CarUpgrade>();
            upgrade.carName = name;
            upgrade.rCC_CarControllerV3 = c.rcc;
            upgrade.engine = new CatalogLocal.CatalogLocalItem { speed = 1 };
            upgrade.def = new CarCharDefault.CarCharDefault_Item { fuel = 40, speed_max = 150 };
            HelpManager help = c.go.AddComponent<HelpManager>();
            help.towIcon = Obj("towIcon", c.go, false);
            help.gasIcon = Obj("gasIcon", c.go, false);
            help.repairIcon = Obj("repairIcon", c.go, false);
            c.damage = c.go.AddComponent<VehicleDamage>();
            c.damage.carUpgrade = upgrade;
            c.damage.carInner = c.inner;
            c.damage.fuelController = c.go.AddComponent<FuelController2>();
            c.damage.smoke = Obj("smoke", c.go, false);
            c.damage.kuzovNormal = Obj("kuzovNormal", c.go);
            c.damage.kuzovCrash = Obj("kuzovCrash", c.go, false);
            // Full health is 1000. The repair test lowers it to 300 and expects the label to read
            // 30%.
            c.damage.vehicleHealth = c.damage.currentHealth = 1000;
            c.door = Obj("door", c.go).AddComponent<DetachablePart>();
            c.door.joints = new[] { new PartJoint() };
            c.door.baseGameObject = Obj("door_base", c.go);
            // The door starts at its maxHealth, which the frame test expects to be 100 while the
            // door is guarded.
            c.door.currentHealth = c.door.maxHealth;
            // The door is tied to the Front frame type, so only the front frame guards it.
            c.door.protectiveCarcassType = DetachablePart.CarcassType.Front;
            c.damage.detachableParts = new List<DetachablePart> { c.door };

            c.spec.protectiveCarcass = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                // Frame 0 is the front frame and frame 1 the back one, and both start inactive.
                // ProtectiveCarcassMenu's index chooses which one is put on.
                ProtectiveCarcass frame = Obj("frame" + i, c.go, false).AddComponent<ProtectiveCarcass>();
                frame.carcassType = i == 0 ? ProtectiveCarcass.CarcassType.Front : ProtectiveCarcass.CarcassType.Back;
                frame.vehicleDamage = c.damage;
                c.spec.protectiveCarcass[i] = frame.gameObject;
            }
            c.go.SetActive(true);
            return c;
        }

        /// <summary>The menu's money labels and InitMainMenu over the given cars (its Awake runs here).</summary>
        private static InitMainMenu Menu(params Car[] cars)
        {
            // The menu stays inactive until the labels and the cars are set. Activating it runs
            // Awake, which the start-up test expects to fill the money labels and place the cars.
            GameObject go = Obj("InitMainMenu", null, false);
            InitMainMenu init = go.AddComponent<InitMainMenu>();
            init.gold = Label("gold", go);
            init.bucks = Label("bucks", go);
            // The cars keep the order they were passed in. The carousel steps through them in this
            // order, and parked heights follow it: 1000 for the first car and 3000 for the third.
            init.cars = cars.Select(c => c.go).ToList();
            go.SetActive(true);
            return init;
        }

        private static BuyButton MakeBuyButton(string name, GameObject parent)
        {
            BuyButton b = Obj(name, parent).AddComponent<BuyButton>();
            b.goldPrice = Label("goldPrice", b.gameObject);
            b.bucksPrice = Label("bucksPrice", b.gameObject);
            return b;
        }

        private static bool Shows(RCC_WheelCollider wheel, string variant)
        {
            // Find returns null for a missing variant, so a misspelt name throws
            // NullReferenceException instead of returning false.
            return wheel.wheelModel.Find(variant).gameObject.activeSelf;
        }

        // Job 1: the money labels, the saved second car dressed from its saves (both flags read
        // through the "Player" tag) and put in the garage, the other cars parked apart above the map.
        [Fact]
        public void StartUpShowsTheMoneyDressesTheSelectedCarAndParksTheOthers()
        {
            // 1500 gold is saved. Bucks are left unsaved and are expected to show 9000.
            FPlayerPrefs.SetInt("Gold", 1500);
            FPlayerPrefs.SetString("CurrentCar", "Niva");
            // The colour is saved as four 0 to 255 components separated by spaces. "255 0 0 255"
            // must come back as Color.red on the body material.
            FPlayerPrefs.SetString("Niva_CurrentCarColor", "255 0 0 255");
            FPlayerPrefs.SetString("Niva_CurrentDisk", "disk_2");
            FPlayerPrefs.SetString("Niva_CurentTire", "koleso_2");
            FPlayerPrefs.SetFloat("Niva_Clearance", 0.5f);
            FPlayerPrefs.SetString("Niva_CurentRightFlag", "RightFlag_kz");
            FPlayerPrefs.SetString("Niva_CurentLeftFlag", "LeftFlag_ru");
            FPlayerPrefs.SetFloat("Niva_wheelSize_", 1.1f);
            // Niva is neither the first nor the last car, so its selection can only come from the
            // saved CurrentCar.
            Car hunter = MakeCar("UAZ_Hunter"), niva = MakeCar("Niva"), gazel = MakeCar("Gazel");

            InitMainMenu init = Menu(hunter, niva, gazel);

            Assert.Equal("1500", init.gold.text);
            Assert.Equal("9000", init.bucks.text);
            // The selected car stands at (0, 2, 0) with physics on. The others are parked,
            // kinematic, at heights that depend on their place in the list.
            Assert.Equal(new Vector3(0, 2, 0), niva.go.transform.position);
            Assert.False(niva.go.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(Color.red, niva.spec.carColors[0].color);
            Assert.All(niva.wheels, w => Assert.True(Shows(w, "disk_2") && !Shows(w, "disk_1") && Shows(w, "koleso_2")));
            // The saved wheel size 1.1 becomes the uniform scale of every wheel model, and the
            // saved clearance 0.5 becomes every suspension distance.
            Assert.All(niva.wheels, w => Assert.Equal(new Vector3(1.1f, 1.1f, 1.1f), w.wheelModel.localScale));
            Assert.All(niva.wheels, w => Assert.Equal(0.5f, w.wheelCollider.suspensionDistance));
            Assert.True(niva.spec.rightFlag.activeSelf && niva.spec.leftFlag.activeSelf);
            Assert.Same(niva.spec.flagsMaterial[1], niva.spec.rightFlag.GetComponent<Renderer>().sharedMaterial);
            Assert.Same(niva.spec.flagsMaterial[0], niva.spec.leftFlag.GetComponent<Renderer>().sharedMaterial);
            Assert.True(hunter.go.GetComponent<Rigidbody>().isKinematic && gazel.go.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(new Vector3(0, 1000, 0), hunter.go.transform.position);
            Assert.Equal(new Vector3(0, 3000, 0), gazel.go.transform.position);
        }

        private sealed class Carousel
        {
            public InitMainMenu init;
            public ChangerCarMenu changer;
            public GarageCamera camera;
            public Car[] cars;
        }

        /// <summary>The car list panel with its buy and select buttons and the garage camera.</summary>
        private static Carousel MakeCarousel(params string[] names)
        {
            Carousel k = new Carousel();
            k.cars = names.Select(n => MakeCar(n)).ToArray();
            k.init = Menu(k.cars);
            GameObject cam = Obj("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            // GarageCamera sits on the camera tagged MainCamera. The carousel test expects it to
            // target the car in the spot and to stand at (0, 4, -6).
            k.camera = cam.AddComponent<GarageCamera>();
            GameObject panel = Obj("CarList", null, false);
            k.changer = panel.AddComponent<ChangerCarMenu>();
            k.changer.initMainMenu = k.init;
            k.changer.buyCarForGoldButton = MakeBuyButton("buyGold", panel);
            k.changer.buyCarForBucksButton = MakeBuyButton("buyBucks", panel);
            k.changer.setCarButton = Obj("setCar", panel);
            // The select button calls SetCurrentCar, as it would in the scene.
            k.changer.setCarButton.AddComponent<Button>().onClick.AddListener(k.changer.SetCurrentCar);
            // The panel is activated only after everything is wired. One frame then runs so the
            // carousel starts.
            panel.SetActive(true);
            EngineHost.RunFrames(1);
            return k;
        }

        // Job 2: next car with its prices, bought for gold (owned and selected), parked apart,
        // back to an owned car that is selected with the select button; the camera follows.
        [Fact]
        public void CarouselBuysACarForGoldAndSelectsAnOwnedOne()
        {
            Carousel k = MakeCarousel("UAZ_Hunter", "Niva", "Gazel", "Kamaz");
            ChangerCarMenu changer = k.changer;
            Car hunter = k.cars[0], niva = k.cars[1];

            // Stepping on from the first car reaches Niva, which is not bought, so both buy
            // buttons show its prices and the select button is hidden.
            changer.ChangeCar(1);
            Assert.Equal(new Vector3(0, 2, 0), niva.go.transform.position);
            Assert.False(niva.go.GetComponent<Rigidbody>().isKinematic);
            Assert.True(hunter.go.GetComponent<Rigidbody>().isKinematic);
            Assert.True(changer.buyCarForGoldButton.gameObject.activeSelf && changer.buyCarForBucksButton.gameObject.activeSelf);
            Assert.False(changer.setCarButton.activeSelf);
            Assert.Equal("1000", changer.buyCarForGoldButton.goldPrice.text);
            Assert.Equal("500", changer.buyCarForBucksButton.bucksPrice.text);
            Assert.Same(niva.go.transform, k.camera.target);
            Assert.Equal(new Vector3(0, 4, -6), k.camera.transform.position);

            // 9000 - 1000 = 8000 gold. BuyCar_Niva is saved as 1, Niva becomes the current car and
            // both buy buttons hide.
            Press(changer.buyCarForGoldButton);
            Assert.Equal(8000, GameManager.instance.Gold);
            Assert.Equal("8000", k.init.gold.text);
            Assert.Equal(1, FPlayerPrefs.GetInt("BuyCar_Niva", 0));
            Assert.Equal("Niva", GameManager.instance.CurrentCar);
            Assert.False(changer.buyCarForGoldButton.gameObject.activeSelf || changer.buyCarForBucksButton.gameObject.activeSelf);

            changer.ChangeCar(1);
            // With Gazel in the spot, the other three cars are parked above y 100, each at its own
            // height.
            var parked = k.cars.Where(c => c.go.transform.position.y > 100).Select(c => c.go.transform.position.y).ToList();
            Assert.Equal(3, parked.Distinct().Count());

            // Back on Niva, which is owned and current, neither the select button nor a buy button
            // shows.
            changer.ChangeCar(-1);
            Assert.False(changer.setCarButton.activeSelf || changer.buyCarForGoldButton.gameObject.activeSelf);
            // UAZ_Hunter is owned without a purchase but is not current, so only the select button
            // shows.
            changer.ChangeCar(-1);
            Assert.Equal(new Vector3(0, 2, 0), hunter.go.transform.position);
            Assert.True(changer.setCarButton.activeSelf);
            Assert.False(changer.buyCarForGoldButton.gameObject.activeSelf);

            // Selecting makes UAZ_Hunter the current car and hides the select button.
            changer.setCarButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal("UAZ_Hunter", GameManager.instance.CurrentCar);
            Assert.False(changer.setCarButton.activeSelf);
        }

        // Job 2, the money check: too few bucks buys nothing and leaves the buy buttons shown.
        [Fact]
        public void CarWithTooFewBucksIsNotBought()
        {
            // One buck below Niva's price of 500.
            FPlayerPrefs.SetInt("Bucks", 499);
            Carousel k = MakeCarousel("UAZ_Hunter", "Niva");
            // Stepping back from the first of two cars wraps round to Niva, the last one.
            k.changer.ChangeCar(-1);

            // Nothing changes: the bucks, the ownership flag and the current car stay as they
            // were, and the buy button stays shown.
            Press(k.changer.buyCarForBucksButton);

            Assert.Equal(499, GameManager.instance.Bucks);
            Assert.Equal(0, FPlayerPrefs.GetInt("BuyCar_Niva", 0));
            Assert.Equal("UAZ_Hunter", GameManager.instance.CurrentCar);
            Assert.True(k.changer.buyCarForBucksButton.gameObject.activeSelf);
        }

        // Job 2, reopening: the list left on an unbought car opens on the selected car in the garage
        // spot; stepping on, one car at a time stands there.
        [Fact]
        public void ReopenedCarListShowsTheSelectedCarAndStepsOneCarAtATime()
        {
            Carousel k = MakeCarousel("UAZ_Hunter", "Niva", "Kamaz_6520");
            // Stepping back from the first of three cars wraps round to the unbought Kamaz_6520.
            // Closing and reopening the panel must bring the current car back to the spot, with
            // the camera on it.
            k.changer.ChangeCar(-1);
            k.changer.gameObject.SetActive(false);
            k.changer.gameObject.SetActive(true);
            Assert.Equal(new Vector3(0, 2, 0), k.cars[0].go.transform.position);
            Assert.Same(k.cars[0].go.transform, k.camera.target);

            k.changer.ChangeCar(1);
            // After one step only Niva stands in the spot, so the car shown before it was moved
            // away.
            Assert.Equal(new[] { "Niva" }, k.cars.Where(c => c.go.transform.position == new Vector3(0, 2, 0)).Select(c => c.spec.carName));
        }

        // Job 2, leaving: Back on a truck the player does not own puts the selected car back in the
        // spot, and the main node and the tiles work on it; a car selected in the list stays.
        [Fact]
        public void LeavingTheCarListOnAnUnboughtCarKeepsTheSelectedOne()
        {
            Label("Title").gameObject.tag = "TitleMenu";
            GameObject backGo = Obj("Back");
            backGo.tag = "BackButton";
            BackButton back = backGo.AddComponent<BackButton>();
            Carousel k = MakeCarousel("UAZ_Hunter", "Niva", "Kamaz_6520");
            // The third car becomes a truck after Menu has already run.
            k.cars[2].spec.typeCar = CarSpecifications.TypeCar.Truck;
            NodeNavigationMenu main = NodeMenu("Гараж", k.changer.gameObject, true);
            MainNode mainNode = main.gameObject.AddComponent<MainNode>();
            mainNode.nameCar = Label("carName", main.gameObject);
            NavigationMenu trailer = Item("Прицеп", main.gameObject, Obj("TrailerMenu", null, false), NavigationMenu.TypeCar.Truck);
            // The panel is deactivated before NodeNavigationMenu is added, so the node starts only
            // after its root flag, other menu and child list are set.
            k.changer.gameObject.SetActive(false);
            NodeNavigationMenu list = k.changer.gameObject.AddComponent<NodeNavigationMenu>();
            list.otherMenu = main.gameObject;
            list.isRootNode = true;
            list.allChildrenNavigationMenu = new List<NavigationMenu>();
            k.changer.gameObject.SetActive(true);
            DisksProductUI disk = Tile<DisksProductUI>("disk_2", 300, false);
            EngineHost.RunFrames(1);

            k.changer.ChangeCar(-1);
            // Back with the unbought truck shown closes the list and puts UAZ_Hunter back in the
            // spot with the camera on it. The main node names that car and hides the truck-only
            // trailer item.
            Press(back);

            Assert.False(k.changer.gameObject.activeSelf);
            Assert.Equal(new Vector3(0, 2, 0), k.cars[0].go.transform.position);
            Assert.Same(k.cars[0].go.transform, k.camera.target);
            Assert.Equal("UAZ_Hunter", mainNode.nameCar.text);
            Assert.False(trailer.gameObject.activeSelf);
            // The disk is bought for the restored car: 9000 - 300 = 8700 bucks. It is saved under
            // UAZ_Hunter, and nothing is saved under Kamaz_6520.
            Click(disk.buyButton);
            Assert.Equal(8700, GameManager.instance.Bucks);
            Assert.Equal("disk_2", FPlayerPrefs.GetString("UAZ_Hunter_CurrentDisk", ""));
            Assert.Equal(0, FPlayerPrefs.GetInt("Kamaz_6520_disk_2", 0));

            // Back from the main node reopens the list. Stepping to Niva and buying it for gold
            // makes it current, and Back then leaves it in the spot, named in the main node.
            Press(back);
            k.changer.ChangeCar(1);
            Press(k.changer.buyCarForGoldButton);
            Press(back);
            Assert.Equal(new Vector3(0, 2, 0), k.cars[1].go.transform.position);
            Assert.Equal("Niva", mainNode.nameCar.text);

            // Leaving the garage scene with the list open tears it down after the cars.
            Press(back);
            EngineHost.LoadScene("City");
            Assert.DoesNotContain(EngineHost.Log, l => l.StartsWith("Exception"));
        }

        /// <summary>A shop tile as the scene holds it; its Awake runs when it is activated.</summary>
        private static T Tile<T>(string nameProduct, int price, bool forGold, Action<T> inspector = null) where T : ProductUI
        {
            // The tile stays inactive until its fields are set. forGold chooses the price and icon
            // it shows, and the inspector callback runs before activation, so Awake sees any extra
            // fields.
            GameObject go = Obj("tile_" + nameProduct, null, false);
            T tile = go.AddComponent<T>();
            tile.nameProduct = nameProduct;
            // Both prices are equal, so the charge is the same whichever currency forGold picks.
            tile.priceForGold = tile.priceForBucks = price;
            tile.forGold = forGold;
            tile.priceText = Label("price", go);
            tile.iconGold = Obj("iconGold", go);
            tile.iconBucks = Obj("iconBucks", go);
            tile.buyButton = Obj("buy", go);
            // The buttons are wired to BuyProduct and SetProduct, as they would be in the scene.
            tile.buyButton.AddComponent<Button>().onClick.AddListener(tile.BuyProduct);
            tile.setButton = Obj("set", go);
            tile.setButton.AddComponent<Button>().onClick.AddListener(tile.SetProduct);
            if (inspector != null)
                inspector(tile);
            go.SetActive(true);
            return tile;
        }

        private static void Click(GameObject button)
        {
            // Invokes the onClick listeners directly, with no pointer events.
            button.GetComponent<Button>().onClick.Invoke();
        }

        // Job 3: a disk tile previews on press, is bought with bucks and put on; the default disk
        // can be put back on; SetCarSpecifications dresses the car from what was saved.
        [Fact]
        public void DiskTileIsPreviewedBoughtPutOnAndSavedPerCar()
        {
            Car car = MakeCar("UAZ_Hunter");
            InitMainMenu init = Menu(car);
            DisksProductUI disk2 = Tile<DisksProductUI>("disk_2", 300, false);
            // disk_1 is the default disk, priced 0 and already current, so neither of its buttons
            // shows.
            DisksProductUI disk1 = Tile<DisksProductUI>("disk_1", 0, false);
            EngineHost.RunFrames(1);
            Assert.Equal("300", disk2.priceText.text);
            Assert.True(disk2.iconBucks.activeSelf && !disk2.iconGold.activeSelf);
            Assert.True(disk2.buyButton.activeSelf && !disk2.setButton.activeSelf);
            Assert.False(disk1.buyButton.activeSelf || disk1.setButton.activeSelf);

            // A press previews the disk on every wheel without charging anything.
            Press(disk2);
            Assert.All(car.wheels, w => Assert.True(Shows(w, "disk_2") && !Shows(w, "disk_1")));

            // 9000 - 300 = 8700 bucks. The ownership flag and the current disk are saved under the
            // UAZ_Hunter prefix. disk_2 is now owned and current, so it shows no button, while
            // disk_1 is owned but not current, so it shows its select button.
            Click(disk2.buyButton);
            Assert.Equal(8700, GameManager.instance.Bucks);
            Assert.Equal("8700", init.bucks.text);
            Assert.Equal(1, FPlayerPrefs.GetInt("UAZ_Hunter_disk_2", 0));
            Assert.Equal("disk_2", FPlayerPrefs.GetString("UAZ_Hunter_CurrentDisk", ""));
            Assert.False(disk2.buyButton.activeSelf || disk2.setButton.activeSelf);
            Assert.True(disk1.setButton.activeSelf);

            // Putting disk_1 back costs nothing, switches the wheels, and gives disk_2 a select
            // button.
            Click(disk1.setButton);
            Assert.Equal("disk_1", FPlayerPrefs.GetString("UAZ_Hunter_CurrentDisk", ""));
            Assert.All(car.wheels, w => Assert.True(Shows(w, "disk_1") && !Shows(w, "disk_2")));
            Assert.True(disk2.setButton.activeSelf);

            // disk_2 is previewed again, and then SetCarSpecifications restores the saved disk_1,
            // because a preview alone is never saved.
            Press(disk2);
            car.spec.SetCarSpecifications();
            Assert.All(car.wheels, w => Assert.True(Shows(w, "disk_1") && !Shows(w, "disk_2")));
        }

        // Job 3, the other tiles: colour (gold), tire, right flag and wheel pair, each bought and put on.
        [Fact]
        public void ColourTireFlagAndWheelTilesAreBoughtAndPutOn()
        {
            Car car = MakeCar("UAZ_Hunter");
            Menu(car);
            // The colour tile has no product name. Its colour comes from colorImg, which the
            // inspector callback sets before Awake.
            ColorProductUI red = Tile<ColorProductUI>("", 100, true, t =>
            {
                t.colorImg = Obj("img", t.gameObject).AddComponent<Image>();
                t.colorImg.color = Color.red;
            });
            TiresProductUI tire = Tile<TiresProductUI>("koleso_2", 200, false);
            FlagsProductUI flag = Tile<FlagsProductUI>("kz", 300, false, t => t.isRightFlag = true);
            WheelProductUI wheel = Tile<WheelProductUI>("Wheel2", 400, false);
            EngineHost.RunFrames(1);

            // The press previews red on the body material before anything is bought.
            Press(red);
            Assert.Equal((Color)new Color32(255, 0, 0, 255), car.spec.carColors[0].color);
            Click(red.buyButton);
            Click(tire.buyButton);
            Click(flag.buyButton);
            Click(wheel.buyButton);

            // Gold: 9000 - 100 = 8900. Bucks: the tire, flag and wheel tiles cost 200 + 300 + 400
            // = 900.
            Assert.Equal(8900, GameManager.instance.Gold);
            Assert.Equal(9000 - 900, GameManager.instance.Bucks);
            Assert.Equal("255 0 0 255", FPlayerPrefs.GetString("UAZ_Hunter_CurrentCarColor", ""));
            Assert.Equal("RightFlag_kz", FPlayerPrefs.GetString("UAZ_Hunter_CurentRightFlag", ""));
            Assert.True(car.spec.rightFlag.activeSelf);
            // The wheel pair is saved as CurentWheelTruck. After these buys the current disk also
            // reads disk_2, although no disk tile was bought.
            Assert.Equal("Wheel2", FPlayerPrefs.GetString("UAZ_Hunter_CurentWheelTruck", ""));
            Assert.Equal("koleso_2", FPlayerPrefs.GetString("UAZ_Hunter_CurentTire", ""));
            Assert.Equal("disk_2", FPlayerPrefs.GetString("UAZ_Hunter_CurrentDisk", ""));
            Assert.All(car.wheels, w => Assert.True(Shows(w, "koleso_2") && Shows(w, "disk_2") && !Shows(w, "koleso_1")));
            // All four products are owned and current, so no tile shows a button.
            Assert.All(new ProductUI[] { red, tire, flag, wheel }, t => Assert.False(t.buyButton.activeSelf || t.setButton.activeSelf));
        }

        // Job 3 on a second car: bought and selected in the car list, it is the car the tiles dress
        // and save for; the first car keeps its parts.
        [Fact]
        public void TilesTuneTheSecondCarBoughtInTheCarList()
        {
            Carousel k = MakeCarousel("UAZ_Hunter", "Niva");
            Car hunter = k.cars[0], niva = k.cars[1];
            // Niva is bought for gold and so becomes current before the tiles exist.
            k.changer.ChangeCar(1);
            Press(k.changer.buyCarForGoldButton);
            ColorProductUI red = Tile<ColorProductUI>("", 100, true, t =>
            {
                t.colorImg = Obj("img", t.gameObject).AddComponent<Image>();
                t.colorImg.color = Color.red;
            });
            DisksProductUI disk = Tile<DisksProductUI>("disk_2", 300, false);
            TiresProductUI tire = Tile<TiresProductUI>("koleso_2", 200, false);
            FlagsProductUI flag = Tile<FlagsProductUI>("kz", 300, false, t => t.isRightFlag = true);
            EngineHost.RunFrames(1);

            Press(red);
            Click(red.buyButton);
            Click(disk.buyButton);
            Click(tire.buyButton);
            Click(flag.buyButton);

            // Every save goes under the Niva prefix, not under the first car.
            Assert.Equal("255 0 0 255", FPlayerPrefs.GetString("Niva_CurrentCarColor", ""));
            Assert.Equal("disk_2", FPlayerPrefs.GetString("Niva_CurrentDisk", ""));
            Assert.Equal("koleso_2", FPlayerPrefs.GetString("Niva_CurentTire", ""));
            Assert.Equal("RightFlag_kz", FPlayerPrefs.GetString("Niva_CurentRightFlag", ""));
            Assert.Equal(Color.red, niva.spec.carColors[0].color);
            Assert.All(niva.wheels, w => Assert.True(Shows(w, "disk_2") && Shows(w, "koleso_2")));
            Assert.True(niva.spec.rightFlag.activeSelf);
            // UAZ_Hunter keeps its default white body, disk_1, koleso_1 and hidden right flag.
            Assert.Equal(Color.white, hunter.spec.carColors[0].color);
            Assert.All(hunter.wheels, w => Assert.True(Shows(w, "disk_1") && Shows(w, "koleso_1") && !Shows(w, "disk_2")));
            Assert.False(hunter.spec.rightFlag.activeSelf);
        }

        private static CharacteristicsMenuParameter Row(string name, GameObject parent)
        {
            // A characteristic row has a value label plus a yellow bar and a green bar, each given
            // a RectTransform.
            CharacteristicsMenuParameter row = Obj(name, parent).AddComponent<CharacteristicsMenuParameter>();
            row.value = Label("value", row.gameObject);
            row.yellowLine = Obj("yellow", row.gameObject).AddComponent<Image>();
            row.yellowLine.gameObject.AddComponent<RectTransform>();
            row.greenLine = Obj("green", row.gameObject).AddComponent<Image>();
            row.greenLine.gameObject.AddComponent<RectTransform>();
            return row;
        }

        private static InnerImprovementsNode Node(GameObject parent, InnerCharacteristicsMenu menu, int level, int bucks, int gold, params InnerImprovementsNode[] needs)
        {
            GameObject go = Obj("engine" + level, parent);
            InnerImprovementsNode node = go.AddComponent<InnerImprovementsNode>();
            go.AddComponent<Outline>();
            // Every node is an Engine node with its own level and prices. dependingNodes lists the
            // nodes that must be owned before this level can be bought.
            node.typeImprovement = InnerImprovementsNode.TypeImprovement.Engine;
            node.level = level;
            node.priceBucks = bucks;
            node.priceGold = gold;
            node.dependingNodes = needs;
            node.InnerCharacteristicsMenu = menu;
            node.nameUI = Label("name", go);
            node.nameUI.text = "Двигатель";
            node.levelUI = Label("level", go);
            node.toggle = Obj("toggle", go).AddComponent<Toggle>();
            return node;
        }

        // Job 4: the nodes open the menu; a level whose prerequisite is not owned is faded; the
        // owned-prerequisite level is previewed, bought with bucks and applied to the car.
        [Fact]
        public void EngineLevelIsPreviewedAndBoughtWhenItsPrerequisiteIsOwned()
        {
            Car car = MakeCar("UAZ_Hunter");
            InitMainMenu init = Menu(car);
            GameObject menuGo = Obj("InnerMenu", null, false);
            InnerCharacteristicsMenu menu = menuGo.AddComponent<InnerCharacteristicsMenu>();
            menu.title = Label("title", menuGo);
            // Each public field of type CharacteristicsMenuParameter gets a row named after it, so
            // the menu finds every row it reads, however many there are.
            foreach (var f in typeof(InnerCharacteristicsMenu).GetFields().Where(f => f.FieldType == typeof(CharacteristicsMenuParameter)))
                f.SetValue(menu, Row(f.Name, menuGo));
            menu.buyButtonBucks = MakeBuyButton("buyBucks", menuGo);
            menu.buyButtonGold = MakeBuyButton("buyGold", menuGo);
            // The fade object starts hidden. The test expects it to show when the chosen level's
            // prerequisite is not owned.
            menu.fadeButtons = Obj("fade", menuGo, false);
            GameObject tree = Obj("EngineTree", null, false);
            InnerImprovementsNode level1 = Node(tree, menu, 1, 200, 400);
            // Level 2 depends on level 1.
            InnerImprovementsNode level2 = Node(tree, menu, 2, 300, 600, level1);

            // Activating the tree opens the menu, with the node's name as the title and the base
            // power shown.
            tree.SetActive(true);
            EngineHost.RunFrames(1);
            Assert.True(menuGo.activeSelf);
            Assert.Equal("Двигатель", menu.title.text);
            Assert.Equal("100 л. с", menu.Power.value.text);

            // Level 2 without level 1 shows the fade. It previews 120 (base 100 + 10 + 20) and
            // shows a price of 300.
            Press(level2);
            Assert.True(menu.fadeButtons.activeSelf);
            Assert.Equal("120 л. с", menu.Power.value.text);
            Assert.Equal("300", menu.buyButtonBucks.bucksPrice.text);

            // Level 1 has no prerequisite: the fade hides, both buy buttons show, and the preview
            // of 110 is shown in green.
            Press(level1);
            Assert.False(menu.fadeButtons.activeSelf);
            Assert.True(menu.buyButtonBucks.gameObject.activeSelf && menu.buyButtonGold.gameObject.activeSelf);
            Assert.Equal("110 л. с", menu.Power.value.text);
            Assert.Equal(Color.green, menu.Power.value.color);

            // 9000 - 200 = 8800 bucks. The car's Engine becomes 1 and the node's toggle shows it
            // is owned. The value turns white again because the preview now equals what is
            // installed.
            Press(menu.buyButtonBucks);
            Assert.Equal(8800, GameManager.instance.Bucks);
            Assert.Equal("8800", init.bucks.text);
            Assert.Equal(1, car.inner.Engine);
            Assert.True(level1.toggle.gameObject.activeSelf);
            Assert.False(menu.buyButtonBucks.gameObject.activeSelf);
            Assert.Equal("110 л. с", menu.Power.value.text);
            Assert.Equal(Color.white, menu.Power.value.color);

            // With level 1 owned, level 2's prerequisite is met and no fade shows.
            Press(level2);
            Assert.False(menu.fadeButtons.activeSelf);
        }

        // Job 5: the sliders move the clearance (with the anti-roll) and the wheel size on every
        // wheel; buying saves the chosen values for the car.
        [Fact]
        public void ClearanceAndWheelSizeSlidersPreviewAndBuyingSavesThem()
        {
            Car car = MakeCar("UAZ_Hunter");
            InitMainMenu init = Menu(car);
            GameObject cg = Obj("Clearance", null, false);
            Scrollbar cs = cg.AddComponent<Scrollbar>();
            ClearanceMenu clearance = cg.AddComponent<ClearanceMenu>();
            clearance.price = 300;
            clearance.priceUI = Label("price", cg);
            // The listeners are wired as in the scene, so setting a scrollbar's value runs the
            // menu's handler.
            cs.onValueChanged.AddListener(clearance.SetClearence);
            GameObject wg = Obj("WheelSize", null, false);
            Scrollbar ws = wg.AddComponent<Scrollbar>();
            WheelSizeMenu size = wg.AddComponent<WheelSizeMenu>();
            size.price = 200;
            size.priceUI = Label("price", wg);
            ws.onValueChanged.AddListener(size.SetWheelSize);
            cg.SetActive(true);
            wg.SetActive(true);
            EngineHost.RunFrames(1);
            // The start values follow from the car's ranges: (0.3 - 0.2) / (0.6 - 0.2) = 0.25 for
            // clearance and (1 - 0.8) / (1.2 - 0.8) = 0.5 for wheel size.
            Assert.Equal(0.25f, cs.value, 3);
            Assert.Equal(0.5f, ws.value, 3);
            Assert.Equal("300", clearance.priceUI.text);

            // Both sliders at 1 select the maximum. Anti-roll reaches 9000 at once, while the
            // suspension of 0.6 and the scale of 1.2 are only checked after 20 frames.
            cs.value = 1f;
            ws.value = 1f;
            Assert.Equal(9000f, car.rcc.antiRollFrontHorizontal);
            Assert.Equal(9000f, car.rcc.antiRollRearHorizontal);
            EngineHost.RunFrames(20);
            Assert.All(car.wheels, w => Assert.Equal(0.6f, w.wheelCollider.suspensionDistance, 3));
            Assert.All(car.wheels, w => Assert.Equal(1.2f, w.wheelModel.localScale.y, 3));

            // 300 + 200 = 500 bucks are taken, leaving 8500. Clearance, anti-roll and wheel size
            // are saved under the car's prefix.
            clearance.BuyClearance();
            size.BuyWheelSize();
            Assert.Equal(8500, GameManager.instance.Bucks);
            Assert.Equal("8500", init.bucks.text);
            Assert.Equal(0.6f, FPlayerPrefs.GetFloat("UAZ_Hunter_Clearance", 0), 3);
            Assert.Equal(9000f, FPlayerPrefs.GetFloat("UAZ_Hunter_AntiRoll", 0));
            Assert.Equal(1.2f, FPlayerPrefs.GetFloat("UAZ_Hunter_wheelSize_", 0), 3);
        }

        // Job 6: pressing a frame puts it on alone; the front frame links itself to the front door,
        // which then takes no damage; with the back frame on instead, the door is hit.
        [Fact]
        public void FrontFrameGuardsTheFrontDoor()
        {
            Car car = MakeCar("UAZ_Hunter");
            // One frame lets the car's components start before the frame menus exist.
            EngineHost.RunFrames(1);
            ProtectiveCarcassMenu front = Obj("frontFrame").AddComponent<ProtectiveCarcassMenu>();
            ProtectiveCarcassMenu back = Obj("backFrame").AddComponent<ProtectiveCarcassMenu>();
            // Index 1 selects the back frame. The front menu keeps the default index 0.
            back.protectiveCarcassIndex = 1;

            // Pressing the front menu turns frame 0 on and frame 1 off, and links the door to
            // frame 0. A hit of 50 then leaves the door at 100.
            Press(front);
            Assert.True(car.spec.protectiveCarcass[0].activeSelf);
            Assert.False(car.spec.protectiveCarcass[1].activeSelf);
            Assert.Same(car.spec.protectiveCarcass[0], car.door.protectiveCarcass);
            car.door.TakeDamage(null, 50);
            Assert.Equal(100, car.door.currentHealth);

            // With the back frame on instead, the front frame is removed. The same hit takes the
            // door from 100 to 50 and the car from 1000 to 950.
            Press(back);
            Assert.False(car.spec.protectiveCarcass[0].activeSelf);
            car.door.TakeDamage(null, 50);
            Assert.Equal(50, car.door.currentHealth);
            Assert.Equal(950, car.damage.currentHealth);
        }

        private static T Service<T>(string name, out TimedRewards timer) where T : MonoBehaviour
        {
            // The service gets a child timer. T must have public fields named timerParentGo and
            // priceBucks; otherwise GetField returns null and SetValue throws.
            T service = Obj(name).AddComponent<T>();
            GameObject timerGo = Obj(name + "Timer", service.gameObject);
            timer = timerGo.AddComponent<TimedRewards>();
            // A fixed now, so the test can expect lastRewardTime to equal it exactly.
            timer.now = new DateTime(2024, 5, 1, 12, 0, 0);
            typeof(T).GetField("timerParentGo").SetValue(service, timerGo);
            // Each service costs 100 bucks.
            typeof(T).GetField("priceBucks").SetValue(service, 100);
            return service;
        }

        // Job 7: fuel and repair bought for bucks fill the tank and mend the car, restart their
        // timers and hide them.
        [Fact]
        public void FuelAndRepairForBucksFillTheTankMendTheCarAndRestartTheTimers()
        {
            TimedRewards fuelTimer, repairTimer;
            GarageFueling fueling = Service<GarageFueling>("Fueling", out fuelTimer);
            GarageRepair repair = Service<GarageRepair>("Repair", out repairTimer);
            repair.currentVehicleDamageUI = Label("damage", repair.gameObject);
            // Saved before the car is built: tank level 1, with 10 in the tank.
            FPlayerPrefs.SetInt("UAZ_Hunter_Tank", 1);
            FPlayerPrefs.SetFloat("UAZ_Hunter_currentTank", 10);
            Car car = MakeCar("UAZ_Hunter");
            InitMainMenu init = Menu(car);
            EngineHost.RunFrames(1);
            // At 300 of 1000 health, StartTimer shows 30%.
            car.damage.currentHealth = 300;
            repair.StartTimer();
            Assert.Equal("30%", repair.currentVehicleDamageUI.text);

            // The tank is filled to 60 (40 + 20). The timer restarts with lastRewardTime equal to
            // now, and its object hides.
            fueling.BuyFuel();
            Assert.Equal(60f, FPlayerPrefs.GetFloat("UAZ_Hunter_currentTank", 0));
            Assert.Equal(fuelTimer.now, fuelTimer.lastRewardTime);
            Assert.False(fueling.timerParentGo.activeSelf);

            // Health goes back to 1000 and is saved. After both services, 9000 - 100 - 100 = 8800
            // bucks remain.
            repair.BuyRepair();
            Assert.Equal(1000, car.damage.currentHealth);
            Assert.Equal(1000, FPlayerPrefs.GetInt("UAZ_Hunter_currentHealth_", 0));
            Assert.Equal(repairTimer.now, repairTimer.lastRewardTime);
            Assert.False(repair.timerParentGo.activeSelf);
            Assert.Equal(8800, GameManager.instance.Bucks);
            Assert.Equal("8800", init.bucks.text);
        }

        private static NavigationMenu Item(string name, GameObject parent, GameObject opens, NavigationMenu.TypeCar type)
        {
            NavigationMenu item = Obj(name, parent).AddComponent<NavigationMenu>();
            // The item opens the given object, names the title and is shown only for cars of its
            // type.
            item.openMenu = opens;
            item.titleMenu = name;
            item.typeCar = type;
            return item;
        }

        private static NodeNavigationMenu NodeMenu(string title, GameObject otherMenu, bool root)
        {
            // The node starts inactive. otherMenu is where Back leads from a root node.
            NodeNavigationMenu node = Obj(title, null, false).AddComponent<NodeNavigationMenu>();
            node.titleMenu = title;
            node.otherMenu = otherMenu;
            node.isRootNode = root;
            node.allChildrenNavigationMenu = new List<NavigationMenu>();
            return node;
        }

        // Job 8: the root node names the selected car (a truck, not the first car) and shows only the
        // menus of its type; a menu opens its node and Back returns; Back on the root goes to the car
        // list; the city tile loads the city.
        [Fact]
        public void MenusOpenByCarTypeGoBackAndTheCityTileLoadsTheCity()
        {
            // The saved current car is the second one, a truck, so the main node cannot just take
            // the first car.
            FPlayerPrefs.SetString("CurrentCar", "Kamaz_6520");
            Menu(MakeCar("UAZ_Hunter"), MakeCar("Kamaz_6520", CarSpecifications.TypeCar.Truck));
            Label("Title").gameObject.tag = "TitleMenu";
            GameObject backGo = Obj("Back");
            backGo.tag = "BackButton";
            BackButton back = backGo.AddComponent<BackButton>();
            GameObject carList = Obj("CarList", null, false);
            NodeNavigationMenu tuning = NodeMenu("Тюнинг", null, false);
            NodeNavigationMenu main = NodeMenu("Гараж", carList, true);
            MainNode mainNode = main.gameObject.AddComponent<MainNode>();
            mainNode.nameCar = Label("carName", main.gameObject);
            NavigationMenu toTuning = Item("Тюнинг", main.gameObject, tuning.gameObject, NavigationMenu.TypeCar.Both);
            NavigationMenu trailer = Item("Прицеп", main.gameObject, Obj("TrailerMenu", null, false), NavigationMenu.TypeCar.Truck);
            NavigationMenu comfort = Item("Комфорт", main.gameObject, Obj("ComfortMenu", null, false), NavigationMenu.TypeCar.Passenger);
            LoaderLevel city = Obj("City", main.gameObject).AddComponent<LoaderLevel>();

            // On activation the main node names Kamaz_6520 and the title label shows the node's
            // title.
            main.gameObject.SetActive(true);
            EngineHost.RunFrames(1);
            Assert.Equal("Kamaz_6520", mainNode.nameCar.text);
            Assert.Equal("Гараж", GameObject.FindGameObjectWithTag("TitleMenu").GetComponent<Text>().text);
            // The Truck item and the Both item show, while the Passenger item stays hidden.
            Assert.True(trailer.gameObject.activeSelf && toTuning.gameObject.activeSelf);
            Assert.False(comfort.gameObject.activeSelf);

            // Pressing the item opens the tuning node, hides the main node and changes the title.
            Press(toTuning);
            Assert.True(tuning.gameObject.activeSelf);
            Assert.False(main.gameObject.activeSelf);
            Assert.Equal("Тюнинг", GameObject.FindGameObjectWithTag("TitleMenu").GetComponent<Text>().text);

            Press(back);
            Assert.False(tuning.gameObject.activeSelf);
            Assert.True(main.gameObject.activeSelf);
            // Back on the root node hides it and opens its otherMenu, the car list.
            Press(back);
            Assert.False(main.gameObject.activeSelf);
            Assert.True(carList.activeSelf);

            main.gameObject.SetActive(true);
            EngineHost.RunFrames(1);
            // The city tile loads the "RCC City Mobile UI" scene within one frame.
            Press(city);
            EngineHost.RunFrames(1);
            Assert.Equal("RCC City Mobile UI", SceneManager.GetActiveScene().name);
        }
    }
}
