/*
 * Drives the garage scene end to end: browsing, buying, selecting, painting and upgrading cars,
 * paying for repair, fuel and plates, and dressing a car from its saved set. The constructor
 * resets the static PlayerData and registers BuildGarage as the hook that builds the scene. Login
 * then loads the scene, writes saved cars and balances into a PlayFabTitle account and logs in, so
 * each test starts with UAZ shown. Tests call menu and dialog methods directly, run frames so
 * pending store and account calls finish, and check balances, the saved set strings and the car
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using NiobiumStudios;
using PlayFab;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Garage
{
    /// <summary>The "Garage" scene: choosing, buying and tuning cars (MenuAvto_*, CarUpgrade, UI_CarTimer, UI_NumberAuto).</summary>
    public class GarageTests : EngineTest
    {
        /// <summary>
        /// Fixed clock for DailyRewards. The repair and fuel timer strings asserted later are this
        /// time plus whole minutes.
        /// </summary>
        private static readonly DateTime Noon = new DateTime(2024, 5, 1, 12, 0, 0);
        /// <summary>
        /// A saved car set split on '/'. The tests index it through carCharacter as follows: 0 is
        /// the car name after '&gt;', 1 the colour, 2 to 5 the four sticker slots, 6 the tire, 7
        /// the disc, 8 the wheel radius, 9 the ride height, and 10 to 14 the installed upgrade
        /// levels.
        /// </summary>
        private const string UazSet = ">UAZ/Color_red/0/0/0/0/Car_Tire_Standart/Car_Disc_Standart/0.4/0.1/UAZ_power_0/UAZ_fuel_0/UAZ_strength_0/UAZ_carry_0/UAZ_winch_0/<";

        private MenuAvto_UI menu;
        /// <summary>
        /// Garage cars by name, filled by MakeCar so that tests can reach each car's components.
        /// </summary>
        private readonly Dictionary<string, CarUpgrade> cars = new Dictionary<string, CarUpgrade>();
        private Material[] carMats;
        private GameObject msgDialog;
        private UI_NotMoney notMoney;
        private UI_NumberAuto plate;
        private MenuAvto_Inside inside;
        private MenuAvto_Inside_Item tile1, tile2;
        private UI_CarTimer timers;
        private DailyRewards clock;
        /// <summary>
        /// The sticker's sprite. Tests check by reference that its texture lands on the paint
        /// material and that the sprite lands in the sticker slot.
        /// </summary>
        private Sprite fireSprite = new Sprite();
        private PlayFabTitle.Account account;

        public GarageTests()
        {
            // PlayerData is static, so each test resets the car list, catalogue, inventory,
            // current car and tutorial flags before the scene is built.
            PhotonNetwork.offlineMode = false;
            PlayerData.carData = new List<CarData>();
            PlayerData.catalogItems = new List<CatalogLocal.CatalogLocalItem>();
            PlayerData.inventory = null;
            PlayerData.car_current = null;
            PlayerData.isTutorial = PlayerData.isTutorialPrev = false;
            // Loading the scene named Garage runs BuildGarage, and Login does that first.
            EngineHost.SceneHooks["Garage"] = BuildGarage;
        }

        // ---------- fixture ----------

        private static GameObject Obj(string name, GameObject parent)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            return go;
        }

        /// <summary>Gives every empty UI field of the component an object of its own, as the scene's inspector does.</summary>
        private static void Fill(Component c)
        {
            foreach (var f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // A field counts as empty when it is null or holds a destroyed Unity object, which
                // compares equal to null through Unity's overloaded operator. Filled fields are
                // left as they are.
                if (f.GetValue(c) != null && !(f.GetValue(c) is UnityEngine.Object o && o == null))
                    continue;
                // Each empty field gets a child object named after the field, under the
                // component's object.
                GameObject go = Obj(f.Name, c.gameObject);
                Type t = f.FieldType;
                // GameObject fields take the child itself, and the listed component types get that
                // component added to it. Any other type has the child destroyed and the field
                // stays empty.
                if (t == typeof(GameObject))
                    f.SetValue(c, go);
                else if (t == typeof(Slider))
                {
                    // A slider gets a fill rectangle with an Image, because the inside-upgrade
                    // slider test reads the bar colour from fillRect.
                    Slider s = go.AddComponent<Slider>();
                    GameObject fill = Obj("fill", go);
                    s.fillRect = fill.AddComponent<RectTransform>();
                    fill.AddComponent<Image>();
                    f.SetValue(c, s);
                }
                else if (new[] { typeof(Text), typeof(Image), typeof(Button), typeof(Scrollbar), typeof(InputField), typeof(AudioSource) }.Contains(t))
                    f.SetValue(c, go.AddComponent(t));
                else
                    UnityEngine.Object.Destroy(go);
            }
        }

        /// <summary>
        /// Creates a named object, adds the component and fills its empty UI fields. With no
        /// parent, the object sits at the root.
        /// </summary>
        private static T Filled<T>(string name, GameObject parent = null) where T : Component
        {
            T c = Obj(name, parent).AddComponent<T>();
            Fill(c);
            return c;
        }

        /// <summary>
        /// Builds a store item priced as strings, with the currency code in priceType. The display
        /// name is the id.
        /// </summary>
        private static CatalogLocal.CatalogLocalItem Item(string id, string cls, string price = null, string vc = null)
        {
            return new CatalogLocal.CatalogLocalItem { ItemId = id, ItemClass = cls, DisplayName = id, price = price, priceType = vc };
        }

        /// <summary>A garage car: four wheels with tire and disc variants, a body with the shared base material.</summary>
        private CarUpgrade MakeCar(string name, Material baseMat)
        {
            GameObject go = new GameObject(name) { tag = "Player" };
            // The object stays inactive while components are added and wired. It is activated at
            // the end so that their start-up code sees every reference set.
            go.SetActive(false);
            go.AddComponent<Rigidbody>();
            go.AddComponent<PhotonView>();
            RCC_CarControllerV3 rcc = go.AddComponent<RCC_CarControllerV3>();
            CarUpgrade up = go.AddComponent<CarUpgrade>();
            up.carName = name;
            up.rCC_CarControllerV3 = rcc;
            up.min_Clirens = 0.1f; up.max_Clirens = 0.3f;
            up.min_Radius = 0.3f; up.max_Radius = 0.5f;
            up.sticker_null = new Texture2D();
            up.wheels = new GameObject[4];
            // Every wheel holds both tire variants and both disc variants as children. Shown later
            // finds them by these names to see which one is active.
            for (int i = 0; i < 4; i++)
            {
                RCC_WheelCollider wc = Obj("WheelCollider" + i, go).AddComponent<RCC_WheelCollider>();
                wc.gameObject.AddComponent<WheelCollider>();
                GameObject model = Obj("Wheel" + i, go);
                foreach (string tire in new[] { "Car_Tire_Standart", "Car_Tire_Mud" })
                    Obj(tire, model).AddComponent<Tire>().gameObject.AddComponent<MeshRenderer>();
                foreach (string disc in new[] { "Car_Disc_Standart", "Car_Disc_Chrome" })
                    Obj(disc, model).AddComponent<Disk>();
                wc.wheelModel = model.transform;
                up.wheels[i] = model;
                // Only wheel 0 is assigned to the controller by name, as front left.
                if (i == 0)
                {
                    rcc.FrontLeftWheelCollider = wc;
                    rcc.FrontLeftWheelTransform = model.transform;
                }
            }
            // ChooserMat gets the shared base material and the six car materials. Paint reads
            // which of those it picked for the car.
            ChooserMat cm = go.AddComponent<ChooserMat>();
            cm.baseMat = baseMat;
            cm.matsCars = carMats;
            cm.carUpgrade = up;
            // The body starts on the base material. A dressed car shows its picked car material in
            // this slot instead.
            Obj("body", go).AddComponent<MeshRenderer>().sharedMaterials = new[] { baseMat };
            go.AddComponent<SetCarInGarage>();
            CarInnerCharacteristics inner = go.AddComponent<CarInnerCharacteristics>();
            inner.enabled = false;
            HelpManager help = go.AddComponent<HelpManager>();
            help.repairIcon = Obj("repairIcon", go);
            FuelController2 fuel = go.AddComponent<FuelController2>();
            VehicleDamage damage = go.AddComponent<VehicleDamage>();
            // Fuel and damage refer to each other and to the same upgrade and inner stats, so
            // repair and refuel act on one shared set of values.
            fuel.carUpgrade = damage.carUpgrade = up;
            fuel.carController = rcc;
            fuel.carInner = damage.carInner = inner;
            fuel.vehicleDamage = damage;
            damage.fuelController = fuel;
            damage.detachableParts = new List<DetachablePart>();
            damage.smoke = Obj("smoke", go);
            damage.kuzovNormal = Obj("kuzovNormal", go);
            damage.kuzovCrash = Obj("kuzovCrash", go);
            go.AddComponent<Towing>();
            NumberAuto number = go.AddComponent<NumberAuto>();
            number.numbers = new[] { Obj("number", go).AddComponent<TextMeshPro>() };
            number.countryregions = new[] { Obj("region", go).AddComponent<TextMeshPro>() };
            go.SetActive(true);
            cars[name] = up;
            return up;
        }

        /// <summary>
        /// Scene hook. It builds, in order, the singletons the garage looks up, the catalogue,
        /// upgrade and default stat tables, the dialogs, the menu and three cars.
        /// </summary>
        private void BuildGarage()
        {
            new GameObject("Localisation").AddComponent<Localisation>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            clock = new GameObject("DailyRewards").AddComponent<DailyRewards>();
            // All timers in the tests run on this fixed clock, and it moves only when a test sets
            // clock.now.
            clock.now = Noon;
            timers = new GameObject("UI_CarTimer").AddComponent<UI_CarTimer>();
            new GameObject("IAPManager").AddComponent<IAPManager>();

            CatalogLocal catalog = new GameObject("CatalogLocal").AddComponent<CatalogLocal>();
            // Cars come first, and selectCar cycles through them in this order (UAZ, JEEP, ZIL),
            // wrapping at both ends. The ZIL is unavailable, and the JEEP is on sale for 50 gold
            // or 5000 money.
            catalog.items = new List<CatalogLocal.CatalogLocalItem>
            {
                new CatalogLocal.CatalogLocalItem { ItemId = "UAZ", ItemClass = "Car" },
                new CatalogLocal.CatalogLocalItem { ItemId = "JEEP", ItemClass = "Car", price_GC = 50, price_SC = 5000 },
                new CatalogLocal.CatalogLocalItem { ItemId = "ZIL", ItemClass = "Car", isAvailable = false },
                Item("Color_red", "Color", "100", "SC"), Item("Color_blue", "Color", "100", "SC"),
                Item("Sticker_fire", "Sticker", "50", "SC"),
                Item("Car_Tire_Standart", "Tire", "300", "SC"), Item("Car_Tire_Mud", "Tire", "300", "SC"),
                Item("Car_Disc_Standart", "Disc", "5", "GC"), Item("Car_Disc_Chrome", "Disc", "5", "GC"),
                Item("Clirens", "Clirens", "200", "SC"), Item("Radius", "Radius", "200", "SC"),
            };
            // Indices 3 to 5 are the two colours and the sticker, so these lines depend on the
            // order of the list above.
            catalog.items[3].color = Color.red;
            catalog.items[4].color = Color.blue;
            catalog.items[5].img = fireSprite;
            CatalogLocal_Inside upgrades = new GameObject("CatalogLocal_Inside").AddComponent<CatalogLocal_Inside>();
            CarCharDefault defaults = new GameObject("CarCharDefault").AddComponent<CarCharDefault>();
            defaults.items = new List<CarCharDefault.CarCharDefault_Item>();
            foreach (string car in new[] { "UAZ", "JEEP" })
            {
                // Each car gets five upgrade lines. The factors compound per level; for example,
                // power level 2 gives 1.2 × 1.2 = 1.44 times the default torque.
                upgrades.items.AddRange(new[]
                {
                    new CatalogLocal.CatalogLocalItem { ItemId = car + "_power", ItemClass = "power", DisplayName = "power", power_k = 1.2f, speed_k = 1.1f, fuelConsum_k = 1.1f, price_SC = 1000, price_SC_k = 2, price_GC = 10, price_GC_k = 2 },
                    new CatalogLocal.CatalogLocalItem { ItemId = car + "_fuel", ItemClass = "fuel", DisplayName = "fuel", fuel_k = 1.25f },
                    new CatalogLocal.CatalogLocalItem { ItemId = car + "_strength", ItemClass = "strength", DisplayName = "strength", strength_k = 1.2f },
                    new CatalogLocal.CatalogLocalItem { ItemId = car + "_carry", ItemClass = "carry", DisplayName = "carry", carry_k = 1.5f },
                    new CatalogLocal.CatalogLocalItem { ItemId = car + "_winch", ItemClass = "winch", DisplayName = "winch", winch_k = 2f },
                });
                // Default stats serve an unbought car and are the base for upgrades. Power 10
                // gives 10 × 28 = 280 torque, with fuel 60 and strength 1000.
                defaults.items.Add(new CarCharDefault.CarCharDefault_Item
                {
                    carName = car, power = 10, power_max = 30, speed = 100, speed_max = 150, fuel = 60, fuel_max = 150,
                    fuelConsum = 0.5f, fuelConsum_max = 2, strength = 1000, strength_max = 3000, carry = 500, carry_max = 2000, winch = 10, winch_max = 40,
                });
            }

            // Dialogs: UI_Controller keeps Loading at 2 and the money dialog at 3.
            UI_Controller ui = new GameObject("UI_Controller").AddComponent<UI_Controller>();
            ui.windows.Add(new GameObject("MainMenu"));
            ui.BG_Texture = new GameObject("BG_Texture");
            msgDialog = new GameObject("Message");
            Obj("Text", msgDialog).AddComponent<Text>();
            notMoney = Filled<UI_NotMoney>("NotMoney");
            notMoney.moneyForBuy = 10000;
            // The message dialog sits at index 0. The order of this list decides which object
            // stands at each index.
            ui.dialogs.AddRange(new[] { msgDialog, new GameObject("Connect"), new GameObject("Loading"), notMoney.gameObject });
            new GameObject("AccountManager").AddComponent<AccountManager>();
            new GameObject("AccountManager_UI").AddComponent<AccountManager_UI>();

            GameObject camera = new GameObject("MainCamera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camMainMenu cam = camera.AddComponent<camMainMenu>();
            cam.point1 = new GameObject("point1");
            cam.point2 = new GameObject("point2");

            // The garage menu.
            menu = Obj("MenuAvto_UI", null).AddComponent<MenuAvto_UI>();
            // The item prefab is filled and then hidden. The items the menu lists are read back
            // through listItemsGO.
            MenuAvto_Item itemPrefab = Filled<MenuAvto_Item>("itemPrefab");
            itemPrefab.gameObject.SetActive(false);
            menu.itemPrefab = itemPrefab.gameObject;
            menu.scroll_itemParent = Obj("content", menu.gameObject).transform;
            menu.listItemsGO = new List<GameObject>();
            menu.path = new List<string>();
            // Repair costs 100 money and fuel costs 50, the amounts taken in the repair test.
            menu.price_Repair = 100;
            menu.price_Fuel = 50;
            // Four sticker slots named Sticker_1 to Sticker_4. setStickerForChange picks a slot by
            // this name.
            menu.stickers = Enumerable.Range(1, 4).Select(i => Filled<MenuAvto_ItemSticker>("Sticker_" + i, menu.gameObject)).ToArray();
            // Fill runs after the fields set above, so only the menu's remaining empty UI fields
            // get new objects. window_inside, used next as a parent, is one of them.
            Fill(menu);

            // Inside upgrades: two power tiles, the second needing the first.
            inside = Obj("Inside", menu.window_inside).AddComponent<MenuAvto_Inside>();
            // The money and gold texts sit under their own button objects, and the tests read each
            // button's active state through the text's parent.
            inside.txt_money = Obj("txt", Obj("btnMoney", inside.gameObject)).AddComponent<Text>();
            inside.txt_gold = Obj("txt", Obj("btnGold", inside.gameObject)).AddComponent<Text>();
            inside.infoWindow = Obj("Info", inside.gameObject).AddComponent<MenuAvto_Inside_Info>();
            // Every slider field on the info window gets its own filled slider. The fields are
            // found by type rather than by name.
            foreach (var f in typeof(MenuAvto_Inside_Info).GetFields().Where(f => f.FieldType == typeof(MenuAvto_Inside_Slider)))
                f.SetValue(inside.infoWindow, Filled<MenuAvto_Inside_Slider>(f.Name, inside.infoWindow.gameObject));
            tile1 = Filled<MenuAvto_Inside_Item>("1", inside.gameObject);
            tile2 = Filled<MenuAvto_Inside_Item>("2", inside.gameObject);
            // Both tiles share this prefix. The upgrade test expects tile2, the object named 2, to
            // report the id UAZ_power_2.
            tile1.itemID_buffer = tile2.itemID_buffer = "power_";
            tile2.item_prev = tile1;

            plate = Filled<UI_NumberAuto>("UI_NumberAuto");

            Material baseMat = new Material { name = "base" };
            // Six car materials, indexed by ChooserMat.numberCar. MakeCar reads this array, so it
            // must exist before the cars are made.
            carMats = Enumerable.Range(0, 6).Select(i => new Material { name = "car" + i }).ToArray();
            MakeCar("UAZ", baseMat);
            MakeCar("JEEP", baseMat);
            MakeCar("ZIL", baseMat);
        }

        /// <summary>Loads the garage, then logs a player in with these saved cars; the garage shows the first car.</summary>
        private void Login(int money = 10000, int gold = 100, params string[] savedCars)
        {
            EngineHost.LoadScene("Garage");
            // Sixty frames let the scene's objects start before any account exists.
            EngineHost.RunFrames(60);
            account = PlayFabTitle.CreateAccount("driver", "secret");
            account.DisplayName = "Driver";
            // With no cars passed, the player owns only the stock UAZ set. Each saved set is
            // stored as car_1, car_2 and so on.
            string[] saved = savedCars.Length == 0 ? new[] { UazSet } : savedCars;
            for (int i = 0; i < saved.Length; i++)
                Save("car_" + (i + 1), saved[i]);
            Save("car_current", "UAZ");
            Save("numberAvto", "A000AA77RUS");
            PlayFabTitle.SetBalance(account.PlayFabId, "SC", money);
            PlayFabTitle.SetBalance(account.PlayFabId, "GC", gold);
            // Save keys and balances are written to the account before logging in, so the login
            // reads them in. Three frames let the login finish.
            AccountManager.instance.login("driver", "secret");
            EngineHost.RunFrames(3);
            Assert.Same(cars["UAZ"], menu.carUpgrade);
        }

        /// <summary>
        /// Writes a value into the account's stored data. Saved reads back what the garage wrote
        /// there.
        /// </summary>
        private void Save(string key, string value)
        {
            account.Data[key] = new PlayFab.ClientModels.UserDataRecord { Value = value };
        }

        private string Saved(string key)
        {
            return account.Data[key].Value;
        }

        private int Balance(string vc)
        {
            return PlayFabTitle.GetBalance(account.PlayFabId, vc);
        }

        /// <summary>
        /// The material ChooserMat picked for this car, found through its index into carMats.
        /// </summary>
        private Material Paint(string car)
        {
            return carMats[cars[car].GetComponent<ChooserMat>().numberCar];
        }

        /// <summary>
        /// Whether the named tire or disc child of the given wheel is active. Wheel 0 is checked by
        /// default.
        /// </summary>
        private static bool Shown(CarUpgrade car, string part, int wheel = 0)
        {
            return car.wheels[wheel].transform.Find(part).gameObject.activeSelf;
        }

        private List<MenuAvto_Item> ListItems()
        {
            return menu.listItemsGO.Select(g => g.GetComponent<MenuAvto_Item>()).ToList();
        }

        // ---------- jobs ----------

        [Fact]
        public void BrowsingShowsEachCarOwnedForSaleOrUnavailable()
        {
            Login();
            Assert.True(menu.footer_main.activeSelf);
            Assert.False(menu.selectCarWindow_Buy.activeSelf);

            // Forward from UAZ comes the JEEP, which is not owned. The buy window opens with its
            // gold and money prices, the store receives the car id, and the car wears its default
            // set.
            menu.selectCar(true);
            Assert.Same(cars["JEEP"], menu.carUpgrade);
            Assert.False(cars["UAZ"].gameObject.activeSelf);
            Assert.True(menu.selectCarWindow_Buy.activeSelf);
            Assert.False(menu.footer_main.activeSelf);
            Assert.Equal("50", menu.priceCar_Gold.text);
            Assert.Equal("5000", menu.priceCar_Money.text);
            Assert.False(string.IsNullOrEmpty(menu.priceCar_Real.text));
            Assert.Equal("JEEP", IAPManager.instance._idCar);
            Assert.Equal(PlayerData.getCarDefaultSettings("JEEP"), cars["JEEP"].currCarSet);
            Assert.False(menu.btnRepair.activeSelf);

            // Next comes the ZIL, marked unavailable, which shows no buy window.
            menu.selectCar(true);
            Assert.True(menu.UnAvailable.activeSelf);
            Assert.False(menu.selectCarWindow_Buy.activeSelf);

            // Forward from the ZIL wraps to UAZ, and back from UAZ wraps to the ZIL.
            menu.selectCar(true);
            Assert.Same(cars["UAZ"], menu.carUpgrade);
            Assert.True(menu.footer_main.activeSelf && menu.btnRepair.activeSelf);
            menu.selectCar(false);
            Assert.Same(cars["ZIL"], menu.carUpgrade);
        }

        [Fact]
        public void BuyingTheShownCarWithGoldSavesItAsTheNextCarAndMakesItCurrent()
        {
            Login();
            menu.selectCar(true);
            // buyCar(true) pays in gold: 100 - 50 leaves 50, and money is untouched.
            menu.buyCar(true);
            EngineHost.RunFrames(1);

            Assert.Equal(50, PlayerData.gold);
            Assert.Equal(50, Balance("GC"));
            Assert.Equal(10000, Balance("SC"));
            // The new car becomes the second saved set and also the current car.
            Assert.StartsWith(">JEEP/Color_red/", Saved("car_2"));
            Assert.Equal("JEEP", Saved("car_current"));
            Assert.Equal("JEEP", PlayerData.car_current);
            Assert.Equal(2, PlayerData.carData.Count);
            Assert.True(menu.footer_main.activeSelf);
            Assert.False(menu.selectCarWindow_Buy.activeSelf);
            Assert.Equal("Поздравляем с новой машиной!", msgDialog.GetComponentInChildren<Text>().text);
        }

        [Fact]
        public void AShortBalanceOpensTheMoneyDialogForTheDifferenceAndBuysNothing()
        {
            // 3200 money against the JEEP's 5000 leaves 5000 - 3200 = 1800 short, the amount the
            // dialog shows beside the money icon.
            Login(money: 3200);
            menu.selectCar(true);
            menu.buyCar(false);
            EngineHost.RunFrames(1);

            Assert.True(notMoney.gameObject.activeSelf);
            Assert.Equal("1800", notMoney.text_moneyTitle.text);
            Assert.True(notMoney.icon_SC.activeSelf);
            // Nothing is charged or saved, and the current car stays UAZ.
            Assert.Equal(3200, Balance("SC"));
            Assert.Single(PlayerData.carData);
            Assert.False(account.Data.ContainsKey("car_2"));
            Assert.Equal("UAZ", PlayerData.car_current);
        }

        [Fact]
        public void ChoosingAnOwnedCarToDriveSavesItAsCurrent()
        {
            // Replace changes every UAZ in the set, upgrade ids included, which gives a saved JEEP
            // set. Since the JEEP is owned, it opens the select window rather than the buy window.
            Login(savedCars: new[] { UazSet, UazSet.Replace("UAZ", "JEEP") });
            menu.selectCar(true);
            Assert.True(menu.selectCarWindow_Select.activeSelf);
            Assert.False(menu.footer_main.activeSelf);

            menu.selectCarForControll();
            EngineHost.RunFrames(1);

            Assert.Equal("JEEP", PlayerData.car_current);
            Assert.Equal("JEEP", Saved("car_current"));
            Assert.True(menu.footer_main.activeSelf);
            Assert.False(menu.selectCarWindow_Select.activeSelf);
        }

        [Fact]
        public void PaintIsPreviewedWithoutSavingThenBoughtAndStickersGoToTheirSlot()
        {
            Login();
            // The menu path is Main, Outside, Color. The colour list shows the installed red first
            // and blue, for sale, second.
            menu.setCategory("Main");
            menu.setCategory("Outside");
            menu.setCategory("Color");
            List<MenuAvto_Item> colours = ListItems();
            Assert.Equal(2, colours.Count);
            Assert.True(colours[0].state_Installed.activeSelf);
            Assert.True(colours[1].state_forBuy.activeSelf);

            // Preview repaints the material but leaves the saved colour at index 1 unchanged.
            colours[1].btnPreview.onClick.Invoke();
            Assert.Equal(Color.blue, Paint("UAZ").GetColor("_BaseColor"));
            Assert.Equal("Color_red", PlayerData.getCurrentCar().carCharacter[1]);
            EngineHost.PressKey(KeyCode.Escape); // the phone's Back key: the car as saved, the start menu
            EngineHost.RunFrames(1);
            Assert.Equal(Color.red, Paint("UAZ").GetColor("_BaseColor"));
            Assert.Empty(menu.path);
            // After Escape the path is empty, so the colour list is opened again from the top.
            menu.setCategory("Main");
            menu.setCategory("Outside");
            menu.setCategory("Color");
            colours = ListItems();

            // Buying blue costs 100, so 10000 - 100 = 9900, and the colour is written into car_1.
            colours[1].btnBuy.onClick.Invoke();
            EngineHost.RunFrames(1);
            Assert.Equal(9900, Balance("SC"));
            Assert.StartsWith(">UAZ/Color_blue/", Saved("car_1"));
            Assert.Equal(Color.blue, Paint("UAZ").GetColor("_BaseColor"));

            // Back to "Outside": the trail ends with the category chosen.
            menu.setCategory("Outside");
            Assert.Equal(new[] { "Main", "Outside" }, menu.path);

            // Sticker slot 2 is stickers[1] and index 3 of the set. Until a sticker is bought
            // there, the slot shows its add image.
            menu.setCategory("Player_Stickers");
            Assert.True(menu.stickers[1].img_add_go.activeSelf);
            menu.setStickerForChange("Sticker_2");
            // The list holds the one sticker. Buying it costs 50 (9900 - 50 = 9850) and puts its
            // texture on the material's _sticker2 slot.
            ListItems().Single().btnBuy.onClick.Invoke();
            EngineHost.RunFrames(1);
            Assert.Equal(9850, Balance("SC"));
            Assert.Equal("Sticker_fire", PlayerData.getCurrentCar().carCharacter[3]);
            Assert.Same(fireSprite.texture, Paint("UAZ").GetTexture("_sticker2"));
            menu.updateStickerSlots();
            Assert.Same(fireSprite, menu.stickers[1].img.sprite);
            // Slot 1 holds no sticker, so it still shows its add image.
            Assert.True(menu.stickers[0].img_add_go.activeSelf);

            // With the fire sticker installed, its buy button takes it off for free. The slot goes
            // back to 0, and the saved set matches the stock one except for the blue paint.
            menu.setStickerForChange("Sticker_2");
            MenuAvto_Item sticker = ListItems().Single();
            Assert.True(sticker.state_Installed.activeSelf);
            sticker.btnBuy.onClick.Invoke();
            EngineHost.RunFrames(1);
            Assert.Equal("0", PlayerData.getCurrentCar().carCharacter[3]);
            Assert.Equal(UazSet.Replace("Color_red", "Color_blue"), Saved("car_1"));
        }

        [Fact]
        public void TiresAreBoughtThroughTheStoreAndFittedOnEveryWheel()
        {
            Login();
            // Tires are listed in catalogue order, so index 1 is the mud tire.
            menu.setCategory("Tire");
            MenuAvto_Item mud = ListItems()[1];
            mud.btnBuy.onClick.Invoke();
            EngineHost.RunFrames(1);

            // The tire costs 300, so 10000 - 300 = 9700. The item goes into both the account's
            // inventory and PlayerData, and the buy flag is cleared again.
            Assert.Equal(9700, Balance("SC"));
            Assert.Contains(account.Inventory, i => i.ItemId == "Car_Tire_Mud");
            Assert.Contains(PlayerData.inventory, i => i.ItemId == "Car_Tire_Mud");
            Assert.False(menu.isBuyProcess);
            Assert.Equal("Car_Tire_Mud", PlayerData.getCurrentCar().carCharacter[6]);
            Assert.Contains("/Car_Tire_Mud/", Saved("car_1"));
            // Wheel 3, the last one, shows the mud tire and keeps the standard disc.
            Assert.True(Shown(cars["UAZ"], "Car_Tire_Mud", 3));
            Assert.False(Shown(cars["UAZ"], "Car_Tire_Standart", 3));
            Assert.True(Shown(cars["UAZ"], "Car_Disc_Standart", 3));
        }

        // A catalogue item whose price the Inspector left blank gets no price, and the items after it
        // still get theirs.
        [Fact]
        public void CatalogueItemsAfterOneWithABlankPriceGetTheirPrices()
        {
            // This catalogue is built directly, with no scene. Its first item has empty price and
            // currency strings.
            CatalogLocal catalog = new GameObject("CatalogLocal").AddComponent<CatalogLocal>();
            catalog.items = new List<CatalogLocal.CatalogLocalItem> { Item("UAZ", "Car", "", ""), Item("Horn_1", "Horn", "100", "SC") };
            // Three frames run before the converted prices are read.
            EngineHost.RunFrames(3, 0.5f);
            Assert.Null(catalog.items[0].VirtualCurrencyPrices);
            // The second item keeps 100 in the SC currency, held as an unsigned value.
            Assert.Equal(100u, catalog.items[1].VirtualCurrencyPrices["SC"]);
        }

        // An inverted stat (fuel consumption) that falls: the lower bar holds the new value and the
        // green bar above it the installed one.
        [Fact]
        public void AnInvertedStatThatFallsShowsTheGapAboveTheNewValue()
        {
            MenuAvto_Inside_Slider slider = Filled<MenuAvto_Inside_Slider>("slider_fuelConsum");
            // setup gets the installed value 0.5, a change of -20 percent and the inverted flag.
            // 0.5 × 0.8 = 0.4 goes on the lower bar, and 0.5 goes on the upper bar, coloured
            // green.
            slider.setup(0.5f, -20, true);
            Assert.Equal(0.4f, slider.slider_curr.value, 4);
            Assert.Equal(0.5f, slider.slider_mod.value, 4);
            Assert.Equal(Color.green, slider.slider_mod.fillRect.GetComponent<Image>().color);
        }

        [Fact]
        public void AnInsideUpgradeIsComparedAndSoldOnlyAfterThePreviousLevel()
        {
            Login();
            menu.setCategory("Main");
            // Opening Inside shows the inside window, and tile2 carries the UAZ's level-2 power
            // id.
            menu.setCategory("Inside");
            Assert.True(menu.window_inside.activeSelf);
            Assert.Equal("UAZ_power_2", tile2.itemID);

            // Level 2 is not on sale while level 1 is not installed, so its money button stays
            // hidden.
            inside.openInfo(tile2);
            Assert.False(inside.txt_money.transform.parent.gameObject.activeSelf);

            // Level 1 is offered and costs 2000, from price_SC 1000 and price_SC_k 2. Power reads
            // 10 × 1.2 = 12, shown with the +20% gain.
            inside.openInfo(tile1);
            Assert.True(inside.txt_money.transform.parent.gameObject.activeSelf);
            Assert.Equal("2000", inside.txt_money.text);
            Assert.Equal("12 л.с. +20%", inside.infoWindow.slider_power.txt_value.text);

            // buyItem(false) pays in money: 10000 - 2000 = 8000. UAZ_power_1 replaces UAZ_power_0
            // in the saved set.
            inside.buyItem(false);
            EngineHost.RunFrames(1);
            Assert.Equal(8000, Balance("SC"));
            Assert.Contains("/UAZ_power_1/", Saved("car_1"));
            Assert.True(tile1.state_Installed.activeSelf);
            // With level 1 installed, level 2 is now offered.
            inside.openInfo(tile2);
            Assert.True(inside.txt_money.transform.parent.gameObject.activeSelf);

            // Back to the main menu: the shown car is dressed again from the saved set.
            UI_Controller.instance.toBack();
            // Power level 1 gives 1.2 × 28 × 10 = 336 torque.
            Assert.Equal(1.2f * 28f * 10f, cars["UAZ"].rCC_CarControllerV3.engineTorque, 3);
        }

        [Fact]
        public void RideHeightAndWheelRadiusAreBoughtFromTheirSliders()
        {
            Login();
            // The saved ride height, 0.1, is the minimum of the 0.1 to 0.3 range, so the slider
            // starts at 0. Moving it to 1 asks for 0.3, and the preview shows the buy button.
            menu.setCategory("Clirens");
            Assert.Equal(0f, menu.clirens.value, 3);
            menu.clirens.value = 1f;
            menu.previewItem("Clirens");
            Assert.True(menu.btn_Clirens.activeSelf);
            menu.setClirens();
            EngineHost.RunFrames(1);

            // The saved radius, 0.4, sits halfway between 0.3 and 0.5, so this slider starts at
            // 0.5. Moving it to 0 asks for the minimum, 0.3.
            menu.setCategory("Radius");
            Assert.Equal(0.5f, menu.radius.value, 3);
            menu.radius.value = 0f;
            menu.setRadius();
            EngineHost.RunFrames(1);

            // Each change costs 200, so 10000 - 400 = 9600. Index 9 of the set holds the ride
            // height and index 8 the radius, and both are now 0.3.
            Assert.Equal(9600, Balance("SC"));
            string[] set = PlayerData.getCurrentCar().carCharacter;
            Assert.Equal(0.3f, float.Parse(set[9]), 3);
            Assert.Equal(0.3f, float.Parse(set[8]), 3);
            Assert.Equal(UazSet.Replace("0.4/0.1", set[8] + "/" + set[9]), Saved("car_1"));
            // Every wheel gets the new suspension distance and radius, and its model is scaled to
            // 1.75 times the radius.
            foreach (RCC_WheelCollider wheel in cars["UAZ"].rCC_CarControllerV3.allWheelColliders)
            {
                Assert.Equal(0.3f, wheel.wheelCollider.suspensionDistance, 3);
                Assert.Equal(0.3f, wheel.wheelCollider.radius, 3);
                Assert.Equal(0.3f * 1.75f, wheel.wheelModel.localScale.x, 3);
            }
        }

        [Fact]
        public void RepairAndFuelArePaidForAndComeBackFreeOnceTheirTimersRunOut()
        {
            // The car starts at 400 health and 6 fuel, read from FPlayerPrefs when the car loads.
            FPlayerPrefs.SetInt("UAZ_currentHealth_", 400);
            FPlayerPrefs.SetFloat("UAZ_fuel", 6f);
            Login();
            VehicleDamage damage = cars["UAZ"].GetComponent<VehicleDamage>();
            FuelController2 fuel = cars["UAZ"].GetComponent<FuelController2>();
            Assert.Equal(400, damage.currentHealth);
            Assert.Equal(6f, fuel.fuelCurr);
            EngineHost.RunFrames(60);
            // After these frames both the repair and the fuel warnings show. 400 out of the
            // default strength of 1000 reads as 40%.
            Assert.True(menu.goRepair_Need.activeSelf && menu.goFuel_Need.activeSelf);
            Assert.Equal("Прочность: 40%", menu.repair_current.text);

            // Paying takes 100 for repair and 50 for fuel. Health is filled to 1000 and fuel to
            // the default 60, and timers start three minutes (repair) and two minutes (fuel) after
            // the clock.
            menu.repair();
            menu.fuel();
            EngineHost.RunFrames(30);
            Assert.Equal(10000 - 100 - 50, Balance("SC"));
            Assert.Equal(1000, damage.currentHealth);
            Assert.Equal(60f, fuel.fuelCurr);
            Assert.Equal(60f, FPlayerPrefs.GetFloat("UAZ_fuel", 0));
            Assert.Equal(">2024/5/1/12/3/0/<", FPlayerPrefs.GetString("UAZ_timer_Repair", ""));
            Assert.Equal(">2024/5/1/12/2/0/<", FPlayerPrefs.GetString("UAZ_timer_Fuel", ""));

            // Damaged again: nothing comes back before the timers run out, everything after.
            damage.currentHealth = 300;
            fuel.fuelCurr = 1f;
            // One minute on, neither timer has run out, so nothing is restored.
            clock.now = Noon.AddMinutes(1);
            EngineHost.RunFrames(60);
            Assert.Equal(300, damage.currentHealth);
            Assert.Equal(1f, fuel.fuelCurr);
            // At four minutes both timers have run out. Health and fuel come back for free, the
            // balance stays at 9850, and the repair timer restarts from the new time: 4 + 3 = 7
            // minutes past noon.
            clock.now = Noon.AddMinutes(4);
            EngineHost.RunFrames(60);
            Assert.Equal(1000, damage.currentHealth);
            Assert.Equal(60f, fuel.fuelCurr);
            Assert.Equal(">2024/5/1/12/7/0/<", FPlayerPrefs.GetString("UAZ_timer_Repair", ""));
            Assert.Equal(10000 - 150, Balance("SC"));
        }

        [Fact]
        public void ASavedTimerIsLoadedWithTheCarAndATimerAlreadyOutRefuelsIt()
        {
            FPlayerPrefs.SetFloat("UAZ_fuel", 6f);
            // A fuel timer saved one hour before the clock is loaded with the car and reads -60
            // minutes left. The repair timer, which has nothing saved here, shows 3 minutes.
            FPlayerPrefs.SetString("UAZ_timer_Fuel", ">2024/5/1/11/0/0/<");
            Login();
            Assert.Equal(-60, (int)timers.timer_Left_Fuel.TotalMinutes);
            Assert.Equal(3, (int)Math.Round(timers.timer_Left_Repair.TotalMinutes));
            // A timer that has already run out refuels the car to its default 60 over the
            // following frames.
            EngineHost.RunFrames(60);
            Assert.Equal(60f, cars["UAZ"].GetComponent<FuelController2>().fuelCurr);
        }

        [Fact]
        public void ARandomPlateCostsMoneyAPatternPlateGoldAndBothAreSavedAndShown()
        {
            Login();
            // With country rus and the region left as init set it, a random plate costs 1000
            // money: 10000 - 1000 = 9000.
            plate.init();
            plate.change_Country.text = "rus";
            plate.changeNumber(false);
            EngineHost.RunFrames(1);
            string random = PlayerData.numberAvto;
            // The plate is one letter, three digits, two letters, then the region and the country
            // in upper case.
            Assert.Matches("^[A-Z][0-9]{3}[A-Z]{2}77RUS$", random);
            Assert.Equal(9000, Balance("SC"));
            Assert.Equal(random, Saved("numberAvto"));
            // The car's number shows the first six characters, and its region text shows the
            // region and country split by a <br> tag.
            Assert.Equal(random.Substring(0, 6), cars["UAZ"].GetComponent<NumberAuto>().numbers[0].text);
            Assert.Equal("77<br>RUS", cars["UAZ"].GetComponent<NumberAuto>().countryregions[0].text);
            Assert.Equal(random.Substring(0, 6), menu.number_num.text);

            // A pattern plate costs 10 gold (100 - 10 = 90). Its two last letters either repeat
            // the first letter or follow it by one and two. Its digits either start with two zeros
            // or step evenly by at most 1.
            plate.changeNumber(true);
            EngineHost.RunFrames(1);
            string n = PlayerData.numberAvto;
            Assert.Equal(90, Balance("GC"));
            Assert.Equal(n, Saved("numberAvto"));
            Assert.True(n[4] == n[0] && n[5] == n[0] || n[4] == n[0] + 1 && n[5] == n[0] + 2, n);
            Assert.True(n[1] == '0' && n[2] == '0' || n[2] - n[1] == n[3] - n[2] && n[2] - n[1] <= 1, n);
        }

        /// <summary>
        /// Refused inputs: a digit in the country, a two-letter country, a one-digit region, and a
        /// balance of 400 under the 1000 price.
        /// </summary>
        [Theory]
        [InlineData("ru1", "77", 10000)]
        [InlineData("RU", "77", 10000)]
        [InlineData("RUS", "7", 10000)]
        [InlineData("RUS", "77", 400)]
        public void APlateIsRefusedForABadCountryOrRegionOrAShortBalance(string country, string region, int money)
        {
            Login(money: money);
            plate.init();
            plate.change_Country.text = country;
            plate.change_Region.text = region;
            plate.changeNumber(false);
            EngineHost.RunFrames(1);

            // The plate and the balance stay as they were. A short balance opens the money dialog,
            // and any other refusal opens the message dialog.
            Assert.Equal("A000AA77RUS", PlayerData.numberAvto);
            Assert.Equal(money, Balance("SC"));
            Assert.True(money < 1000 ? notMoney.gameObject.activeSelf : msgDialog.activeSelf);
        }

        [Fact]
        public void ACarIsDressedFromItsSavedSetAndAnUnboughtOneFromTheDefaults()
        {
            // This set has blue paint, the fire sticker in slot 2, mud tires, chrome discs, radius
            // 0.45, ride height 0.2, power level 2 and level 1 of every other upgrade.
            Login(savedCars: ">UAZ/Color_blue/0/Sticker_fire/0/0/Car_Tire_Mud/Car_Disc_Chrome/0.45/0.2/UAZ_power_2/UAZ_fuel_1/UAZ_strength_1/UAZ_carry_1/UAZ_winch_1/<");
            CarUpgrade uaz = cars["UAZ"];
            Material paint = Paint("UAZ");
            // The body wears the material ChooserMat picked, and sticker slot 1 gets the car's
            // empty sticker texture.
            Assert.Same(paint, uaz.transform.Find("body").GetComponent<MeshRenderer>().sharedMaterials[0]);
            Assert.Equal(Color.blue, paint.GetColor("_BaseColor"));
            Assert.Same(fireSprite.texture, paint.GetTexture("_sticker2"));
            Assert.Same(uaz.sticker_null, paint.GetTexture("_sticker1"));
            Assert.True(Shown(uaz, "Car_Tire_Mud", 2) && Shown(uaz, "Car_Disc_Chrome", 2));
            Assert.False(Shown(uaz, "Car_Tire_Standart", 2) || Shown(uaz, "Car_Disc_Standart", 2));
            foreach (RCC_WheelCollider wheel in uaz.rCC_CarControllerV3.allWheelColliders)
            {
                Assert.Equal(0.45f, wheel.wheelCollider.radius, 3);
                Assert.Equal(0.2f, wheel.wheelCollider.suspensionDistance, 3);
            }
            // Power level 2 compounds: 1.2² = 1.44 on torque 280, and 1.1² = 1.21 on both speed
            // 100 and consumption 0.5. Level 1 gives fuel 60 × 1.25 = 75, strength 1000 × 1.2 =
            // 1200, winch 10 × 2 = 20 and carry 500 × 1.5 = 750.
            Assert.Equal(1.44f * 28f * 10f, uaz.rCC_CarControllerV3.engineTorque, 2);
            Assert.Equal(1.21f * 100f, uaz.rCC_CarControllerV3.maxspeed, 2);
            Assert.Equal(75f, uaz.GetComponent<FuelController2>().fuelMax, 3);
            Assert.Equal(1.21f * 0.5f, uaz.GetComponent<FuelController2>().fuelConsumPerKM, 3);
            Assert.Equal(1200, uaz.GetComponent<VehicleDamage>().vehicleHealth);
            Assert.Equal(20f, uaz.GetComponent<Towing>().distanceWinch, 3);
            Assert.Equal(750, uaz.carry);

            // The unbought JEEP takes the defaults: red paint, standard tire and disc, radius 0.4,
            // torque 10 × 28 = 280 and strength 1000.
            menu.selectCar(true);
            CarUpgrade jeep = cars["JEEP"];
            Assert.Equal(Color.red, Paint("JEEP").GetColor("_BaseColor"));
            Assert.True(Shown(jeep, "Car_Tire_Standart") && Shown(jeep, "Car_Disc_Standart"));
            Assert.Equal(0.4f, jeep.rCC_CarControllerV3.FrontLeftWheelCollider.wheelCollider.radius, 3);
            Assert.Equal(280f, jeep.rCC_CarControllerV3.engineTorque, 2);
            Assert.Equal(1000, jeep.GetComponent<VehicleDamage>().vehicleHealth);
        }

        [Fact]
        public void TheCarSpecificationsRpcPaintsTheBodyAndSetsEveryWheel()
        {
            // In Photon's offline mode the RPC runs locally, so its effects are visible straight
            // after the call.
            PhotonNetwork.offlineMode = true;
            GameObject go = new GameObject("car");
            PhotonView view = go.AddComponent<PhotonView>();
            RCC_CarControllerV3 rcc = go.AddComponent<RCC_CarControllerV3>();
            for (int i = 0; i < 4; i++)
            {
                RCC_WheelCollider wc = Obj("WheelCollider" + i, go).AddComponent<RCC_WheelCollider>();
                wc.gameObject.AddComponent<WheelCollider>();
                wc.wheelModel = Obj("Wheel" + i, go).transform;
                GameObject visual = wc.wheelModel.gameObject;
                visual.AddComponent<WheelsVisual>();
                Obj("Tire_A", visual).AddComponent<Tire>();
                Obj("Tire_B", visual).AddComponent<Tire>();
                if (i == 0)
                    rcc.FrontLeftWheelCollider = wc;
            }
            CarSpecifications spec = go.AddComponent<CarSpecifications>();
            spec.carColors = new[] { new Material(), new Material() };
            spec.rightFlag = Obj("rightFlag", go);
            spec.leftFlag = Obj("leftFlag", go);

            // The arguments are a colour as four 0–255 numbers, ride height 0.25, anti-roll 4000,
            // the tire name Tire_B and wheel size 0.6. The remaining strings are empty.
            view.RPC("SetCarSpecificationsRPC", PhotonTargets.AllBuffered, "0 0 255 255", 0.25f, 4000f, "", "Tire_B", new Vector3(0.6f, 0.6f, 0.6f), "", "");

            // The colour numbers are scaled to 0–1, so 0 0 255 255 gives opaque blue on every car
            // material.
            Assert.All(spec.carColors, m => Assert.Equal(new Color(0, 0, 1, 1), m.color));
            Assert.All(rcc.allWheelColliders, w => Assert.Equal(0.25f, w.wheelCollider.suspensionDistance));
            Assert.Equal(0.25f, spec.Clearance);
            Assert.Equal(new Vector3(0.6f, 0.6f, 0.6f), spec.WheelsSize);
            // Setting WheelsSize afterwards rescales each wheel model to the new size.
            spec.WheelsSize = new Vector3(0.5f, 0.5f, 0.5f);
            Assert.All(rcc.allWheelColliders, w => Assert.Equal(0.5f, w.wheelModel.localScale.x));
            // On every wheel, only the tire named in the call stays active.
            Assert.All(go.GetComponentsInChildren<Tire>(true), t => Assert.Equal(t.name == "Tire_B", t.gameObject.activeSelf));
            Assert.Equal(4000f, rcc.antiRollFrontHorizontal);
            Assert.False(spec.rightFlag.activeSelf);
        }
    }
}
