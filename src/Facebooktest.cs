using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using PlayFab.ClientModels;
using PlayFab;

/// <summary>
/// Handles Facebook SDK start-up, login, linking to the PlayFab account, and importing friends.
/// </summary>
public class Facebooktest : MonoBehaviour
{
    public GameObject btnLogin, btnLogout, btnInvite;
    int count;

    void Awake()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback, OnHideUnity);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    private void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
            // Continue with Facebook SDK
        }
        else
        {
            UnityEngine.Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    private void OnHideUnity(bool isGameShown)
    {
        if (!isGameShown)
        {
            // Pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            // Resume the game - we're getting focus again
            Time.timeScale = 1;
        }
    }

    public void LogOut()
    {
        // count holds the friends this component added to coutnFriends; removing them on logout
        // keeps the shared total correct.
        FindObjectOfType<PlayFabLoginTestVK>().coutnFriends -= count;
        count = 0;
        FB.LogOut();
    }
    
    public void Login()
    {
        // user_friends is required for the friend-list query in GetFriendsListInGame.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

    public void Invite()
    {
        FB.Mobile.AppInvite(new Uri("https://fb.me/12345"), null, null);
    }

private void InviteMobileCallback(AppInviteResult r)
    {
    }
        
    private void AuthCallback(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            // AccessToken class will have session details
            var aToken = AccessToken.CurrentAccessToken;
            // Print current access token's User ID
           Debug.Log(aToken.UserId);
            // Print current access token's granted permissions
            foreach (string perm in aToken.Permissions)
            {
                Debug.Log(perm);
            }

            string accessToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
            // With ForceLink set to true, PlayFab moves the link even if another player account
            // already holds this Facebook ID.
            var request = new LinkFacebookAccountRequest { AccessToken = accessToken, ForceLink = true };
            PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookResult, OnAddFailure, null);
            GetFriendsListInGame();
        }
        else
        {
            Debug.Log("User cancelled login");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame, so the buttons follow login and logout without callbacks.
        btnLogin.SetActive(!FB.IsLoggedIn);
        btnLogout.SetActive(FB.IsLoggedIn);
        btnInvite.SetActive(FB.IsLoggedIn);
    }

    private void LinkFacebookResult(LinkFacebookAccountResult r)
    {
    }

    private void OnAddFailure(PlayFabError r)
    {
    }

    void GetFriendsListInGame()
    {
        // Graph API answers "me/friends" with the friends who also use the app (FQL is gone).
        string query = "/me/friends";
        FB.API(query,
         HttpMethod.GET, GetListOfPlayer);
    }

    void GetListOfPlayer(IGraphResult result)
    {
        // A missing "data" entry throws.
        var friends = result.ResultDictionary["data"] as List<object>;
        List<string> ids = new List<string>();
        // count is rebuilt from this result, one per id, and the same value is later removed by
        // LogOut.
        count = 0;

        for (int i = 0; i < friends.Count; i++)
        {
            count += 1;
            ids.Add(((Dictionary<string, object>)friends[i])["id"].ToString());
        }

        FindObjectOfType<PlayFabLoginTestVK>().coutnFriends += count;
        AddFriend(ids);
    }

    void AddFriend(List<string> ids)
    {
        var request = new GetPlayFabIDsFromFacebookIDsRequest { FacebookIDs = ids };
        PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs(request, GetPlayFabIDsResult, OnAddFailure, null);
    }

    void GetPlayFabIDsResult(GetPlayFabIDsFromFacebookIDsResult r)
    {
        // Sends one AddFriend request per returned pair without waiting for earlier ones to
        // finish.
        foreach (FacebookPlayFabIdPair p in r.Data)
        {
            var request = new AddFriendRequest { FriendPlayFabId = p.PlayFabId };
            PlayFabClientAPI.AddFriend(request, AddFriendResul, OnAddFailure, null);
        }
    }

    private void AddFriendResul(AddFriendResult r)
    {
    }

}
