/*
 * Connects a VK account to the PlayFab player and fills the friend lists in the UI. Logging in,
 * either directly or through the LoggedIn event, fires three VK requests. The account info request
 * links the VK id to PlayFab and shows the name. The type=request list has each of its users
 * looked up by VK id and added as a PlayFab friend, and its size is added to the shared counter.
 * The full friend list gets one scroll row per friend, with the friend's photo downloaded into it.
 * LogOut undoes the counter change, clears the list and destroys the rows.
 */
using com.calroRix.VkUnityPlugin;
using com.calroRix.VkUnityPlugin.MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using PlayFab;
using PlayFab.ClientModels;

public class vk_exmpl : MonoBehaviour {
    public VkApi vkapi;
    /// <summary>
    /// Set in Start from the VkApi singleton's GameObject; CreateFriendsList uses it for photo
    /// downloads.
    /// </summary>
    public Downloader d;
    public GameObject btn_LogIn;
    public GameObject btn_LogOut;
    public GameObject panel_playerVK;
    /// <summary>
    /// Update mirrors this flag onto the login button, the logout button and the player panel every
    /// frame.
    /// </summary>
    bool isLogged = false;

    public scrollViewAdapter scrollAdapter;
    public scrollViewAdapter scrollAdapterInGame;
    public Text counFriends;

    public Text playerName;

   public List<VKUser> friends = new List<VKUser>();
    /// <summary>
    /// Holds the size of the last type=request list, so LogOut can subtract exactly what
    /// CountFriendsInGame added to coutnFriends; adding 3 and then subtracting 3 restores the
    /// counter.
    /// </summary>
    int count = 0;
    void Start () {

        this.vkapi = VkApi.VkApiInstance;
	    this.d = this.vkapi.gameObject.GetComponent<Downloader>();	
	}

    public void LogIn()
    {

        // When the user is already logged in, the event is skipped and the follow-up requests run
        // at once.
        if (VkApi.VkApiInstance.IsUserLoggedIn)
        {
            onLoggedIn();
        }
        else
        {
            // Subscribing before Login puts the handler in place when the event fires; onLoggedIn
            // removes it again.
            VkApi.VkApiInstance.LoggedIn += new global::System.Action(this.onLoggedIn);
            VkApi.VkApiInstance.Login();

        }
    }
    public void LogOut()
    {
        // The contribution is subtracted before it is zeroed, so a repeated LogOut subtracts
        // nothing more.
        FindObjectOfType<PlayFabLoginTestVK>().coutnFriends -= count;
        count = 0;
        vkapi.Logout();
        isLogged = false;
        friends.Clear();
        // Searches the whole scene, so every itemScroll is destroyed, not only the rows under
        // scrollAdapter.
        itemScroll[] rows = FindObjectsOfType<itemScroll>();

        for (int i = 0; i < rows.Length; i++)
        {
            Destroy(rows[i].gameObject);
        }
    }

    private void Update()
    {
        btn_LogIn.SetActive(!isLogged);
        
        btn_LogOut.SetActive(isLogged);
        panel_playerVK.SetActive(isLogged);
    }
    public void onLoggedIn()
    {
        try
        {
            // A new delegate for the same method and target compares equal, so this removes the
            // subscription made in LogIn; removing one that was never added has no effect.
            VkApi.VkApiInstance.LoggedIn -= new global::System.Action(this.onLoggedIn);
        }
        catch (Exception)
        {
        
        }
        isLogged = true;
        GetAccInfo();
        GetInviteFriendsList();
        GetFriendsListInGame();
    }
    /// <summary>
    /// Links the VK id under "vk". AddFriendsPlayfab looks friends up under the same service name,
    /// so the two must match.
    /// </summary>
    void SetPlayFab(string id)
    {
        GenericServiceId genericId = new GenericServiceId();
        genericId.ServiceName = "vk";
        genericId.UserId = id;

        AddGenericIDRequest request = new AddGenericIDRequest { GenericId = genericId };

        PlayFabClientAPI.AddGenericID(request, AddGenericResult, OnAddFailure);
    }
    void AddGenericResult(AddGenericIDResult r)
    {

    }

    void AddFriendsPlayfab(string id)
    {
        GenericServiceId genericId = new GenericServiceId();
        genericId.ServiceName = "vk";
        genericId.UserId = id;
        List<GenericServiceId> list = new List<GenericServiceId>();
        list.Add(genericId);

        GetPlayFabIDsFromGenericIDsRequest request = new GetPlayFabIDsFromGenericIDsRequest();
        request.GenericIDs = list;

        PlayFabClientAPI.GetPlayFabIDsFromGenericIDs(request, GetPlayFabIDsResult, OnAddFailure);
    }
    public void GetPlayFabIDsResult(GetPlayFabIDsFromGenericIDsResult r)
    {

        // Each pair carries the PlayFab id found for a VK id, and each one is sent as its own
        // AddFriend call.
        foreach (GenericPlayFabIdPair pair in r.Data)
        {
            AddFriendRequest request = new AddFriendRequest();
            request.FriendPlayFabId = pair.PlayFabId;
            PlayFabClientAPI.AddFriend(request, AddFriendResul, OnAddFailure);          
        }
    }

    void OnAddFailure(PlayFabError r)
    {

    }

    void AddFriendResul(AddFriendResult r)
    {

    }

    void GetAccInfo()
    {
        VKRequest request = new VKRequest();
        request.url = "users.get?";
        request.CallBackFunction = SetAccInfo;
        VkApi.VkApiInstance.Call(request);
    }
    void SetAccInfo(VKRequest r)
    {
        if (r.error != null)
        {
            Debug.Log(r.error.error_msg);
            return;
        }

        // users.get without user ids describes the logged-in user, so the first list element is
        // taken.
        var dict = Json.Deserialize(r.response) as Dictionary<string, object>;
        var lst = (List<object>)dict["response"];

        VKUser user = VKUser.Deserialize(lst[0]);
        playerName.text = string.Empty + user.id + " " + user.first_name + " " + user.last_name;
        SetPlayFab(string.Empty + user.id);
    }

  void GetFriendsListInGame()
  {
        VKRequest request = new VKRequest();
        // This is the same call as GetInviteFriendsList with type=request added; only the ids of
        // the returned users are used.
        request.url = "apps.getFriendsList?&extended=1&count=5000&type=request&fields=photo_200";
        request.CallBackFunction = CountFriendsInGame;
        VkApi.VkApiInstance.Call(request);
  }

    private void CountFriendsInGame(VKRequest vkRequest)
    {
        // Reset first, so an error leaves the count at zero and nothing is added to coutnFriends.
        count = 0;
        if (vkRequest.error != null)
        {
            FindObjectOfType<GlobalErrorHandler>().Notification.Notify(vkRequest);
            return;
        }
        var dict = Json.Deserialize(vkRequest.response) as Dictionary<string, object>;
        // With extended=1, the response is an object whose items list holds full user objects.
        Dictionary<string, object> res = (Dictionary<string, object>)dict["response"];
        var lst = (List<object>)res["items"];


        List<VKUser> friendsInGame = new List<VKUser>();
        foreach (var a in lst)
        {
            count++;
            friendsInGame.Add(VKUser.Deserialize(a));
        }
          
        for(int i = 0; i<friendsInGame.Count; i++)
        {
            // Each id triggers its own lookup, and GetPlayFabIDsResult then adds any match as a
            // PlayFab friend.
            AddFriendsPlayfab(string.Empty + friendsInGame[i].id);
         
        }
        FindObjectOfType<PlayFabLoginTestVK>().coutnFriends += count;
     }

 public void GetInviteFriendsList()
  {
    VKRequest request = new VKRequest();
    request.url = "apps.getFriendsList?&extended=1&count=5000&fields=photo_200";
    request.CallBackFunction = CreateFriendsList;
    VkApi.VkApiInstance.Call(request);
  }

  void CreateFriendsList(VKRequest vkRequest)
  {
        if (vkRequest.error!=null)
        {
            FindObjectOfType<GlobalErrorHandler>().Notification.Notify(vkRequest);
            return;
        }
        var dict = Json.Deserialize(vkRequest.response) as Dictionary<string, object>;
        Dictionary<string, object> res = (Dictionary<string, object>)dict["response"];
        var lst = (List<object>)res["items"];

        foreach (var a in lst)
        {
            // Appends to friends, so the loop below creates a row for every entry in the list.
            friends.Add(VKUser.Deserialize(a));

        }
        for(int i =0; i< friends.Count; i++)
        {
            itemScroll it = scrollAdapter.CreateItem();
             // The row travels in CustomData[0] and is cast back here, so each texture lands on
             // the row whose download finished, whatever order the downloads complete in.
             Action<DownloadRequest> finished = delegate (DownloadRequest downloadRequest)
             {
                 itemScroll item =  (itemScroll)downloadRequest.CustomData[0];
                 item.setUpImage(downloadRequest.DownloadResult.texture);
             };

            Debug.Log(friends[i].first_name + " " + friends[i].last_name);
            it.friend = friends[i];

            DownloadRequest request = new DownloadRequest
            {
                url = friends[i].photo_200,
                onFinished = finished,
                CustomData = new object[]
                {
                it
                }
            };
            d.download(request);
         
        }
  }
}
