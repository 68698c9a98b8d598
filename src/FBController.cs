/*
 * Links a Facebook login to a PlayFab account and follows it up with profile and friend requests.
 * Start keeps one persistent instance and initializes the SDK. After a successful login,
 * AuthCallback grants the first-login reward and links the token to PlayFab. It then starts two
 * Graph requests: one fills myName and myPhoto from the profile, and the other turns Facebook
 * friend ids into PlayFab friends. LogOut clears the friend counters and unlinks the PlayFab
 * account. Update copies the SDK's login state into isLogged every frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using PlayFab.ClientModels;
using PlayFab;

using System;


public class FBController : MonoBehaviour {

	public bool isLogged;
	public int countFriendFB;

	/// <summary>
	/// This is set by the first FBController whose Start runs. Any later copy destroys its own
	/// GameObject.
	/// </summary>
	public static FBController instance;

	public UnityEngine.UI.Text myName;
	public UnityEngine.UI.Image myPhoto;
	Texture profileTexture;

	int count = 0;

	// Use this for initialization
	void Start () {
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		} else
		{
			instance = this;
		}
		
		// ActivateApp is called here only if the SDK was already initialized. Otherwise
		// InitCallback calls it once Init has finished.
		if (!FB.IsInitialized) {
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);

		} else {
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}	

		DontDestroyOnLoad(this);
	}
	private void InitCallback ()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event
			FB.ActivateApp();

		} else {
			Debug.Log("Failed to Initialize the Facebook SDK");

		}
	}
	
	/// <summary>
	/// The SDK calls this when its overlay shows or hides the game. Setting timeScale to 0 freezes
	/// time-scaled gameplay until the game is shown again.
	/// </summary>
	private void OnHideUnity (bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void LogOut(){

		// Both counters are reset so the friend count does not persist across accounts.
		count = 0;
		countFriendFB = 0;
		FB.LogOut();
		UnlinkFacebookAccountRequest request = new UnlinkFacebookAccountRequest();
		PlayFabClientAPI.UnlinkFacebookAccount(request, UnlinkFB, OnAddFailure, null);
		
	}

	void UnlinkFB(UnlinkFacebookAccountResult re){

	}

	public void Login () {
		// The user_friends permission is needed for the /me/friends query in GetFriendsListInGame.
		var permissions = new List<string>(){"public_profile", "email", "user_friends"};
		FB.LogInWithReadPermissions(permissions, AuthCallback);
	}

	public void Invite () {
		FB.Mobile.AppInvite(
			new System.Uri("https://fb.me/12345"),
			null,
			null);
	}

	private void InviteMobileCallback(AppInviteResult r){
	
	}

	void AuthCallback (ILoginResult result) {
		if (FB.IsLoggedIn) {
			// AccessToken class will have session details
			var aToken = AccessToken.CurrentAccessToken;
			// Print current access token's User ID


			Debug.Log(aToken.UserId);
			
			// Print current access token's granted permissions
			foreach (string perm in aToken.Permissions) {
				Debug.Log(perm);
			}

			// The fb_reward flag is written on every successful login.
			Dictionary<string, string> updateData = new Dictionary<string, string>();
			updateData.Add("fb_reward", "true");
			AccountManager.instance.updateData(updateData);

			SocialController.instance.rewarderFB.SetActive(false);

			// The 30 GC currency bonus is paid only while fbFTLogin is set. It is cleared first,
			// so a second login pays nothing.
			if(SocialController.instance.fbFTLogin){
				SocialController.instance.fbFTLogin = false;
				AccountManager.instance.addVC(30, "GC");
			}

			string accessToken = AccessToken.CurrentAccessToken.TokenString;
			var request = new LinkFacebookAccountRequest {
				AccessToken = accessToken,
				ForceLink = true
			};
			// ForceLink asks PlayFab to link this Facebook account even if it is already linked to
			// another PlayFab account.
			PlayFabClientAPI.LinkFacebookAccount(request, LinkFacebookResult, OnAddFailure, null);

			// Both Graph requests are asynchronous and independent, so their callbacks can arrive
			// in either order.
			GetPlayerInfo ();
			GetFriendsListInGame ();

		} else {
			Debug.Log("User cancelled login");
		}
	}

	void GetPlayerInfo () {
		var query = "/me?fields=id,name,picture.width(120).height(120)";
		FB.API(query, HttpMethod.GET, GetPlayerInfoCallback);
	}

	void GetPlayerInfoCallback (IGraphResult result) {

		Debug.Log ("GetPlayerInfoCallback");
		if (result.Error != null) {
			Debug.LogError(result.Error);
			return;
		}

		Debug.Log(result.RawResult);

		string firstName;
		// parameters is a IDictionary<string, object>, and there is a convenient TryGetValue<T>(key, out value) method
		if (Utilities.TryGetValue (result.ResultDictionary, "name", out firstName)) {
			myName.text = firstName;
		}

		// The picture URL is read from picture.data.url. If the picture key is absent the URL is
		// null.
		var url = MyDeserializePictureURL(result.ResultDictionary);
		
		// The texture is downloaded on a temporary Coroutiner object. The callback runs only when
		// the download has no error.
		MyLoadImgFromURL(url, pictureTexture =>
		                 {
			if (pictureTexture != null)
			{
				Texture2D t = new Texture2D(200, 200, TextureFormat.RGB24, false);

				profileTexture = pictureTexture;

				// The Texture2D created above is replaced by the downloaded texture, cast to
				// Texture2D.
				t = profileTexture as Texture2D;

				// The sprite covers the whole texture, with its pivot at the bottom-left corner.
				myPhoto.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector2.zero);

			}
		});

	}
	
	private static void MyLoadImgFromURL(string imgURL, System.Action<Texture> callback){
		Coroutiner.StartCoroutine(LoadImgEnumerator(imgURL, callback));
	}
	
	private static string MyDeserializePictureURL(object userObject) {
		var d = userObject as Dictionary<string, object>;
		object pictureObj;
		if (d.TryGetValue("picture", out pictureObj))  {
			// This expects the nested shape {"picture": {"data": {"url": ...}}}.
			var pictureDict = (Dictionary<string, object>) ((Dictionary<string, object>)pictureObj)["data"];
			return (string) pictureDict["url"];
		}
		return null;
	}
	
	private static IEnumerator LoadImgEnumerator(string imgURL, System.Action<Texture> callback){
		WWW www = new WWW(imgURL);
		yield return www;
		
		if (www.error != null) {	
			Debug.LogError(www.error);
			yield break;
		}
		
		callback(www.texture);
	}
	
	/// <summary>
	/// This does the same thing as Coroutiner.StartCoroutine: it creates a fresh host object that
	/// destroys itself after the iterator finishes.
	/// </summary>
	public static Coroutine StartCoroutine(IEnumerator iterationResult){
		GameObject routiner = new GameObject("Coroutiner");
		CoroutinerInstance coroutinerInstance = routiner.AddComponent<CoroutinerInstance>();
		return coroutinerInstance.ProcessWork(iterationResult);
	}

	// Update is called once per frame
	void Update () {
		// isLogged is polled every frame rather than updated in the login and logout callbacks.
		isLogged = FB.IsLoggedIn;
	}

	void LinkFacebookResult (LinkFacebookAccountResult r)
	{

	}

	void OnAddFailure (PlayFabError r) {

	}

	void GetFriendsListInGame () {

		// Graph API answers "me/friends" with the friends who also use the app (FQL is gone).
		var query = "/me/friends";
		
		FB.API(query, HttpMethod.GET, GetListOfPlayer);
	
	}


	void GetListOfPlayer (IGraphResult result) {

		// Counts entries under "data" and sends their ids for lookup; countFriendFB is set after the
		// request is sent.
		List<object> friends = result.ResultDictionary["data"] as List<object>;
		List<string> ids = new List<string>();
		count = 0;
		
		// count ends equal to friends.Count. For example, three entries under data give count 3
		// and three ids.
		for(int i = 0; i< friends.Count; i++){
			count++;
			ids.Add(((Dictionary<string, object>)friends[i])["id"].ToString());
		}

		AddFriend(ids);
		countFriendFB = count;
		
		
	}

	void AddFriend(List<string> ids) {
		
		var request = new GetPlayFabIDsFromFacebookIDsRequest {
			FacebookIDs = ids
		};
		
		PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs (request, GetPlayFabIDsResult, OnAddFailure, null);
		
	}
	void GetPlayFabIDsResult (GetPlayFabIDsFromFacebookIDsResult result) {


		// Only friends that have a PlayFab account appear in result.Data. A separate AddFriend
		// request is sent for each one.
		foreach (FacebookPlayFabIdPair friend in result.Data) {

			var request = new AddFriendRequest {
				FriendPlayFabId = friend.PlayFabId
			};


			PlayFabClientAPI.AddFriend(request, AddFriendResul, OnAddFailure, null);

		}


		
	}
	void AddFriendResul (AddFriendResult r) {
		
		
	}

}
