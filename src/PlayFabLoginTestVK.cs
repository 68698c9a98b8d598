/*
 * Drives the sign-in panels. On start it logs in to PlayFab with a fixed username and password,
 * and on success it swaps the PlayFab panel for the VK panel. Google Play Games sign-in
 * authenticates through Social and then trades a server auth code for a PlayFab login. LogOut
 * signs out through the vk_exmpl and Facebooktest components and then repeats the startup login.
 * Other components add to and subtract from the coutnFriends counter, and Update shows it against
 * three every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PlayFab;
using PlayFab.ClientModels;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;

using PlayFab.Json;

public class PlayFabLoginTestVK : MonoBehaviour
{

    public GameObject panelLoginVK;

    /// <summary>
    /// Filled only by GetAndroidDeviceInfo, from the Android secure android_id setting.
    /// </summary>
    string DeviceId;


    public GameObject btnLoginGPG;
    public GameObject btnLogoutGPG;
    public GameObject panelLoginGPG;

    public GameObject panelLoginPlayfab;
    public InputField login_;
    public InputField password_;

    public Text txcoutn;
    /// <summary>
    /// Written by other components: vk_exmpl adds and subtracts its friend count here, and Update
    /// renders the value.
    /// </summary>
    public int coutnFriends=0;
    
	void Start () {

        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest
        {

            Username = "test_player",
            Password = "PASSWORD_PLACEHOLDER"
           
        }, loginResult, onError, null);

    }
    void loginResult(LoginResult res)
    {
        panelLoginPlayfab.SetActive(false);
        panelLoginVK.SetActive(true);
    }
    void onError(PlayFabError error)
    {

    }



    public void LogOut()
    {
        // Signing out of VK also subtracts its friend count from coutnFriends before Start logs in
        // to PlayFab again.
        FindObjectOfType<vk_exmpl>().LogOut();
        FindObjectOfType<Facebooktest>().LogOut();
        Start();
    }
    public void Login_PlayFab()
    {
        // The server auth code arrives asynchronously, and only inside this callback is it
        // available for the PlayFab request.
        GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode((CommonStatusCodes StatusCode, string AuthCode) =>
        {

            Debug.LogFormat("StatusCode: {0}", StatusCode);
            Debug.LogFormat("AuthCode: {0}", AuthCode);
            Debug.Log("Login to playfab with google.");

            LoginWithGoogleAccountRequest request = new LoginWithGoogleAccountRequest
            {
                TitleId = PlayFabSettings.TitleId,
                CreateAccount = true,
                ServerAuthCode = AuthCode,
            };
            PlayFabClientAPI.LoginWithGoogleAccount(request, result =>
            {
            }, OnPlayFabError);

        });



    }

    void OnPlayFabError(PlayFabError error)
    {
        Debug.Log(error.GenerateErrorReport());
    }

    public void LoginGPG()
    {
        Debug.Log("Social Local User Auth.");
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                
                Debug.Log("Auth was a success!");

                try
                {
                    // The buttons are swapped before the PlayFab call, so they reflect the Google
                    // sign-in even if the PlayFab login later fails and is reported through
                    // OnPlayFabError.
                    btnLoginGPG.SetActive(false);
                    btnLogoutGPG.SetActive(true);
                    Login_PlayFab();
                }
                catch (Exception e)
                {
                    Debug.Log("Error Getting Id Token: " + e.Message);
                }
            }
            else
            {
            }
        } );

    }
    void GetAndroidDeviceInfo()
    {
        var clientJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        var currentActivityObject = clientJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
        var contentResolverObject = currentActivityObject.Call<AndroidJavaObject>("getContentResolver");
        var clientSecureSystemJavaClass = new AndroidJavaClass("android.provider.Settings$Secure");
        DeviceId = clientSecureSystemJavaClass.CallStatic<string>("getString", new object[] { contentResolverObject, "android_id" });
    }
  
    void SetupGooglePlayGames()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
          .AddOauthScope("profile")
          .Build();

        // InitializeInstance runs before Activate so that the platform is built with the
        // profile-scope configuration.
        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();
    }

    private void Update()
    {
        // For example, a coutnFriends value of 2 gives the text 2/3.
        txcoutn.text = string.Empty + coutnFriends + "/3";
    }

    void DeleteUser()
    {
    }
}
 /// <summary>
 /// Pairs a texture with the VK user id it belongs to.
 /// </summary>
 public class VKFriedImageMy
    {
        public Texture2D Img;
        public long VKUserId;
    }
