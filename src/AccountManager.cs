using System.Collections.Generic;
using ExitGames.Client.Photon;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Joins the game to its PlayFab account and to Photon: login and loading the player into
/// PlayerData, currencies, purchases, saved data, statistics and friends, and the Photon rooms that
/// UI_Controller and UI_Connect ask for. Saved lists use the ">a/b/c/&lt;" form.
/// </summary>
public class AccountManager : MonoBehaviour
{
    public static AccountManager instance;

    public string currVersion = "1.0";
    /// <summary>
    /// The mode scene of the room being joined ("derbi", "football"); empty for the open world.
    /// </summary>
    public string mode = string.Empty;

    // What checkConnect does once Photon is connected: 0 nothing, 1 the UI_Connect room, 2 a random
    // room, 3 the friend's room, 4 a random room of the mode.
    private int actionAfterConnect;
    private string loginName;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// A random number from 0 to range that falls more often near 0.
    /// </summary>
    public static float GetRandom(float range)
    {
        return UI_Map.GetRandom(range);
    }

    public static string parseStrToBD(string[] str)
    {
        return ">" + string.Join("/", str) + "/<";
    }

    public string[] rasparseStrFromDB(string str, int count)
    {
        string[] parts = str.TrimStart('>').TrimEnd('<').Split('/');
        string[] result = new string[count];
        System.Array.Copy(parts, result, System.Math.Min(count, parts.Length));
        return result;
    }

    static GetPlayerCombinedInfoRequestParams infoRequest()
    {
        return new GetPlayerCombinedInfoRequestParams { GetUserAccountInfo = true, GetUserData = true, GetUserInventory = true, GetUserVirtualCurrency = true };
    }

    /// <summary>
    /// Signs in with the nickname and password, creating the account on first use.
    /// </summary>
    public void login(string nick, string password)
    {
        loginName = nick;
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = nick, Password = password, InfoRequestParameters = infoRequest() },
            loginResult, error => {
                if (error.Error != PlayFabErrorCode.AccountNotFound)
                {
                    loginError(error);
                    return;
                }
                PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = nick, Password = password, RequireBothUsernameAndEmail = false },
                    registered => login(nick, password), loginError);
            });
    }

    void loginError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
        if (AccountManager_UI.instance)
        {
            AccountManager_UI.instance.loginError(error.ErrorMessage);
        }
    }

    /// <summary>
    /// Loads the signed-in player into PlayerData from the login's payload, then hands on to what
    /// waits for it.
    /// </summary>
    public void loginResult(LoginResult result)
    {
        GetPlayerCombinedInfoResultPayload info = result.InfoResultPayload;
        PlayerData.PlayFabId = result.PlayFabId;
        PlayerData.isLogin = true;
        if (CatalogLocal.instance)
        {
            PlayerData.catalogItems = CatalogLocal.instance.items;
        }
        PlayerData.username = info.AccountInfo.TitleInfo.DisplayName;
        if (string.IsNullOrEmpty(PlayerData.username))
        {
            changeUsername("Player_" + result.PlayFabId.Substring(0, System.Math.Min(6, result.PlayFabId.Length)));
        }
        PlayerData.gold = valueOf(info.UserVirtualCurrency, "GC");
        PlayerData.money = valueOf(info.UserVirtualCurrency, "SC");
        setInventory(info.UserInventory);
        setUserData(info.UserData);

        if (SoundData.instance)
        {
            SoundData.instance.addHornsAndPhrasesFromDB();
        }
        if (DailyQuestController.instance)
        {
            if (info.UserData.ContainsKey("DailyQuest"))
            {
                DailyQuestController.instance.setup(rasparseStrFromDB(info.UserData["DailyQuest"].Value, 21));
            }
            else
            {
                DailyQuestController.instance.resetQuest(true, true);
                DailyQuestController.instance.isCanUpdateTimer = true;
            }
        }
        getFriends();
        updateHeader();
        // The windows asked for while logged out (UI_Controller.openWindow queues them) open now.
        if (UI_Controller.instance && UI_Controller.instance.isWaitForLoadScene)
        {
            UI_Controller.instance.openQueuedWindows();
        }
        if (AccountManager_UI.instance)
        {
            AccountManager_UI.instance.loginContinue();
        }
    }

    static int valueOf(Dictionary<string, int> currencies, string vc)
    {
        int value;
        return currencies != null && currencies.TryGetValue(vc, out value) ? value : 0;
    }

    void setInventory(List<ItemInstance> items)
    {
        PlayerData.inventory = new List<CatalogLocal.CatalogLocalItem>();
        addToInventory(items);
    }

    static void addToInventory(List<ItemInstance> items)
    {
        foreach (ItemInstance item in items)
        {
            PlayerData.inventory.Add(PlayerData.getItem(item.ItemId) ?? new CatalogLocal.CatalogLocalItem { ItemId = item.ItemId, ItemClass = item.ItemClass, DisplayName = item.DisplayName });
        }
    }

    /// <summary>
    /// Gives, once for each coupon item that a redemption granted, what its entry in Cupons holds:
    /// money and gold, cars added as a bought car is, and items into the inventory.
    /// </summary>
    public void addCoupon(List<ItemInstance> granted)
    {
        foreach (ItemInstance item in granted)
        {
            Cupons.Cupon cupon = PlayerData.getCupon(item.ItemId);
            if (cupon == null)
            {
                continue;
            }
            if (cupon.money > 0)
            {
                addVC(cupon.money, "SC");
            }
            if (cupon.gold > 0)
            {
                addVC(cupon.gold, "GC");
            }
            cupon.cars.ForEach(IAPManager.BuyCar);
            addToInventory(cupon.items.ConvertAll(id => new ItemInstance { ItemId = id }));
        }
    }

    void setUserData(Dictionary<string, UserDataRecord> data)
    {
        PlayerData.carData = new List<CarData>();
        for (int i = 1; data.ContainsKey("car_" + i); i++)
        {
            addCar(rasparseStrFromDB(data["car_" + i].Value, PlayerData.getCarDefaultSettings(string.Empty).Length));
        }
        // A new account owns the UAZ, the car the garage and the world fall back to.
        if (PlayerData.carData.Count == 0)
        {
            addCar(PlayerData.getCarDefaultSettings("UAZ"));
            updateData(new Dictionary<string, string> { { "car_1", parseStrToBD(PlayerData.carData[0].carCharacter) }, { "car_current", "UAZ" } });
        }
        PlayerData.car_current = textOf(data, "car_current", PlayerData.carData.Count > 0 ? PlayerData.carData[0].carCharacter[0] : null);
        PlayerData.avatar = textOf(data, "avatar", "0");
        PlayerData.horn_current = textOf(data, "horn_current", "0");
        PlayerData.phrases_current = rasparseStrFromDB(textOf(data, "phrases_current", ">0/0/0/0/<"), 4);
        PlayerData.numberAvto = textOf(data, "numberAvto", "A000AA77RUS");
        PlayerData.cases = int.Parse(textOf(data, "cases", "0"));
        if (data.ContainsKey("stat"))
        {
            PlayerData.setupStat(rasparseStrFromDB(data["stat"].Value, 8));
        }
        if (SocialController.instance)
        {
            SocialController.instance.fbFTLogin = !data.ContainsKey("fb_reward");
            if (SocialController.instance.rewarderFB)
            {
                SocialController.instance.rewarderFB.SetActive(SocialController.instance.fbFTLogin);
            }
        }
    }

    static void addCar(string[] carCharacter)
    {
        CarData car = new CarData();
        car.carCharacter = carCharacter;
        car.initInside();
        PlayerData.carData.Add(car);
    }

    static string textOf(Dictionary<string, UserDataRecord> data, string key, string defaultValue)
    {
        return data.ContainsKey(key) ? data[key].Value : defaultValue;
    }

    /// <summary>
    /// Reloads the player's saved data; the statistics window shows it when it arrives.
    /// </summary>
    public void getUserData()
    {
        PlayFabClientAPI.GetUserData(new GetUserDataRequest(), result => {
            setUserData(result.Data);
            if (UI_Statistics.instance)
            {
                UI_Statistics.instance.setupWindow();
            }
        }, onError);
    }

    public void updateData(Dictionary<string, string> data)
    {
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, result => { }, onError);
    }

    public void updateStat()
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data["stat"] = parseStrToBD(new string[] { "" + PlayerData.stat_Time, "" + PlayerData.stat_MoneyEarn, "" + PlayerData.stat_MoneySpend,
            "" + PlayerData.stat_Distance, "" + PlayerData.stat_Wins, "" + PlayerData.stat_Defeats, "" + PlayerData.stat_PlayersFuel, "" + PlayerData.stat_PlayerRepair });
        updateData(data);
    }

    /// <summary>
    /// Adds gold ("GC") or money ("SC") here and on the server.
    /// </summary>
    public void addVC(int value, string VC)
    {
        changeVC(VC, value);
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = VC, Amount = value }, setBalance, onError);
    }

    /// <summary>
    /// Takes gold or money here and on the server (a refusal gives it back); either answer ends
    /// the garage menu's purchase, as purchaseItem's does.
    /// </summary>
    public void subVC(int value, string VC)
    {
        changeVC(VC, -value);
        PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = VC, Amount = value }, result => {
            setBalance(result);
            endBuy();
        }, error => {
            changeVC(VC, value);
            endBuy();
            onError(error);
        });
    }

    void changeVC(string VC, int value)
    {
        if (VC == "GC")
        {
            PlayerData.gold += value;
        }
        else
        {
            PlayerData.money += value;
        }
        updateHeader();
    }

    void setBalance(ModifyUserVirtualCurrencyResult result)
    {
        if (result.VirtualCurrency == "GC")
        {
            PlayerData.gold = result.Balance;
        }
        else
        {
            PlayerData.money = result.Balance;
        }
        updateHeader();
    }

    void updateHeader()
    {
        if (UI_Header.instance)
        {
            UI_Header.instance.gold.text = PlayerData.gold.ToString();
            UI_Header.instance.money.text = PlayerData.money.ToString();
        }
    }

    /// <summary>
    /// Buys the item with virtual currency on the server and adds it to the inventory; then the
    /// window that asked for it is brought up to date. The server refuses a short balance.
    /// </summary>
    public void purchaseItem(string itemID, string VC, int price, bool isViewMessage)
    {
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { ItemId = itemID, VirtualCurrency = VC, Price = price }, result => {
            changeVC(VC, -price);
            if (PlayerData.inventory == null)
            {
                PlayerData.inventory = new List<CatalogLocal.CatalogLocalItem>();
            }
            addToInventory(result.Items);
            endBuy();
            if (SoundData.instance)
            {
                SoundData.instance.addHornsAndPhrasesFromDB();
                if (SoundData.instance.window_forUpdate)
                {
                    SoundData.instance.window_forUpdate.updateItems(false);
                }
            }
            UI_Avatar avatarWindow = FindObjectOfType<UI_Avatar>();
            if (avatarWindow)
            {
                avatarWindow.updateWindow(false);
            }
            if (isViewMessage && AccountManager_UI.instance)
            {
                AccountManager_UI.instance.purchaseOK(itemID);
            }
        }, error => {
            endBuy();
            onError(error);
        });
    }

    /// <summary>
    /// A purchase has its answer, paid or refused: the garage menu may buy again.
    /// </summary>
    static void endBuy()
    {
        if (MenuAvto_UI.instance)
        {
            MenuAvto_UI.instance.isBuyProcessEnable(false);
        }
    }

    public void changeUsername(string username)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = username }, result => {
            PlayerData.username = result.DisplayName;
        }, onError);
    }

    public void getFriends()
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), result => {
            PlayerData.friends = result.Friends;
            if (FriendsWindow.instance && FriendsWindow.instance.gameObject.activeInHierarchy)
            {
                FriendsWindow.instance.updateFriendList();
            }
        }, onError);
    }

    public void addFriend(string playfabID)
    {
        PlayFabClientAPI.AddFriend(new AddFriendRequest { FriendPlayFabId = playfabID }, result => {
            PlayerData.friends_temp.Add(playfabID);
            getFriends();
        }, onError);
    }

    void onError(PlayFabError error)
    {
        Debug.LogError(error.GenerateErrorReport());
    }

    /// <summary>
    /// Connects to Photon as the player: NickName and the user id are the PlayFab id, and the
    /// custom properties carry what the modes and the friends window read.
    /// </summary>
    public void connectToPhoton()
    {
        PhotonNetwork.AuthValues = new AuthenticationValues(PlayerData.PlayFabId);
        PhotonNetwork.NickName = PlayerData.PlayFabId;
        Hashtable properties = new Hashtable();
        properties["PlayfabID"] = PlayerData.PlayFabId;
        properties["DisplayName"] = PlayerData.username;
        properties["Avatar"] = PlayerData.avatar;
        PhotonNetwork.SetPlayerCustomProperties(properties);
        PhotonNetwork.ConnectUsingSettings(currVersion + PlayerData.currVersion);
    }

    /// <summary>
    /// Connects first when needed, then does the action (see actionAfterConnect).
    /// </summary>
    public void checkConnect(int action)
    {
        if (PhotonNetwork.connected)
        {
            doAction(action);
            return;
        }
        if (PlayerData.isLogin)
        {
            actionAfterConnect = action;
            connectToPhoton();
        }
    }

    void doAction(int action)
    {
        switch (action)
        {
            case 1: createRoom(UI_Connect.instance.menuPrivate.activeSelf); break;
            case 2: jointRandomRoom(); break;
            case 3: jointToFriend(); break;
            case 4: jointRandomRoom_Mode(mode); break;
        }
    }

    void OnJoinedLobby()
    {
        viewDisconnected(false);
        int action = actionAfterConnect;
        actionAfterConnect = 0;
        doAction(action);
        // Connected with no room to join (after the login or a reconnect): the loading dialog
        // that the login opened fades out, as it does after a scene load.
        if (action == 0 && UI_Controller.instance && UI_Controller.instance.loading)
        {
            UI_Controller.instance.loading.hide();
        }
    }

    /// <summary>
    /// The game never disconnects on purpose, so this is a lost connection: the dialog with
    /// UI_Disconnected offers to reconnect.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        viewDisconnected(PlayerData.isLogin);
    }

    void viewDisconnected(bool isView)
    {
        GameObject dialog = UI_Controller.instance ? UI_Controller.instance.dialogs.Find(d => d.GetComponent<UI_Disconnected>()) : null;
        if (dialog)
        {
            dialog.SetActive(isView);
        }
    }

    /// <summary>
    /// In the create tab, creates the room named in UI_Connect (hidden when private); in the join
    /// tab, joins it.
    /// </summary>
    public void createRoom(bool isCreate)
    {
        mode = string.Empty;
        if (isCreate)
        {
            PhotonNetwork.CreateRoom(UI_Connect.instance.idServer, new RoomOptions { IsVisible = !UI_Connect.instance.isPrivateServer, MaxPlayers = 20 }, null);
        }
        else
        {
            PhotonNetwork.JoinRoom(UI_Connect.instance.idServer);
        }
    }

    public void jointToFriend()
    {
        mode = string.Empty;
        PhotonNetwork.JoinRoom(FriendsWindow.room);
    }

    public void jointRandomRoom()
    {
        jointRandomRoom_Mode(string.Empty);
    }

    public void jointRandomRoom_Mode(string mode_)
    {
        mode = mode_;
        Hashtable expected = new Hashtable();
        expected["mode"] = mode;
        PhotonNetwork.JoinRandomRoom(expected, 0);
    }

    void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        Hashtable properties = new Hashtable();
        properties["mode"] = mode;
        PhotonNetwork.CreateRoom(null, new RoomOptions { IsVisible = true, MaxPlayers = 20, CustomRoomProperties = properties, CustomRoomPropertiesForLobby = new string[] { "mode" } }, null);
    }

    void OnPhotonJoinRoomFailed(object[] codeAndMsg)
    {
        AccountManager_UI.instance.viewAlert(codeAndMsg[1].ToString());
    }

    void OnPhotonCreateRoomFailed(object[] codeAndMsg)
    {
        AccountManager_UI.instance.viewAlert(codeAndMsg[1].ToString());
    }

    void OnJoinedRoom()
    {
        if (mode == string.Empty)
        {
            UI_Controller.instance.toGame();
        }
        else
        {
            UI_Controller.instance.toGame_Mode(mode);
        }
    }
}
