/*
 * Checks AccountManager's login, error dialog, virtual currency, purchases, Photon reconnect and
 * saved-list format. Each check reads both the client-side PlayerData fields and the balances
 * PlayFabTitle keeps per account. LoggedIn seeds an account with gold (GC), money (SC) and one
 * saved car, then logs in. Windows builds the UI_Controller whose dialogs those flows open. Server
 * balances are read only after an extra frame, while the local values are asserted as soon as the
 * call returns.
 */
using System.Collections.Generic;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>AccountManager on the PlayFab and Photon stand-ins.</summary>
    public class AccountTests : EngineTest
    {
        /// <summary>
        /// The gold argument becomes the GC balance and money becomes SC; LoginLoadsThePlayer seeds
        /// 20 and 3000 and expects them back as PlayerData.gold and PlayerData.money.
        /// </summary>
        private static PlayFabTitle.Account LoggedIn(int gold = 0, int money = 0)
        {
            PlayFabTitle.Account account = PlayFabTitle.CreateAccount("ivan", "secret");
            PlayFabTitle.SetBalance(account.PlayFabId, "GC", gold);
            PlayFabTitle.SetBalance(account.PlayFabId, "SC", money);
            // The car record is a slash-separated list between '>' and '<'. Splitting it gives UAZ
            // at index 0 and the tire name at index 6, which LoginLoadsThePlayer reads back
            // through carCharacter[6].
            account.Data["car_1"] = new PlayFab.ClientModels.UserDataRecord { Value = ">UAZ/Color_red/0/0/0/0/Car_Tire_Standart/Car_Disc_Standart/0.4/0.1/UAZ_power_0/UAZ_fuel_0/UAZ_strength_0/UAZ_carry_0/UAZ_winch_0/<" };
            Make<AccountManager>().login("ivan", "secret");
            // PlayerData reflects the login only after these two frames, so callers read it
            // afterwards.
            EngineHost.RunFrames(2);
            return account;
        }

        /// <summary>The UI_Controller with its dialogs, as the garage scene holds it.</summary>
        private static UI_Controller Windows(params string[] dialogNames)
        {
            GameObject go = new GameObject("UI");
            // The root stays inactive while its lists are filled, so UI_Controller's start-up on
            // activation below already sees every window and dialog.
            go.SetActive(false);
            UI_Controller ui = go.AddComponent<UI_Controller>();
            ui.windows.Add(new GameObject("MainMenu"));
            foreach (string name in dialogNames)
            {
                GameObject dialog = new GameObject(name);
                dialog.transform.SetParent(go.transform);
                new GameObject("Text").AddComponent<Text>().transform.SetParent(dialog.transform);
                dialog.SetActive(false);
                // The dialogs are indexed in the order of dialogNames: the tests address "Message"
                // as dialogs[0] and the second name as dialogs[1].
                ui.dialogs.Add(dialog);
            }
            go.SetActive(true);
            EngineHost.RunFrames(1);
            return ui;
        }

        [Fact]
        public void LoginLoadsThePlayer()
        {
            PlayFabTitle.Account account = LoggedIn(gold: 20, money: 3000);
            Assert.True(PlayerData.isLogin, string.Join("\n", EngineHost.Log));
            Assert.True(PlayerData.car_current != null, string.Join("\n", EngineHost.Log));
            Assert.Equal(account.PlayFabId, PlayerData.PlayFabId);
            Assert.Equal(20, PlayerData.gold);
            Assert.Equal(3000, PlayerData.money);
            Assert.Equal("UAZ", PlayerData.car_current);
            Assert.Equal("Car_Tire_Standart", PlayerData.getCurrentCar().carCharacter[6]);
            // The display name is generated with a Player_ prefix and written back to the account,
            // as the next assertion checks.
            Assert.StartsWith("Player_", PlayerData.username);
            Assert.Equal(PlayerData.username, account.DisplayName);
        }

        [Fact]
        public void AWrongPasswordShowsTheErrorThatClosesAfterTwoSeconds()
        {
            PlayFabTitle.CreateAccount("ivan", "secret");
            UI_Controller ui = Windows("Message", "Other", "Loading");
            Make<AccountManager_UI>();
            Make<AccountManager>();
            EngineHost.RunFrames(1);
            AccountManager.instance.login("ivan", "wrong");
            EngineHost.RunFrames(2);
            Assert.False(PlayerData.isLogin);
            // After the failed login's two frames the message dialog is open; the 110 frames that
            // follow are expected to cover its two-second timeout.
            Assert.True(ui.dialogs[0].activeSelf);
            EngineHost.RunFrames(110);
            Assert.False(ui.dialogs[0].activeSelf);
        }

        [Fact]
        public void VirtualCurrencyMovesHereAndOnTheServer()
        {
            PlayFabTitle.Account account = LoggedIn(gold: 10, money: 500);
            // Locally 10 + 5 GC gives 15 and 500 - 200 SC gives 300 at once; the server balances
            // match only after the next frame.
            AccountManager.instance.addVC(5, "GC");
            AccountManager.instance.subVC(200, "SC");
            Assert.Equal(15, PlayerData.gold);
            Assert.Equal(300, PlayerData.money);
            EngineHost.RunFrames(1);
            Assert.Equal(15, PlayFabTitle.GetBalance(account.PlayFabId, "GC"));
            Assert.Equal(300, PlayFabTitle.GetBalance(account.PlayFabId, "SC"));
        }

        [Fact]
        public void AShortBalanceIsRefusedAndChangesNothing()
        {
            PlayFabTitle.Account account = LoggedIn(gold: 1, money: 100);
            // Both requests exceed the balance: 500 SC against 100, and a 2 GC price against 1
            // gold. The test expects local values, the server SC balance and the inventory to stay
            // unchanged.
            AccountManager.instance.subVC(500, "SC");
            AccountManager.instance.purchaseItem("PrivateServer", "GC", 2, false);
            EngineHost.RunFrames(1);
            Assert.Equal(100, PlayerData.money);
            Assert.Equal(1, PlayerData.gold);
            Assert.Equal(100, PlayFabTitle.GetBalance(account.PlayFabId, "SC"));
            Assert.False(PlayerData.isInInventory("PrivateServer"));
        }

        [Fact]
        public void APurchaseAddsTheItemAndTakesThePrice()
        {
            PlayFabTitle.Account account = LoggedIn(gold: 5);
            // The price of 2 is taken from 5 gold, leaving 3 locally and, after one frame, on the
            // server.
            AccountManager.instance.purchaseItem("PrivateServer", "GC", 2, false);
            EngineHost.RunFrames(1);
            Assert.True(PlayerData.isInInventory("PrivateServer"), string.Join("\n", EngineHost.Log));
            Assert.Equal(3, PlayerData.gold);
            Assert.True(PlayerData.isInInventory("PrivateServer"));
            Assert.Equal(3, PlayFabTitle.GetBalance(account.PlayFabId, "GC"));
        }

        [Fact]
        public void ALostConnectionOffersAReconnect()
        {
            UI_Controller ui = Windows("Message", "Disconnected", "Loading");
            // UI_Disconnected sits on dialogs[1], the "Disconnected" dialog, which the dropped
            // connection is expected to open.
            ui.dialogs[1].AddComponent<UI_Disconnected>();
            LoggedIn();
            AccountManager.instance.connectToPhoton();
            Assert.True(PhotonNetwork.connected);
            // The Photon player carries the PlayFab id under the PlayfabID custom property.
            Assert.Equal(PlayerData.PlayFabId, PhotonNetwork.player.CustomProperties["PlayfabID"]);

            // The disconnect opens the dialog at once; a frame later restartGame reconnects and
            // closes it.
            PhotonNetwork.Disconnect();
            Assert.True(ui.dialogs[1].activeSelf);
            EngineHost.RunFrames(1);
            ui.dialogs[1].GetComponent<UI_Disconnected>().restartGame();

            Assert.True(PhotonNetwork.connected);
            Assert.False(ui.dialogs[1].activeSelf);
        }

        [Fact]
        public void SavedListsRoundTrip()
        {
            // Each element is followed by a slash and the whole is wrapped in '>' and '<'; asking
            // rasparseStrFromDB for two elements returns only the first two.
            string saved = AccountManager.parseStrToBD(new[] { "2026", "12", "14" });
            Assert.Equal(">2026/12/14/<", saved);
            Assert.Equal(new[] { "2026", "12" }, Make<AccountManager>().rasparseStrFromDB(saved, 2));
        }
    }
}
