/*
 * These tests drive the game's shop code inside the engine test host: cases, daily quests,
 * coupons, in-app purchases, the not-enough-money dialog and ads. Each test builds its scene by
 * hand. Garage logs in the "shop" account and wires the quest and menu objects, and CaseScreen,
 * Store, NotMoney and Ads add their parts on top. The test then calls handlers directly and
 * advances frames with EngineHost.RunFrames so that Start, Update and coroutines get to run.
 * Results are read back from the server account (Saved, Balance), from PlayerData and from which
 * objects are active. Garage must come before NotMoney, which uses the dialogs Garage creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using PlayFab.ClientModels;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

namespace Game.Tests.Shop
{
    /// <summary>Cases, daily quests, coupons, the in-app shop and ads, run from their handlers.</summary>
    public class ShopTests : EngineTest
    {
        /// <summary>
        /// Garage sets this as "now" on both reward clocks, so quest start times, day boundaries
        /// and ad limits are measured from it. Tests move time by changing adClock.now, not by
        /// waiting.
        /// </summary>
        static readonly DateTime T0 = new DateTime(2024, 5, 10, 12, 0, 0);

        /// <summary>
        /// The ad clock, kept so the case test can step it forward an hour and then a day.
        /// </summary>
        LanleRex.DailyRewards adClock;
        DailyQuestController quests;
        UI_DailyQuest questList;
        UI_Controller ui;
        Text message;
        /// <summary>
        /// Set by Store; the pack and offer tests read its pack and offer objects.
        /// </summary>
        IAPPackManager packs;

        // ---- fixture ----

        static GameObject Go(string name, Transform parent = null, bool active = true)
        {
            // The parent is set before the active flag is applied, so an object passed active =
            // false starts hidden, whatever its parent.
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.SetParent(parent);
            go.SetActive(active);
            return go;
        }

        static Text Label(string name, Transform parent = null)
        {
            return Go(name, parent).AddComponent<Text>();
        }

        static PlayFabTitle.Account Account()
        {
            // The first call creates the account and later calls find it, so every helper and test
            // works on one server account.
            return PlayFabTitle.FindByUsername("shop") ?? PlayFabTitle.CreateAccount("shop", "secret");
        }

        static string Saved(string key)
        {
            // This indexes the key directly, so it expects the key to exist. Tests that may lack a
            // key check Data.ContainsKey instead.
            return Account().Data[key].Value;
        }

        static int Balance(string vc)
        {
            // The tests compare gold amounts against "GC" and money amounts against "SC".
            return Account().Currencies[vc];
        }

        /// <summary>The daily quests as the server keeps them: start of the day, then id/state/count of each.</summary>
        static void SaveQuests(DateTime start, params int[] idStateCount)
        {
            // The fields are written unpadded and joined with '/', wrapped in '>' and '/<'. A
            // start at hour 11 with triples (2,1,0) and (3,1,0) gives
            // ">Y/M/D/11/0/0/2/1/0/3/1/0/<", which is the shape the quest assertions expect back
            // from the game.
            Account().Data["DailyQuest"] = new UserDataRecord { Value = ">" + start.Year + "/" + start.Month + "/" + start.Day + "/" + start.Hour
                + "/" + start.Minute + "/" + start.Second + "/" + string.Join("/", idStateCount) + "/<" };
        }

        /// <summary>The garage after a login of the player "shop": quests, clocks, menus and dialogs.</summary>
        void Garage()
        {
            PlayerData.isTutorial = false;
            EngineHost.LoadScene("Garage");
            Make<Localisation>();
            // Both reward clocks are pinned before the login reads the time. That is why a fresh
            // quest set starts exactly at T0 and ends a day later.
            Make<NiobiumStudios.DailyRewards>().now = T0;
            adClock = Make<LanleRex.DailyRewards>();
            adClock.now = T0;
            quests = Make<DailyQuestController>();
            questList = Make<UI_DailyQuest>();
            questList.timer = Label("Timer");
            // Five item slots, one for each of the five quests a day holds.
            questList.items = new UI_DailyQuest_Item[5];
            for (int i = 0; i < 5; i++)
            {
                UI_DailyQuest_Item item = Make<UI_DailyQuest_Item>("Quest" + i);
                Transform t = item.transform;
                item.title = Label("Title", t);
                item.count = Label("Count", t);
                item.money = Label("Money", t);
                item.unAvailableText = Label("Later", t);
                item.available = Go("Available", t);
                item.unAvailable = Go("UnAvailable", t);
                item.btnGetReward = Go("GetReward", t);
                questList.items[i] = item;
            }
            Make<AccountManager>();
            // The account must exist before login is called, or the login has nothing to find.
            Account();
            // One frame lets AccountManager start before login is called on its instance.
            EngineHost.RunFrames(1);
            AccountManager.instance.login("shop", "secret");
            // Two frames let the login and the data it loads (quests, cases, currencies) settle
            // before any test reads them.
            EngineHost.RunFrames(2);

            // The menus come after the login: its hand-on to the car menu is no part of these jobs.
            ui = Make<UI_Controller>();
            // Index 0 is the main menu and index 1 the money shop. click_Shop is checked by which
            // of these two is active.
            ui.windows = new List<GameObject> { Go("MainMenu"), Go("Money") };
            GameObject messageDialog = Go("Message");
            message = Label("Text", messageDialog.transform);
            // Order matters: index 0 is the message dialog whose text the tests read, and index 3
            // is the one NotMoney turns into the not-enough-money dialog.
            ui.dialogs = new List<GameObject> { messageDialog, Go("ApplyCoupon"), Go("Loading"), Go("NotMoney") };
            ui.BG_Texture = Go("BG_Texture");
            ui.icon_Quest = Go("IconQuest");
            ui.icon_NoQuest = Go("IconNoQuest");
            ui.bgWindowCoupon = Go("BgCoupon");
            ui.avatar = Make<UI_AvatarIcon>();
            ui.avatar.icon = ui.avatar.gameObject.AddComponent<Image>();
            UI_Header header = Make<UI_Header>();
            header.title = Label("Title", header.transform);
            header.gold = Label("Gold", header.transform);
            header.money = Label("Money", header.transform);
            header.avatarGO = Go("Avatar", header.transform);
            Make<AccountManager_UI>();
            Make<bl_HudManager>();
            Make<SoundData>();
            // One more frame so the menu, header and sound components run their start-up code.
            EngineHost.RunFrames(1);
        }

        AdsManager Ads(bool adMob)
        {
            // AdMob is added only when asked for and before AdsManager. The single frame below
            // then starts both, and the ad tests compare runs with and without it.
            if (adMob)
                Make<AdMobController>();
            AdsManager ads = Make<AdsManager>();
            EngineHost.RunFrames(1);
            return ads;
        }

        CasesController CaseScreen()
        {
            // This prefab is the template CasesController copies once per case owned; the case
            // test counts those copies under CaseList.
            GameObject prefab = Go("Case");
            prefab.AddComponent<Case>();
            prefab.AddComponent<Button>();
            CaseWindow window = Make<CaseWindow>();
            window.window = Go("CaseWindow");
            window.containerClose = Go("Closed", window.window.transform);
            window.containerOpen = Go("Open", window.window.transform);
            // The window starts in its closed state. The case test later expects containerOpen to
            // be active once the opening has played out.
            window.containerTransform = window.containerClose.transform;
            // Three reward slots match the three-number roll of a case. The case test checks that
            // slot 2 shows the money amount.
            window.image_reward = new Image[3];
            window.text_reward = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                window.image_reward[i] = Go("Reward" + i, window.window.transform).AddComponent<Image>();
                window.text_reward[i] = Label("RewardText" + i, window.window.transform);
            }
            // The window closes this long after showing its reward; the case test's last 60 frames
            // cover that wait.
            window.timeToCloseWindow = 1f;
            CasesController cases = Make<CasesController>();
            cases.casePrefab = prefab;
            cases.casePrefabParent = Go("CaseList").transform;
            cases.caseWindow = window;
            cases.noCasesLabel = Go("NoCases");
            cases.btnAD = Go("BtnAD");
            cases.AD = Go("AD");
            cases.timerGO = Go("TimerAD");
            cases.timer = Label("Time", cases.timerGO.transform);
            EngineHost.RunFrames(1);
            return cases;
        }

        IAPManager Store()
        {
            IAPManager iap = Make<IAPManager>();
            packs = Make<IAPPackManager>();
            packs.pack_start = Go("StartPack");
            packs.pack_3in1 = Go("3in1Pack");
            packs.pack_gold = Go("GoldPack");
            // The three offers start hidden so that only those switched on by IAPPackManager.Init
            // show as active, which the offer test relies on.
            packs.offerStart = Go("OfferStart", null, false);
            packs.offer3in1 = Go("Offer3in1", null, false);
            packs.offerGold = Go("OfferGold", null, false);
            packs.timer = Label("PackTimer");
            packs.timer2 = Label("PackTimer2");
            packs.timerScreen = Label("PackTimerScreen");
            // One frame lets IAPManager register its products and the pack manager choose which
            // pack to show.
            EngineHost.RunFrames(1);
            return iap;
        }

        UI_NotMoney NotMoney()
        {
            // Attaching to ui.dialogs[3] means the dialog's own GameObject is what the click
            // handlers hide, and it needs Garage to have run first.
            GameObject dialog = ui.dialogs[3];
            Transform t = dialog.transform;
            UI_NotMoney n = dialog.AddComponent<UI_NotMoney>();
            n.text_moneyTitle = Label("MoneyTitle", t);
            n.text_goldTitle = Label("GoldTitle", t);
            n.text_moneyBuy = Label("MoneyBuy", t);
            n.text_goldBuy = Label("GoldBuy", t);
            n.text_moneyAD = Label("MoneyAD", t);
            n.icon_SC_Title = Go("IconSCTitle", t);
            n.icon_GC_Title = Go("IconGCTitle", t);
            n.icon_SC = Go("IconSC", t);
            n.icon_GC = Go("IconGC", t);
            n.AD = Go("AD", t);
            n.btn_AdOffer = Go("BtnAd", t);
            n.btn_AdOffenDotnReady = Go("BtnAdNotReady", t);
            // These amounts are what the dialog tests see: 300 paid per ad, a 100000 money offer
            // and a 1000 gold offer.
            n.moneyForAD = 300;
            n.moneyForBuy = 100000;
            n.goldForBuy = 1000;
            n.timeViewAD = 5;
            return n;
        }

        static int UnixNow()
        {
            // Real UTC seconds since 1970, not T0: the start-pack timer in the pack test is driven
            // through ObscuredPrefs by the wall clock.
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        // ---- 1. cases ----

        [Fact]
        public void OpeningACaseUsesItPaysItsRollAndClosesTheWindow()
        {
            // Two cases are saved on the server before login, so the player starts with two and
            // the list shows two case objects.
            Account().Data["cases"] = new UserDataRecord { Value = "2" };
            Garage();
            CasesController cases = CaseScreen();
            cases.updateCases();
            EngineHost.RunFrames(1);
            Assert.Equal(2, cases.casePrefabParent.childCount);
            Case box = cases.casePrefabParent.GetChild(0).GetComponent<Case>();
            // The roll is copied before the click so the expected values cannot change once the
            // case is used. Its slots are extra cases, gold and money.
            int[] roll = (int[])box.content.Clone();

            box.GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(1);
            Assert.True(cases.caseWindow.window.activeSelf);
            // Clicking spends the case on the server at once ("1") but pays nothing until the
            // opening has finished.
            Assert.Equal("1", Saved("cases"));
            Assert.Equal(0, Balance("GC"));

            // 270 frames cover the opening. With a roll of {2, 5, 100} the player ends with 1+2 =
            // 3 cases, saved as "3", 5 gold, 100 money and three case objects.
            EngineHost.RunFrames(270);
            Assert.True(cases.caseWindow.containerOpen.activeSelf);
            Assert.Equal(1 + roll[0], PlayerData.cases);
            Assert.Equal((1 + roll[0]).ToString(), Saved("cases"));
            Assert.Equal(roll[1], Balance("GC"));
            Assert.Equal(roll[2], Balance("SC"));
            Assert.Equal(roll[2].ToString(), cases.caseWindow.text_reward[2].text);
            Assert.Equal(PlayerData.cases, cases.casePrefabParent.childCount);

            // These frames pass the window's close delay.
            EngineHost.RunFrames(60);
            Assert.False(cases.caseWindow.window.activeSelf);
        }

        // ---- 2. the case screen and free cases for ads ----

        [Fact]
        public void ThreeRewardedAdsADayGiveFreeCasesThenTheCountdownRuns()
        {
            Garage();
            Ads(false);
            CasesController cases = CaseScreen();
            cases.updateCases();
            Assert.True(cases.noCasesLabel.activeSelf);

            // Each rewarded ad gives one free case, up to three a day.
            for (int i = 0; i < 3; i++)
            {
                cases.viewAd(true);
                EngineHost.RunFrames(1);
            }
            // After the third ad the button gives way to a countdown.
            Assert.Equal(3, PlayerData.cases);
            Assert.Equal("3", Saved("cases"));
            Assert.False(cases.noCasesLabel.activeSelf);
            Assert.True(cases.timerGO.activeSelf);
            Assert.False(cases.btnAD.activeSelf);

            // An hour later a fourth tap is refused: no case, no new ad shown. The timer reads 24h
            // - 1h = "23:00:00".
            adClock.now = T0.AddHours(1);
            cases.viewAd(true);
            EngineHost.RunFrames(1);
            Assert.Equal(3, PlayerData.cases);
            Assert.Equal(3, Advertisement.Shown.Count);
            Assert.Equal("23:00:00", cases.timer.text);

            // A full day after T0 the limit resets. Two frames let the screen swap the timer back
            // for the button, and the next ad pays a fourth case.
            adClock.now = T0.AddHours(24);
            EngineHost.RunFrames(2);
            Assert.True(cases.btnAD.activeSelf);
            Assert.False(cases.timerGO.activeSelf);
            cases.viewAd(true);
            EngineHost.RunFrames(1);
            Assert.Equal(4, PlayerData.cases);
        }

        // ---- 3. daily quests ----

        [Fact]
        public void ANewPlayerGetsFiveOfTheNineQuestsSavedForTheDay()
        {
            Garage();
            List<DailyQuest> day = quests.dailyQuests_Curr;
            Assert.Equal(5, day.Count);
            // The five quests have distinct ids and all start in state 1 with a count of 0.
            Assert.Equal(5, day.Select(q => q.id).Distinct().Count());
            Assert.All(day, q => Assert.Equal(1, q.state));
            // Saved in the SaveQuests layout with T0 as the start, one "id/1/0/" group per quest
            // in list order.
            Assert.Equal(">2024/5/10/12/0/0/" + string.Concat(day.Select(q => q.id + "/1/0/")) + "<", Saved("DailyQuest"));
            Assert.Equal(day.Select(q => q.title), questList.items.Select(i => i.title.text));
            // The day's window closes 24 hours after its start.
            Assert.Equal(T0.AddDays(1), quests.timer_End);
        }

        [Fact]
        public void SavedQuestsComeBackAtLoginAndAFinishedOneIsPaidOnlyOnce()
        {
            // Triples are id/state/count. The set starts an hour before T0, so it is still the
            // current day and is loaded as saved rather than rolled again.
            SaveQuests(T0.AddHours(-1), 2, 1, 0, 3, 1, 0, 4, 0, 3, 5, 1, 2, 6, 1, 0);
            Garage();
            Assert.Equal(new[] { 2, 3, 4, 5, 6 }, quests.dailyQuests_Curr.Select(q => q.id));
            // Index 3 is id 5, whose saved count of 2 is carried over.
            Assert.Equal(2, quests.dailyQuests_Curr[3].count);
            DailyQuest fuel = quests.dailyQuests_Curr[0];
            Assert.Equal(DailyQuestType.FuelPlayer, fuel.typeQuest);

            // Raising the fuel stat countMax times moves this quest from state 1 to state 2,
            // finished and waiting for its reward.
            for (int i = 0; i < fuel.countMax; i++)
                PlayerData.updateStat(stat_PlayersFuel_: 1);
            Assert.Equal(2, fuel.state);
            questList.updateItems();
            UI_DailyQuest_Item item = questList.items[0];
            Assert.True(item.btnGetReward.activeSelf);

            item.clickGetReward();
            EngineHost.RunFrames(1);
            // Claiming pays 700 money and saves the quest as state 0 with its full count. The
            // day's start (hour 11) and the other four quests are unchanged.
            Assert.Equal(700, Balance("SC"));
            Assert.Equal("Награда получена", message.text);
            Assert.Equal(">2024/5/10/11/0/0/2/0/" + fuel.countMax + "/3/1/0/4/0/3/5/1/2/6/1/0/<", Saved("DailyQuest"));
            Assert.False(item.btnGetReward.activeSelf);

            // Once claimed, more fuel neither reopens the quest (it stays in state 0) nor shows
            // the reward button again.
            PlayerData.updateStat(stat_PlayersFuel_: 1);
            questList.updateItems();
            Assert.Equal(0, fuel.state);
            Assert.False(item.btnGetReward.activeSelf);
        }

        [Fact]
        public void TheQuestWindowCountsDownTheDay()
        {
            // Quest id 2 is saved as already claimed (state 0), so its slot shows the "available
            // later" text with the time left.
            SaveQuests(T0.AddHours(-1), 2, 0, 5, 3, 1, 0, 4, 1, 0, 5, 1, 0, 6, 1, 0);
            Garage();
            questList.updateItems();
            questList.isCanUpdateTimer = true;
            // isCanUpdateTimer has to be set before the frames run for the timer to be written.
            // The set started an hour before T0, so 23 hours are left, printed unpadded as
            // "23:0:0".
            EngineHost.RunFrames(60);
            Assert.Equal("23:0:0", questList.timer.text);
            Assert.EndsWith(" 23:0:0", questList.items[0].unAvailableText.text);
            Assert.StartsWith("Будет доступно через", questList.items[0].unAvailableText.text);
            Assert.True(questList.items[0].unAvailable.activeSelf);
        }

        [Fact]
        public void ASetSavedMoreThanADayAgoIsRolledAfreshAtLogin()
        {
            // A start 25 hours back is more than a day old, so the saved states and counts are
            // dropped. A new set in state 1 with count 0 starts at T0 and is saved.
            SaveQuests(T0.AddHours(-25), 2, 0, 5, 3, 2, 6, 4, 1, 0, 5, 1, 0, 6, 1, 0);
            Garage();
            Assert.Equal(5, quests.dailyQuests_Curr.Count);
            Assert.All(quests.dailyQuests_Curr, q => { Assert.Equal(1, q.state); Assert.Equal(0, q.count); });
            Assert.Equal(T0, quests.timer_Start);
            Assert.StartsWith(">2024/5/10/12/0/0/", Saved("DailyQuest"));
        }

        // ---- 4. coupons ----

        [Theory]
        [InlineData("WELCOME", "Купон использован", true)]
        [InlineData("WRONG", "Купон недействителен", false)]
        public void ACouponCodeIsRedeemedOnTheServerOrRefused(string code, string alert, bool good)
        {
            Garage();
            // The server coupon "WELCOME" grants item "Bonus_1", and the Cupons entry keyed by
            // that item id says what the game hands out.
            PlayFabTitle.AddCoupon("WELCOME", "Bonus_1");
            Make<Cupons>().cupons.Add(new Cupons.Cupon { ItemId = "Bonus_1", money = 5000, gold = 50, car_1 = "BUGGY", car_2 = "0", car_3 = "", car_4 = "",
                item_1 = "Avatar_7", item_2 = "", item_3 = "", item_4 = "" });
            UI_Coupon coupon = Make<UI_Coupon>();
            coupon.couponText = Label("Code");
            coupon.couponText.text = code;

            coupon.applyCoupon();
            // This in-progress text shows straight away, before any frame runs; the outcome
            // replaces it two frames later.
            Assert.Equal("Применяем купон...", message.text);
            EngineHost.RunFrames(2);
            Assert.Equal(alert, message.text);
            Assert.True(ui.dialogs[0].activeSelf);
            Assert.Equal(good, PlayFabTitle.IsCouponUsed("WELCOME"));
            // A second use is refused for both rows, so a good code pays once and a bad one never
            // pays.
            coupon.applyCoupon(); // used already: refused, nothing more is given
            EngineHost.RunFrames(2);
            Assert.Equal("Купон недействителен", message.text);
            Assert.Equal(good ? 5000 : 0, Balance("SC"));
            Assert.Equal(good ? 50 : 0, Balance("GC"));
            // The coupon car is added after the account's own UAZ and saved as car_2. The "0" and
            // empty slots add nothing.
            Assert.Equal(good ? new[] { "UAZ", "BUGGY" } : new[] { "UAZ" }, PlayerData.carData.Select(c => c.carCharacter[0]));
            Assert.Equal(good, Account().Data.ContainsKey("car_2"));
            Assert.Equal(good ? new[] { "Avatar_7" } : new string[0], PlayerData.inventory.Select(i => i.ItemId));
        }

        [Fact]
        public void InspectorCouponsAreFoundByTheirItemId()
        {
            // No Garage is needed: one frame is enough for the inspector list to become searchable
            // through PlayerData.getCupon.
            Cupons cupons = Make<Cupons>();
            cupons.cupons.Add(new Cupons.Cupon { ItemId = "WELCOME", money = 5000, car_1 = "BUGGY", car_2 = "0", car_3 = "", car_4 = "",
                item_1 = "Avatar_7", item_2 = "", item_3 = "", item_4 = "" });
            EngineHost.RunFrames(1);
            Cupons.Cupon found = PlayerData.getCupon("WELCOME");
            Assert.Equal(5000, found.money);
            // Only the named car and item are kept; "0" and empty entries are left out of cars and
            // items.
            Assert.Equal(new[] { "BUGGY" }, found.cars);
            Assert.Equal(new[] { "Avatar_7" }, found.items);
            Assert.Null(PlayerData.getCupon("WRONG"));
        }

        // ---- 5. the in-app shop ----

        [Fact]
        public void TheProductsRegisterAndAnUnpaidPurchaseGrantsNothing()
        {
            Garage();
            IAPManager iap = Store();
            // The test store registers 24 products. Product ids can differ from store ids, as
            // "3in1" does.
            Assert.Equal(24, iap.controller.products.all.Length);
            Assert.Equal("wos_3in1", iap.controller.products.WithID("3in1").definition.storeSpecificId);

            // TestPays is not set, so neither the pack nor the car purchase is paid. Only a log
            // line appears, and no gold, car or car_2 record is added.
            iap.OnPurchaseClicked("gold_pack3");
            iap._idCar = "BUGGY";
            iap.BuyCarInGarage();
            EngineHost.RunFrames(1);
            Assert.Contains(EngineHost.Log, l => l.Contains("purchase of BUGGY not paid"));
            Assert.Equal(0, Balance("GC"));
            Assert.Single(PlayerData.carData);
            Assert.False(Account().Data.ContainsKey("car_2"));
        }

        [Theory]
        [InlineData("gold_pack3", 1000, 0, "")]
        [InlineData("BUCKS_pack5", 0, 500000, "")]
        [InlineData("HAMMER", 0, 0, "HAMMER")]
        [InlineData("START", 300, 30000, "KAMAZ BUGGY")]
        [InlineData("3in1", 0, 0, "JEEP BUGGY WAGON")]
        public void APaidPurchaseGrantsWhatTheProductGives(string product, int gold, int money, string cars)
        {
            Garage();
            IAPManager iap = Store();
            StandardPurchasingModule.TestPays = true;
            // When a row's car list equals its product id, the product is a car and goes through
            // the garage car path. The other rows use the general purchase button.
            if (cars == product)
            {
                iap._idCar = product;
                iap.BuyCarInGarage();
            }
            else
            {
                iap.OnPurchaseClicked(product);
            }
            EngineHost.RunFrames(1);
            Assert.Equal(gold, Balance("GC"));
            Assert.Equal(money, Balance("SC"));
            // The new account's own UAZ comes first.
            string[] names = ("UAZ " + cars).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(names, PlayerData.carData.Select(c => c.carCharacter[0]));
            // Each car is saved as car_1, car_2, … in the order it was granted, holding its
            // default settings in database form. For "START" that is UAZ, KAMAZ, BUGGY as car_1 to
            // car_3.
            for (int i = 0; i < names.Length; i++)
                Assert.Equal(AccountManager.parseStrToBD(PlayerData.getCarDefaultSettings(names[i])), Saved("car_" + (i + 1)));
        }

        [Theory]
        [InlineData(1, "", "StartPack", "1:23:0:")]
        [InlineData(49, "", "3in1Pack", "")]
        [InlineData(1, "START", "3in1Pack", "1:23:0:")]
        [InlineData(49, "3in1", "GoldPack", "")]
        public void TheStartPackIsOfferedForTwoDaysThen3in1ThenGold(int hoursSinceFirstRun, string bought, string shown, string timer)
        {
            Garage();
            // The first-run time is set back the given number of hours, less 30 seconds. At 1 hour
            // that leaves 47h 0m 30s of the start pack's two days, shown as "1:23:0:…". At 49
            // hours the window has passed.
            ObscuredPrefs.SetInt("TimeSTART", UnixNow() - hoursSinceFirstRun * 3600 + 30);
            IAPManager iap = Store();
            // Buying a pack moves the shop to the next one: START leads to 3in1, and 3in1 leads to
            // gold.
            if (bought != "")
            {
                StandardPurchasingModule.TestPays = true;
                iap.OnPurchaseClicked(bought);
                EngineHost.RunFrames(1);
            }
            GameObject[] all = { packs.pack_start, packs.pack_3in1, packs.pack_gold };
            Assert.Equal(new[] { shown }, all.Where(p => p.activeSelf).Select(p => p.name));
            // Rows with no expected timer put no limit on the label.
            Assert.StartsWith(timer, packs.timer.text);
        }

        [Fact]
        public void EachOfTheThreeOffersCanComeUp()
        {
            Garage();
            Store();
            GameObject[] offers = { packs.offerStart, packs.offer3in1, packs.offerGold };
            HashSet<string> seen = new HashSet<string>();
            // Each seed hides all three offers, seeds Unity's random generator and runs Init
            // again. The names of the offers left active are collected, and over 100 seeds every
            // offer must have come up at least once.
            for (int seed = 0; seed < 100; seed++)
            {
                foreach (GameObject o in offers)
                    o.SetActive(false);
                Random.InitState(seed);
                packs.Init();
                seen.UnionWith(offers.Where(o => o.activeSelf).Select(o => o.name));
            }
            // Sorted ordinally so the comparison does not depend on the set's order.
            Assert.Equal(new[] { "Offer3in1", "OfferGold", "OfferStart" }, seen.OrderBy(s => s, StringComparer.Ordinal));
        }

        [Fact]
        public void PriceLabelsShowTheStorePriceUntilTheProductIsOwned()
        {
            Garage();
            IAPManager iap = Store();
            // The parent starts inactive, so the labels only run their enable code once their ids
            // are set and the parent is switched on.
            GameObject labels = Go("Labels", null, false);
            ItemIAPController gold = Label("Gold", labels.transform).gameObject.AddComponent<ItemIAPController>();
            gold.id = "gold_pack3";
            ItemIAPController start = Label("Start", labels.transform).gameObject.AddComponent<ItemIAPController>();
            start.id = "START";
            StartPackx3Price perDay = Label("StartPerDay", labels.transform).gameObject.AddComponent<StartPackx3Price>();
            perDay.id = "START";
            labels.SetActive(true);
            Assert.Equal("$0.01", gold.GetComponent<Text>().text);
            Assert.Equal("$0.01", start.GetComponent<Text>().text);
            // The per-day label for START shows three times the $0.01 store price, in code form.
            Assert.Equal("0.03 USD", perDay.GetComponent<Text>().text);

            StandardPurchasingModule.TestPays = true;
            iap.OnPurchaseClicked("START");
            // Toggling the parent makes the labels read prices again. The owned START now shows
            // the already-bought text, and the gold pack still shows its price.
            labels.SetActive(false);
            labels.SetActive(true);
            Assert.Equal("Уже куплено", start.GetComponent<Text>().text);
            Assert.Equal("$0.01", gold.GetComponent<Text>().text);
        }

        // ---- 6. not enough money ----

        [Fact]
        public void NotEnoughMoneyOffersAnAdThePackAndTheShop()
        {
            Garage();
            Ads(false);
            Store();
            UI_NotMoney dialog = NotMoney();
            dialog.gameObject.SetActive(true);
            // A 25000 money shortfall shows the amount with the money title and the money buy
            // offer, hides the gold icon and shows the ad button.
            dialog.setupWindow(25000, "SC");
            Assert.Equal("25000", dialog.text_moneyTitle.text);
            Assert.True(dialog.text_moneyTitle.gameObject.activeSelf);
            Assert.False(dialog.icon_GC.activeSelf);
            Assert.Equal("100000", dialog.text_moneyBuy.text);
            Assert.True(dialog.btn_AdOffer.activeSelf);

            // The ad pays the dialog's 300 money, posts a message and closes the dialog.
            dialog.click_AD();
            EngineHost.RunFrames(1);
            Assert.Equal(300, Balance("SC"));
            Assert.Equal("300 баксов зачислено", message.text);
            Assert.False(dialog.gameObject.activeSelf);

            dialog.gameObject.SetActive(true);
            // For gold the buy button leads to the gold_pack3 product. It is unpaid here, so only
            // a log line appears.
            dialog.setupWindow(50, "GC");
            Assert.Equal("1000", dialog.text_goldBuy.text);
            dialog.click_Buy();
            EngineHost.RunFrames(1);
            Assert.Contains(EngineHost.Log, l => l.Contains("purchase of gold_pack3 not paid"));
            Assert.Equal(0, Balance("GC"));
            Assert.False(dialog.gameObject.activeSelf);

            dialog.gameObject.SetActive(true);
            // The shop button opens the money window, hides the main menu and closes the dialog.
            dialog.click_Shop();
            Assert.True(ui.windows[1].activeSelf);
            Assert.False(ui.windows[0].activeSelf);
            Assert.False(dialog.gameObject.activeSelf);
        }

        // ---- 7. ads ----

        [Fact]
        public void AdTapsThatFoundNoAdDoNotMultiplyTheNextAdsReward()
        {
            Garage();
            UI_NotMoney dialog = NotMoney();
            // No frame has run yet, so the manager has not started and has no ad ready.
            Make<AdsManager>(); // not started yet: no ad is ready
            dialog.setupWindow(25000, "SC");
            // Two taps with no ad available, and a third after a frame. The balance ends at a
            // single 300, so the failed taps add nothing to later rewards.
            dialog.click_AD();
            dialog.click_AD();
            EngineHost.RunFrames(1);
            dialog.click_AD();
            EngineHost.RunFrames(1);
            Assert.Equal(300, Balance("SC"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AfterSixUnityAdsOnlyAdMobServesAndPaysARewardedAd(bool adMob)
        {
            Garage();
            AdsManager ads = Ads(adMob);
            UI_NotMoney dialog = NotMoney();
            // Seven taps: Unity shows six rewarded ads, and the seventh is shown and paid only
            // when AdMob is present.
            for (int i = 0; i < 7; i++)
            {
                dialog.setupWindow(25000, "SC");
                dialog.click_AD();
                EngineHost.RunFrames(1);
            }
            Assert.Equal(6, Advertisement.Shown.Count(p => p == "rewardedVideo"));
            Assert.Equal((adMob ? 7 : 6) * 300, Balance("SC"));
            // After 30 more frames, ads count as ready only when AdMob is present.
            EngineHost.RunFrames(30);
            Assert.Equal(adMob, ads.adsReady);
        }

        [Theory]
        [InlineData(0, 4)]
        [InlineData(2, 4)]
        [InlineData(3, 0)]
        public void InterstitialsStopAtFourOrAfterThreeRewardedAds(int rewarded, int interstitials)
        {
            AdsManager ads = Ads(false);
            // Rewarded ads come first, then six interstitial requests. With 0 or 2 rewarded ads
            // four interstitials are shown, and after 3 rewarded ads none are.
            for (int i = 0; i < rewarded; i++)
                ads.ShowRewardedAd();
            for (int i = 0; i < 6; i++)
                ads.ShowAds();
            Assert.Equal(interstitials, Advertisement.Shown.Count(p => p == string.Empty));
        }
    }
}
