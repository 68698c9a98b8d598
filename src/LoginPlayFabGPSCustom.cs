using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.UI;

public class LoginPlayFabGPSCustom : MonoBehaviour
{
	/// <summary>
	/// Set in Start, so callers see the most recently started instance.
	/// </summary>
	public static LoginPlayFabGPSCustom instance;

	string DeviceId;

	public GameObject NoInternet, FailLoginGPS, LoginPC, FailLoginPlayfab;

	public GameObject panel;

	public InputField password, nickname;

	/// <summary>
	/// LogOut calls this again to reset the panels and restart sign-in before reloading scene 0.
	/// </summary>
	public void Start () 

		{
		instance = this;
		startInit();
		}


	// ---------------------- НАЧАЛО НОВОЙ ПРОВЕРКИ ИНТЕРНЕТА ----------------------
	// Value to control whether to allow only wifi or OR carrier data networks
	const bool allowCarrierDataNetwork = false;
	// Ping the  Google Public DNS Server Address
	const string pingAddress = "8.8.8.8";

	// How long we are willing to wait before timeout
	const float waitingTime = 2.0f;

	Ping ping;
	float pingStartTime;

	bool internetPossiblyAvailable;
	
		public bool testBulid;

	public void startInit()
	{ 
		// Every failure panel is hidden first so a retry starts from a clean state.
		NoInternet.SetActive(false);
		FailLoginGPS.SetActive(false);
		LoginPC.SetActive(false);
		FailLoginPlayfab.SetActive(false);
		panel.SetActive(true);

		// запуск авторизации
		InternetAvailable(); 
	}

	// ---------------------- КОНЕЦ НОВОЙ ПРОВЕРКИ ИНТЕРНЕТА ----------------------

	void GetAndroidDeviceInfo() // взяться данных с android устройства
	{

		// получения Android ID 
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
		AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
		// Reads the Android ID through JNI; this only works on an Android device.
		DeviceId = secure.CallStatic<string>("getString", contentResolver, "android_id");
	}

	// настройка Google Play Games
	void SetupGooglePlayGames()
	{
		PlayGamesClientConfiguration config = new
		    PlayGamesClientConfiguration.Builder()
		    .AddOauthScope("profile")
			.Build();

		// Config must be initialized before Activate, and both before Authenticate is called.
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
	}

	// авторизация в гугл
	public void LoginGPG()
	{
		// The callback can arrive later than the five-second check below.
		Social.localUser.Authenticate(success =>
		{
			if (success)
			{
				try
				{
					// Set before the PlayFab call so that NotConnectToGPS, firing later, does not
					// show the failure panel.
					loginGPS_success = true;
					FailLoginGPS.SetActive(false);
					UI_Controller.instance.openDialog("Loading", "Подождите...");
					LoginPlayFabGoogle();


				} catch (System.Exception) { 
					loginGPS_success = false;
					FailLoginGPS.SetActive(true);
				}


			}
			else
			{
				FailLoginGPS.SetActive(true);
			}
		});
		// After five seconds the failure panel is shown if sign-in has not succeeded yet, even
		// while Authenticate is still pending.
		Invoke("NotConnectToGPS", 5f);
	}
	bool loginGPS_success;
	bool isLogin;
	void NotConnectToGPS()
	{
		if (loginGPS_success == false) { FailLoginGPS.SetActive(true); }

	}

	public void LogOut()
	{
		FindObjectOfType<SocialController>().VK_LogOut();
		FindObjectOfType<SocialController>().FB_LogOut();

		// Signs out of Google Play Games so the next Start asks the player to sign in again.
		GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

		UI_Controller.instance.closeAllWindows();
		UI_Controller.instance.openMenu(false);

		// The session ends before the reload, so the next login connects anew.
		PlayerData.isLogin = false;
		PhotonNetwork.Disconnect();
		Start();
		SceneManager.LoadScene(0);
	}


	// авторизация в playfab через гугл
	public void LoginPlayFabGoogle()
	{
		// The server auth code is exchanged by PlayFab, which needs the config built in
		// SetupGooglePlayGames.
		GooglePlayGames.PlayGamesPlatform.Instance.GetServerAuthCode((GooglePlayGames.BasicApi.CommonStatusCodes StatusCode, string AuthCode)
			=>
		{

			Debug.LogFormat("StatusCode: {0}", StatusCode);
			// CreateAccount makes a new PlayFab account on the first login with a Google account.
			var request = new LoginWithGoogleAccountRequest
			{
				TitleId = PlayFabSettings.TitleId,
				CreateAccount = true,
				ServerAuthCode = AuthCode,
				InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
				{
					GetUserAccountInfo = true,
					GetUserData = true,
					GetUserInventory = true,
					GetUserVirtualCurrency = true,
					GetTitleData = true
				}
			};

			PlayFabClientAPI.LoginWithGoogleAccount(request, result => {
				// The login panel is hidden only once PlayFab reports success; errors keep it
				// visible.
				panel.SetActive(false);
				AccountManager.instance.loginResult(result);
			}, OnPlayFabError);

		});

	}

	private void OnPlayFabError(PlayFabError error)
	{
		FailLoginPlayfab.SetActive(true);
		Debug.Log(error.GenerateErrorReport());
	}


	// Playfab login через PC
	public void LoginPlayfabPC()
	{
		UI_Controller.instance.openDialog("Loading", "Подождите...");

		// The panel is hidden right away, before the result of the login call is known.
		AccountManager.instance.login(nickname.text, password.text);

		panel.SetActive(false);

	}





	void Update () {

	}

	// функция если нет интернета
	void InternetIsNotAvailable()
	{
		NoInternet.SetActive(true);
		Debug.Log("No Internet :(");
	}

	// если интернет есть
	void InternetAvailable()
	{
		// Test builds skip the Android and Google steps and show the nickname and password form
		// instead.
		if (testBulid == false)
		{
			GetAndroidDeviceInfo(); // получения данных с устройства

			SetupGooglePlayGames(); // создания конфигу для гугла

			LoginGPG(); // авторизация в гугл

		}else
		{
			LoginPC.SetActive(true);
		
		}
	}

	// Функция для проверки интернета
	public void CheckInternet()
	{
		// Проверяем можно ли подключиться в интернету через операторскую сеть
		bool isReachable = false;
		// Mobile data and Wi-Fi both count as reachable; only NotReachable fails.
		switch (Application.internetReachability)
		{
		// Только операторская сеть
		case NetworkReachability.ReachableViaCarrierDataNetwork:
			isReachable = true;
			break;

		// Только Wi-Fi
		case NetworkReachability.ReachableViaLocalAreaNetwork:
			isReachable = true;
			break;

		// Нет доступа к сети
		default:
			isReachable = false;
			break;
		}

		// Если мы не можем подключиться к сети
		if (!isReachable)
		{
			InternetIsNotAvailable();

		}
		else
		{
			// Инициализируем пинг вызоывом функции ping
			ping = new Ping(pingAddress);

			// Устанавливаем время исполнения
			pingStartTime = Time.time;
		}

	}
}
