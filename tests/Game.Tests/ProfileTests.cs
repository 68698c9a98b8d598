/*
 * Exercises the garage's profile features against a simulated engine and a fake PlayFab title:
 * avatars, nickname, horns and phrases, header and statistics, settings, first-launch quality,
 * reminders and the rating prompt. Garage builds the menu canvas. Ui.Wire fills each script's
 * empty public fields with generated children, so the scripts find widgets as they would in the
 * scene. Garage.Item registers items with both the game and the server, and must precede a Login
 * that lists them as owned. The tests then press buttons or call handlers and run frames before
 * reading balances, saved data and UI. NoExceptions fails a test on any logged exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.SimpleAndroidNotifications;
using PlayFab;
using PlayFab.ClientModels;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests.Profile
{
    /// <summary>The garage's menu canvas as the scene holds it: windows, dialogs, header, sound lists, account.</summary>
    internal class Garage
    {
        /// <summary>
        /// The parts a test drives or inspects, all wired by the constructor.
        /// </summary>
        public UI_Controller ui;
        public UI_Header header;
        public UI_SetupPhrase setup;
        public UI_Avatar avatars;
        public UI_Statistics stats;
        public UI_Sound horns, phrases;
        public UI_SoundPlay hornButton;
        public AudioSource audio;
        public UI_NotMoney notMoney;
        public GameObject message;
        public PlayFabTitle.Account account;

        /// <summary>
        /// Loads the scene first, then creates the managers, then the controller and its windows.
        /// The windows list holds the six named windows that the Window helper later looks up by
        /// name.
        /// </summary>
        public Garage(string scene = "Garage")
        {
            EngineHost.LoadScene(scene);
            new GameObject("AccountManager").AddComponent<AccountManager>();
            new GameObject("Localisation").AddComponent<Localisation>();
            new GameObject("Hud").AddComponent<bl_HudManager>();
            Ui.Wire(new GameObject("DailyQuest").AddComponent<UI_DailyQuest>());
            GameObject carMenu = new GameObject("MenuAvto");
            carMenu.SetActive(false);
            MenuAvto_UI.instance = carMenu.AddComponent<MenuAvto_UI>();
            audio = new GameObject("Audio").AddComponent<AudioSource>();

            ui = Ui.Wire(new GameObject("UI").AddComponent<UI_Controller>());
            ui.BG_Texture.AddComponent<Image>();
            ui.avatar = Ui.Wire(Ui.Child("Avatar", ui.transform).AddComponent<UI_AvatarIcon>());
            foreach (string w in new[] { "MainMenu", "Avatar", "Statistics", "Setup_Phrase", "Phrases", "Horns" })
                ui.windows.Add(Ui.Child(w, ui.transform));
            message = Ui.Child("Message", ui.transform);
            Ui.Child("Text", message.transform).AddComponent<Text>();
            // Dialog order matters: index 3 is NotMoney, which the next line wires.
            ui.dialogs.AddRange(new[] { message, Ui.Child("Disconnected", ui.transform), Ui.Child("Loading", ui.transform), Ui.Child("NotMoney", ui.transform) });
            notMoney = Ui.Wire(ui.dialogs[3].AddComponent<UI_NotMoney>());
            // Every dialog starts hidden, so a visible NotMoney later means the game opened it.
            ui.dialogs.ForEach(d => d.SetActive(false));
            header = Ui.Wire(Ui.Child("Header", ui.transform).AddComponent<UI_Header>());
            new GameObject("SoundData").AddComponent<SoundData>();

            avatars = Ui.Wire(Window("Avatar").AddComponent<UI_Avatar>());
            avatars.avatarPrefab = Ui.Prefab<UI_Avatar_Item>("AvatarItem");
            avatars.avatarParent = Ui.Child("Content", avatars.transform).transform;
            // The name input shows its text through the avatar window's username label.
            avatars.usernameInput.textComponent = avatars.username;
            stats = Ui.Wire(Window("Statistics").AddComponent<UI_Statistics>());
            // Horns and Phrases share one AudioSource, so a preview from either list plays through
            // it.
            horns = SoundList("Horns", SoundData.SoundType.Horns);
            phrases = SoundList("Phrases", SoundData.SoundType.Phrases);
            hornButton = Ui.Child("HornButton", horns.transform).AddComponent<UI_SoundPlay>();
            hornButton.soundPlayer = horns;
            setup = Ui.Wire(Window("Setup_Phrase").AddComponent<UI_SetupPhrase>());
            setup.soundPlayer = phrases;
            setup.avatar = Ui.Wire(Ui.Child("Avatar", setup.transform).AddComponent<UI_AvatarIcon>());
            // Wire never creates arrays, so setup.slots must already exist in the script; each of
            // its first four entries gets a wired slot.
            for (int i = 0; i < 4; i++)
                setup.slots[i] = Ui.Wire(Ui.Child("Slot" + i, setup.transform).AddComponent<UI_SetupPhraseSlot>());
            // One frame lets the created scripts start before the test uses them.
            EngineHost.RunFrames(1);
        }

        GameObject Window(string name)
        {
            // Finds a window by name; an unknown name gives null.
            return ui.windows.Find(w => w.name == name);
        }

        UI_Sound SoundList(string window, SoundData.SoundType type)
        {
            UI_Sound list = Ui.Wire(Window(window).AddComponent<UI_Sound>());
            list.soundType = type;
            list.audioSource = audio;
            list.scroll = Ui.Child("Scroll", list.transform).AddComponent<RectTransform>();
            list.soundItemParent = list.scroll;
            // One cell prefab serves both horn and phrase lists, named after the window, for
            // example "HornsItem".
            list.prefab_Horn = list.prefab_Phrase = Ui.Prefab<UI_SoundItem>(window + "Item");
            return list;
        }

        /// <summary>A catalogue item known to the game and to the server.</summary>
        public static CatalogLocal.CatalogLocalItem Item(string id, string itemClass, string vc, uint price)
        {
            // Each item has one price in one currency. Its clips are named id and id + "_en" and
            // its sprite is named id, which is how the tests recognise cells and played clips.
            CatalogLocal.CatalogLocalItem item = new CatalogLocal.CatalogLocalItem
            {
                ItemId = id, ItemClass = itemClass, DisplayName = id,
                VirtualCurrencyPrices = new Dictionary<string, uint> { { vc, price } },
                audioClip = new AudioClip { name = id }, audioClip_EN = new AudioClip { name = id + "_en" }, img = new Sprite { name = id },
            };
            // The same item goes into the game's local catalogue and into the fake server's
            // catalogue.
            PlayerData.catalogItems.Add(item);
            PlayFabTitle.AddCatalogItem(item);
            return item;
        }

        /// <summary>Signs the player in through AccountManager, with this balance, inventory and saved data.</summary>
        public void Login(int gold, int money, string[] owned, params string[] data)
        {
            // Each call creates the account "profile" with display name Ivan and the given GC and
            // SC balances.
            account = PlayFabTitle.CreateAccount("profile", "secret1");
            account.DisplayName = "Ivan";
            account.Currencies["GC"] = gold;
            account.Currencies["SC"] = money;
            // An owned id's class comes from PlayerData.getItem, so its Item call must come before
            // this.
            foreach (string id in owned)
                account.Inventory.Add(new ItemInstance { ItemId = id, ItemClass = PlayerData.getItem(id).ItemClass });
            // data is read as key/value pairs, so ("stat", ">60/…/<") saves one record under
            // "stat".
            for (int i = 0; i < data.Length; i += 2)
                account.Data[data[i]] = new UserDataRecord { Value = data[i + 1] };
            AccountManager.instance.login("profile", "secret1");
            // Twenty frames let AccountManager finish logging in and loading.
            EngineHost.RunFrames(20);
        }

        public string Saved(string key)
        {
            return account.Data[key].Value;
        }
    }

    internal static class Ui
    {
        public static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>Fills the script's empty inspector fields as the scene would: a child object, label,
        /// image or button for each, an empty list for each list.</summary>
        public static T Wire<T>(T script) where T : Component
        {
            foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                // Only fields declared by types in the global namespace are filled, which excludes
                // Unity's own base classes. Fields that already hold a value are left alone.
                if (f.DeclaringType.Namespace != null || f.GetValue(script) != null)
                    continue;
                // A GameObject field gets a child named after the field. A component from a
                // UnityEngine.UI namespace (Text, Image, Button, Toggle…) gets a child carrying
                // it. A non-array list gets a new empty instance. Any other type stays null.
                if (f.FieldType == typeof(GameObject))
                    f.SetValue(script, Child(f.Name, script.transform));
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && (f.FieldType.Namespace ?? "").StartsWith("UnityEngine.UI"))
                    f.SetValue(script, Child(f.Name, script.transform).AddComponent(f.FieldType));
                else if (typeof(IList).IsAssignableFrom(f.FieldType) && !f.FieldType.IsArray)
                    f.SetValue(script, Activator.CreateInstance(f.FieldType));
            }
            return script;
        }

        /// <summary>A list cell prefab: the cell script with its fields, on a button.</summary>
        public static GameObject Prefab<T>(string name) where T : Component
        {
            GameObject prefab = new GameObject(name);
            // The Button is what the tests click through onClick.
            prefab.AddComponent<Button>();
            Wire(prefab.AddComponent<T>());
            return prefab;
        }

        public static T Cell<T>(IEnumerable<GameObject> cells, Func<T, bool> match) where T : Component
        {
            // Single throws unless exactly one cell matches, so the lookups fail loudly on a
            // missing or duplicate item.
            return cells.Select(c => c.GetComponent<T>()).Single(match);
        }

        public static void Click(UI_Sound list, string id)
        {
            // Clicks the list cell whose item id matches, for example "h2".
            Cell<UI_SoundItem>(list.listItemsGO, c => c.info.id == id).GetComponent<Button>().onClick.Invoke();
        }
    }

    public class ProfileTests : EngineTest
    {
        private static void NoExceptions()
        {
            // Collects every log line that starts with "Exception" and prints them as the failure
            // message.
            string[] exceptions = EngineHost.Log.Where(l => l.StartsWith("Exception")).ToArray();
            Assert.True(exceptions.Length == 0, string.Join("\n", exceptions));
        }

        [Fact]
        public void AnAvatarIsBoughtThenPutOnAndShownInTheHeader()
        {
            // a1 costs 10 GC and is not owned; a2 costs 100 SC and is owned. The player starts
            // with 25 GC.
            Garage g = new Garage();
            Garage.Item("a1", "Avatar", "GC", 10);
            Garage.Item("a2", "Avatar", "SC", 100);
            g.Login(25, 0, new[] { "a2" });
            g.avatars.updateWindow(true);
            Assert.Equal(2, g.avatars.listItemsGO.Count);

            // Buying a1 leaves 25 − 10 = 15 GC on the server and in PlayerData, and its cell
            // switches to ready-to-install with the gold marker.
            Ui.Cell<UI_Avatar_Item>(g.avatars.listItemsGO, c => c.avatar.sprite.name == "a1").GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(1);
            Assert.Equal(15, PlayFabTitle.GetBalance(g.account.PlayFabId, "GC"));
            Assert.Equal(15, PlayerData.gold);
            UI_Avatar_Item a1 = Ui.Cell<UI_Avatar_Item>(g.avatars.listItemsGO, c => c.avatar.sprite.name == "a1");
            Assert.True(a1.state_forInstall.activeSelf);
            Assert.True(a1.gold.activeSelf);

            // A second click puts a1 on: it is saved as "avatar" and shown in the header icon and
            // the window, and a2 goes back to ready-to-install.
            a1.GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFrames(1);
            Assert.Equal("a1", g.Saved("avatar"));
            Assert.Equal("a1", PlayerData.avatar);
            Assert.Equal("a1", g.ui.avatar.icon.sprite.name);
            Assert.Equal("a1", g.avatars.avatar.sprite.name);
            Assert.True(Ui.Cell<UI_Avatar_Item>(g.avatars.listItemsGO, c => c.avatar.sprite.name == "a1").state_Installed.activeSelf);
            Assert.True(Ui.Cell<UI_Avatar_Item>(g.avatars.listItemsGO, c => c.avatar.sprite.name == "a2").state_forInstall.activeSelf);
            NoExceptions();
        }

        [Theory]
        [InlineData("Player_1a2b3c", "Rider", false, 0, "Rider", 0, false)]
        [InlineData("Ivan", "Rider", true, 20, "Rider", 5, false)]
        [InlineData("Ivan", "Rider", true, 9, "Ivan", 9, true)]
        [InlineData("Ivan", "Ri", true, 20, "Ivan", 20, false)]
        public void TheNicknameIsFreeForAPlayerNameElse15GoldAndAtLeast3Letters(string name, string typed, bool isGold, int gold, string expected, int goldLeft, bool moneyDialog)
        {
            // The cases: a default "Player_…" name is changed free; otherwise renaming costs 15
            // GC. With 20 GC that leaves 5. With 9 GC nothing changes and NotMoney shows the 6
            // missing. The two-letter "Ri" is refused with the short-nick message and costs
            // nothing.
            Garage g = new Garage();
            g.Login(gold, 0, new string[0]);
            new GameObject("AccountUI").AddComponent<AccountManager_UI>();
            // The current name is set on both the server account and PlayerData before the window
            // reads it to choose between the free and gold buttons.
            g.account.DisplayName = PlayerData.username = name;
            EngineHost.RunFrames(1);
            g.avatars.updateWindow(false);
            Assert.Equal(!isGold, g.avatars.btnChangeFree.activeSelf);
            Assert.Equal(isGold, g.avatars.btnChangeGold.activeSelf);

            g.avatars.usernameInput.text = typed;
            g.avatars.changeUsername(isGold);
            EngineHost.RunFrames(1);
            Assert.Equal(expected, g.account.DisplayName);
            Assert.Equal(expected, PlayerData.username);
            Assert.Equal(goldLeft, PlayFabTitle.GetBalance(g.account.PlayFabId, "GC"));
            Assert.Equal(moneyDialog, g.notMoney.gameObject.activeSelf);
            if (moneyDialog)
                Assert.Equal("6", g.notMoney.text_goldTitle.text);
            if (typed.Length < 3)
                Assert.Equal("Ник слишком короткий", g.message.GetComponentInChildren<Text>().text);
            NoExceptions();
        }

        [Fact]
        public void HornsAreBoughtPutOnHeardWhileHeldPreviewedAndTakenOff()
        {
            Garage g = new Garage();
            // h1 costs 100 SC and is not owned; h2 costs 5 GC and is owned. The player has 150 SC.
            Garage.Item("h1", "Horn", "SC", 100);
            Garage.Item("h2", "Horn", "GC", 5);
            g.Login(0, 150, new[] { "h2" });
            g.horns.updateItems(true);
            Assert.Equal(800, g.horns.scroll.sizeDelta.x);

            // Clicking owned h2 puts it on; clicking h1 buys it, leaving 150 − 100 = 50 SC, while
            // h2 stays installed.
            Ui.Click(g.horns, "h2");
            EngineHost.RunFrames(1);
            Assert.Equal("h2", g.Saved("horn_current"));
            Ui.Click(g.horns, "h1");
            EngineHost.RunFrames(1);
            Assert.Equal(50, PlayFabTitle.GetBalance(g.account.PlayFabId, "SC"));
            Assert.Equal(new[] { 2, 3 }, SoundData.instance.horns.Select(h => h.state));
            Assert.True(Ui.Cell<UI_SoundItem>(g.horns.listItemsGO, c => c.info.id == "h2").state_Installed.activeSelf);

            // Holding the horn button loops the installed horn (h2), and releasing it stops the
            // sound.
            g.hornButton.OnPointerDown(null);
            Assert.True(g.audio.isPlaying && g.audio.loop);
            Assert.Equal("h2", g.audio.clip.name);
            g.hornButton.OnPointerUp(null);
            Assert.False(g.audio.isPlaying);

            // The cell's play button previews h1 once, without looping.
            Ui.Cell<UI_SoundItem>(g.horns.listItemsGO, c => c.info.id == "h1").btnPlay.onClick.Invoke();
            Assert.True(g.audio.isPlaying && !g.audio.loop);
            Assert.Equal("h1", g.audio.clip.name);

            // Clicking the installed horn takes it off: every state reads 2, and "0" is saved as
            // the current horn on the server and in PlayerData.
            Ui.Click(g.horns, "h2");
            EngineHost.RunFrames(1);
            Assert.Equal(new[] { 2, 2 }, SoundData.instance.horns.Select(h => h.state));
            Assert.Equal(new[] { "0", "0" }, new[] { g.Saved("horn_current"), PlayerData.horn_current });
            NoExceptions();
        }

        [Fact]
        public void APhraseGoesIntoTheChosenSlotIsSavedPlayedInTheGarageAndTakenOff()
        {
            Garage g = new Garage();
            Garage.Item("p1", "Phrase", "SC", 10);
            Garage.Item("p2", "Phrase", "GC", 3);
            // Saved phrases take the form ">p2/0/0/0/<" with "0" for an empty slot; the window
            // shows an empty slot as "".
            g.Login(0, 0, new[] { "p1", "p2" }, "phrases_current", ">p2/0/0/0/<");
            Assert.Equal(new[] { "p2", "", "", "" }, g.setup.slotsIds);
            Assert.Equal(">p2/0/0/0/<", g.Saved("phrases_current"));

            g.ui.openWindow("Setup_Phrase");
            // Slot 1 is chosen before the list opens, so installing p1 fills slot 1
            // (">p2/p1/0/0/<") and returns to the Setup_Phrase window.
            g.setup.setSlotForChange(1);
            g.ui.openWindow("Phrases");
            g.phrases.updateItems(true);
            Assert.True(Ui.Cell<UI_SoundItem>(g.phrases.listItemsGO, c => c.info.id == "p1").state_forInstall.activeSelf);
            Ui.Click(g.phrases, "p1");
            EngineHost.RunFrames(1);
            Assert.Equal(">p2/p1/0/0/<", g.Saved("phrases_current"));
            Assert.Equal("Setup_Phrase", g.ui.windowsPath.Last());
            Assert.Equal("p1", g.setup.slots[1].nameDisplay.text);
            Assert.True(g.setup.slots[1].stateChange.activeSelf);

            g.setup.playPhrase(1);
            Assert.True(g.audio.isPlaying && !g.audio.loop);
            Assert.Equal("p1", g.audio.clip.name);

            // Clicking the installed p1 again empties its slot back to "0", and the slot shows its
            // add state.
            g.ui.openWindow("Phrases");
            g.phrases.updateItems(true);
            Ui.Click(g.phrases, "p1");
            EngineHost.RunFrames(1);
            Assert.Equal(">p2/0/0/0/<", g.Saved("phrases_current"));
            Assert.True(g.setup.slots[1].stateAdd.activeSelf);
            NoExceptions();
        }

        private static HornsAndPhrases Car(int owner)
        {
            GameObject car = new GameObject("Car" + owner);
            // owner × 1000 + 1 is a view id belonging to that actor under Photon's numbering, so
            // one car is mine and the other is not.
            car.AddComponent<PhotonView>().viewID = owner * 1000 + 1;
            HornsAndPhrases hp = car.AddComponent<HornsAndPhrases>();
            hp.audioSource = car.AddComponent<AudioSource>();
            return hp;
        }

        [Fact]
        public void InAMatchThePhraseAndTheHornSoundOnThePlayersOwnCarAndTheHornFadesOut()
        {
            // Connecting and creating a room first gives PhotonNetwork.player an id in a room
            // before the match scene, scene_1, loads.
            PhotonNetwork.ConnectUsingSettings("1");
            PhotonNetwork.CreateRoom("room");
            Garage g = new Garage("scene_1");
            Garage.Item("p1", "Phrase", "SC", 10);
            Garage.Item("h1", "Horn", "SC", 10);
            g.Login(0, 0, new[] { "p1", "h1" }, "phrases_current", ">p1/0/0/0/<", "horn_current", "h1");
            new GameObject("HornsAndPhrases_UI").AddComponent<HornsAndPhrases_UI>();
            HornsAndPhrases other = Car(PhotonNetwork.player.ID + 1);
            HornsAndPhrases mine = Car(PhotonNetwork.player.ID);
            g.header.gameObject.SetActive(true);

            // A phrase in the match hides the header and plays once on my own car, with a 2–50
            // distance range; the other car stays silent.
            g.setup.playPhrase(0);
            Assert.False(g.header.gameObject.activeSelf);
            Assert.False(other.audioSource.isPlaying);
            AudioSource car = mine.audioSource;
            Assert.True(car.isPlaying && !car.loop);
            Assert.Equal("p1", car.clip.name);
            Assert.Equal(new[] { 2f, 50f }, new[] { car.minDistance, car.maxDistance });

            // The horn loops on my car with a 10–500 range. After release it keeps playing for 25
            // frames at a volume between 0.4 and 0.6, and stops within 30 more.
            g.hornButton.OnPointerDown(null);
            Assert.True(car.isPlaying && car.loop);
            Assert.Equal("h1", car.clip.name);
            Assert.Equal(new[] { 10f, 500f }, new[] { car.minDistance, car.maxDistance });
            g.hornButton.OnPointerUp(null);
            EngineHost.RunFrames(25);
            Assert.True(car.isPlaying);
            Assert.InRange(car.volume, 0.4f, 0.6f);
            EngineHost.RunFrames(30);
            Assert.False(car.isPlaying);
            NoExceptions();
        }

        [Fact]
        public void TheHeaderShowsThePlayerAndTheStatisticsShowTheNumbersOnceTheyArrive()
        {
            Garage g = new Garage();
            // The stat record's first value, 60, shows as "1 мин.", so the time is counted in
            // 60-unit minutes.
            g.Login(7, 300, new string[0], "stat", ">60/1/1/1/1/1/1/1/<");
            Assert.Equal("Ivan", g.header.title.text);
            Assert.Equal(new[] { "7", "300" }, new[] { g.header.gold.text, g.header.money.text });
            Assert.True(g.header.avatarGO.activeSelf);
            Assert.False(g.ui.BG_Texture.activeSelf);

            // The server value changes before the window opens. The window first shows the earlier
            // 60 as "1 мин.", and a frame later shows the new 7200 as 7200 / 60 = "120 мин.".
            g.account.Data["stat"] = new UserDataRecord { Value = ">7200/25000/3000/1500/4/2/6/3/<" };
            g.ui.openWindow("Statistics");
            // Opening Statistics puts the window title in the header and hides the header avatar.
            Assert.Equal("Статистика", g.header.title.text);
            Assert.False(g.header.avatarGO.activeSelf);
            Assert.True(g.stats.gameObject.activeSelf);
            Assert.Equal("1 мин.", g.stats.stat_time.text);
            EngineHost.RunFrames(1);
            UI_Statistics s = g.stats;
            Assert.Equal(new[] { "120 мин.", "25000 ед.", "3000 ед.", "1500 м.", "4", "2", "6", "3" },
                new[] { s.stat_time, s.stat_MoneyEarn, s.stat_MoneySpend, s.stat_Distance, s.stat_Wins, s.stat_Defeats, s.stat_PlayersFuel, s.stat_PlayerRepair }.Select(t => t.text));
            NoExceptions();
        }

        private static T Option<T>(UI_Settings settings, string key) where T : Component
        {
            // Each option sits at Settings/<key>/Control and carries the widget plus an option
            // VolumeController, appended to settings.options. Dropdowns get three entries, "0" to
            // "2".
            GameObject go = Ui.Child("Control", Ui.Child(key, settings.transform).transform);
            T widget = go.AddComponent<T>();
            if (widget is Dropdown)
                (widget as Dropdown).options = Enumerable.Range(0, 3).Select(i => new Dropdown.OptionData("" + i)).ToList();
            VolumeController option = go.AddComponent<VolumeController>();
            option.isOption = true;
            settings.options = (settings.options ?? new VolumeController[0]).Concat(new[] { option }).ToArray();
            return widget;
        }

        [Fact]
        public void SettingsLoadOnStartAreSavedWhenChangedAndApplied()
        {
            // Every setting is stored as a string in PlayerPrefs.
            PlayerPrefs.SetString("Sound", "0.3");
            PlayerPrefs.SetString("Music", "0.2");
            PlayerPrefs.SetString("Control", "2");
            PlayerPrefs.SetString("Resolution", "0");
            PlayerPrefs.SetString("Language", "1");
            PlayerPrefs.SetString("Camera", "260");
            new GameObject("Localisation").AddComponent<Localisation>();
            // The MainCamera tag lets the scripts find this camera; its far clip plane later shows
            // the Camera setting.
            GameObject camGO = new GameObject("Camera") { tag = "MainCamera" };
            Camera cam = camGO.AddComponent<Camera>();
            camGO.AddComponent<VolumeController>().isCamera = true;
            Text label = new GameObject("Label").AddComponent<Text>();
            label.gameObject.AddComponent<LocalizedText>().localizedKey = "t_statistics";
            GameObject musicGO = new GameObject("Music");
            // The music object stays inactive until its AudioSource is assigned, so its
            // VolumeController starts with the source in place.
            musicGO.SetActive(false);
            VolumeController music = musicGO.AddComponent<VolumeController>();
            music.isMusic = true;
            music.audioSource = musicGO.AddComponent<AudioSource>();
            musicGO.SetActive(true);
            UI_Settings settings = new GameObject("Settings").AddComponent<UI_Settings>();
            Scrollbar sound = Option<Scrollbar>(settings, "Sound");
            Dropdown control = Option<Dropdown>(settings, "Control");
            Dropdown language = Option<Dropdown>(settings, "Language");
            // After two frames every stored value is applied. Control 2 is the steering wheel,
            // resolution step 0 gives a 960-pixel width, Camera 260 is the far clip plane, and
            // Language 1 is English, which relabels the localised text.
            EngineHost.RunFrames(2);

            Assert.Equal(0.3f, AudioListener.volume, 3);
            Assert.Equal(0.3f, sound.value, 3);
            Assert.Equal(0.2f, music.audioSource.volume, 3);
            Assert.True(RCC_Settings.Instance.useSteeringWheelForSteering);
            Assert.Equal(2, control.value);
            Assert.Equal(960, Screen.width);
            Assert.Equal(260f, cam.farClipPlane);
            Assert.Equal(3f, QualitySettings.lodBias);
            Assert.Equal("en", Localisation.instanceLocalisation.lang);
            Assert.Equal(1, language.value);
            Assert.Equal("Statistics", label.text);

            // Changing a widget and calling changeSetting saves and applies it: sound "0.8" goes
            // to the listener volume, and Control "1" selects the accelerometer.
            sound.value = 0.8f;
            settings.changeSetting(sound.gameObject);
            control.value = 1;
            settings.changeSetting(control.gameObject);
            Assert.Equal("0.8", PlayerPrefs.GetString("Sound"));
            Assert.Equal(0.8f, AudioListener.volume, 3);
            Assert.Equal("1", PlayerPrefs.GetString("Control"));
            Assert.True(RCC_Settings.Instance.useAccelerometerForSteering);

            // ChangeLang switches from English back to Russian and saves Language "0".
            settings.ChangeLang();
            Assert.Equal("Статистика", label.text);
            Assert.Equal("0", PlayerPrefs.GetString("Language"));
            NoExceptions();
        }

        // A device with a comma decimal separator loads the missing settings' defaults, and the 75%
        // step stays 75% of the display when the settings screen loads again.
        [Fact]
        public void SettingsLoadTheirDefaultsUnderACommaCultureAndEachLoadScalesTheDisplaySize()
        {
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            // ru-RU writes decimals with a comma, which the default values must survive.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("ru-RU");
            try
            {
                PlayerPrefs.SetInt("QualityLevel", 1);
                for (int load = 0; load < 2; load++)
                {
                    // Each pass reloads the garage with a fresh settings script and no options;
                    // both passes must give a width of 1440 (0.75 × 1920).
                    EngineHost.LoadScene("Garage");
                    new GameObject("Localisation").AddComponent<Localisation>();
                    new GameObject("Settings").AddComponent<UI_Settings>().options = new VolumeController[0];
                    EngineHost.RunFrames(1);
                    Assert.Equal(1440, Screen.width);
                }
                // Without saved Sound or Camera values, the defaults 0.5 and "400" are used.
                Assert.Equal(0.5f, AudioListener.volume);
                Assert.Equal("400", PlayerPrefs.GetString("Camera"));
                NoExceptions();
            }
            finally
            {
                // The culture is restored even if an assert fails, so later tests keep the default
                // culture.
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Theory]
        [InlineData(0.05f, 0)]
        [InlineData(0.02f, 2)]
        public void FirstLaunchQualityStepsDownWhileTheFrameRateIsLowThenIsSaved(float frameTime, int level)
        {
            GameObject go = new GameObject("AQC");
            AQC aqc = go.AddComponent<AQC>();
            aqc.minAcceptableFramerate = 30;
            // Three quality levels, each with a camera distance, a resolution percentage and an
            // LOD bias.
            aqc.ql = new[] { new QualityLevels { CamDist = 150, Resolution = 50, LOD = 1 }, new QualityLevels { CamDist = 300, Resolution = 70, LOD = 2 }, new QualityLevels { CamDist = 600, Resolution = 100, LOD = 3 } };
            go.AddComponent<FPSCounter>().tx = new GameObject("Fps").AddComponent<Text>();
            // Sixteen seconds of frames: at 0.05 s (20 fps, below 30) the level steps down to 0,
            // and at 0.02 s (50 fps) it stays at 2. That is 320 and 800 frames.
            EngineHost.RunFrames((int)(16 / frameTime), frameTime);

            Assert.Equal(level, PlayerPrefs.GetInt("QualityLevel", -1));
            // The width is the level's percentage of 1920: level 0 gives 960 and level 2 gives
            // 1920. The camera distance is saved as "150" or "600".
            Assert.Equal((int)(0.01f * aqc.ql[level].Resolution * 1920), Screen.width);
            Assert.Equal("" + aqc.ql[level].CamDist, PlayerPrefs.GetString("Camera"));
        }

        [Fact]
        public void EachLaunchReschedulesTheFourLocalisedRemindersAndACarReadyNoticeCanBeSent()
        {
            // Two launches must still leave exactly four reminders.
            for (int launch = 0; launch < 2; launch++)
            {
                EngineHost.LoadScene("emptyScene");
                new GameObject("Localisation").AddComponent<Localisation>();
                new GameObject("Notifications").AddComponent<NotificationController>();
                new GameObject("OneSignal").AddComponent<OneSignalStart>();
                EngineHost.RunFrames(1);
            }
            // The reminders fall at 3, 7, 14 and 30 days, with Russian titles and messages.
            Assert.Equal(new[] { 3, 7, 14, 30 }, NotificationManager.Scheduled.Select(n => (int)n.Delay.TotalDays));
            Assert.Equal("Мы скучаем!", NotificationManager.Scheduled[0].Title);
            Assert.Equal("Прошёл месяц. Возвращайся на бездорожье!", NotificationManager.Scheduled[3].Message);
            Assert.Equal("YOUR_ONESIGNAL_APP_ID", OneSignal.AppId);
            Assert.Equal(OneSignal.OSInFocusDisplayOption.Notification, OneSignal.inFocusDisplayType);

            // The car-ready notice is added as a fifth entry, due in 600 seconds.
            NotificationController.instance.SendcarReady(600);
            NotificationParams ready = NotificationManager.Scheduled.Last();
            Assert.Equal(5, NotificationManager.Scheduled.Count);
            Assert.Equal("Машина готова", ready.Title);
            Assert.Equal(600, ready.Delay.TotalSeconds);
        }

        private static likeGameController LikePrompt()
        {
            GameObject root = new GameObject("LikeGame");
            // Kept across loads, so the prompt reacts to the Garage loads in the tests.
            Object.DontDestroyOnLoad(root);
            likeGameController like = Ui.Wire(root.AddComponent<likeGameController>());
            // Every panel that Wire created starts hidden.
            foreach (FieldInfo f in typeof(likeGameController).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                ((GameObject)f.GetValue(like)).SetActive(false);
            new GameObject("GA").AddComponent<GoogleAnalyticsV3>().transform.SetParent(root.transform);
            PlayerData.isLogin = true;
            EngineHost.RunFrames(1);
            return like;
        }

        [Fact]
        public void TheLikeQuestionShowsOnceAfterTheFirstGarageAndRateLaterAsksAgainNextLaunch()
        {
            likeGameController like = LikePrompt();
            EngineHost.LoadScene("Garage");
            // The first garage opens the like question and saves likeGame = 1.
            Assert.True(like.panel.activeSelf && like.like.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("likeGame"));
            like.LikeGameAnswer(true);
            Assert.True(like.rate.activeSelf);
            // Answer 2 to the rating question closes the panel and is saved as rateGame = 2.
            like.RateAnswer(2);
            Assert.False(like.panel.activeSelf);
            Assert.Equal(2, PlayerPrefs.GetInt("rateGame"));

            // After the engine reset, the next launch opens the rating question directly; answer 1
            // opens the store page.
            EngineHost.Reset();
            like = LikePrompt();
            EngineHost.LoadScene("Garage");
            Assert.True(like.panel.activeSelf && like.rate.activeSelf);
            Assert.False(like.like.activeSelf);
            like.RateAnswer(1);
            Assert.Contains("OpenURL market://details?id=com.example.cargame", EngineHost.Log);
        }

        [Fact]
        public void ADislikeAsksWhyAndLogsEachTickedReason()
        {
            likeGameController like = LikePrompt();
            EngineHost.LoadScene("Garage");
            like.LikeGameAnswer(false);
            Assert.True(like.whyNotLike.activeSelf);
            // The reason toggles were created by Wire. Send logs one analytics event per ticked
            // reason and then shows the thanks panel.
            like.slow.isOn = true;
            like.hard.isOn = true;
            like.Send();
            Assert.True(like.thanks.activeSelf && !like.whyNotLike.activeSelf);
            Assert.Equal(new[] { "GA event: like/notLike/slow = 1", "GA event: like/notLike/hard = 1" }, EngineHost.Log.Where(l => l.Contains("notLike/")));
        }
    }
}
