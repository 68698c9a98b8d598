/*
 * Drives the in-match help panel for the local car, which each method finds by the "Player" tag.
 * The player can ask others for a tow, fuel or repair through buffered Photon RPCs, and can cancel
 * those requests. They can help another player whose ID and open needs are held in the toPlayer
 * fields. They can also buy a trip back to base, fuel or repair for 1000 or 3000 of
 * PlayerData.money, or get the same through a rewarded ad. The static instance is only set in
 * Start.
 */
using UnityEngine;

public class HelpMenu : MonoBehaviour {
    /// <summary>
    /// Stays null until this object's Start has run, so other scripts can't reach the menu before
    /// then.
    /// </summary>
    public static HelpMenu instance;

    [SerializeField] public GameObject helpMenuUI;

	//HelpManager
	[SerializeField] public GameObject gasButtonRequest;
	[SerializeField] public GameObject repairButtonRequest;
	[SerializeField] public GameObject towButtonRequest;

	//PlayerHud
	[SerializeField] public GameObject fuelButtonHelp;
	[SerializeField] public GameObject repairButtonHelp;
	[SerializeField] public GameObject towButtonHelp;

	//cancel
	public GameObject cancelTowingButton;
	public GameObject cancelFuelingButton;
	public GameObject cancelRepearButton;

	public GameObject unhookButton;

	public GameObject helpRequire;
    public GameObject helpToPlayer;

    [SerializeField] public Transform respawn;
	
	public GameObject btn_FuelStantion;
	public GameObject btn_RepairStantion;

	/// <summary>
	/// Update shows these buttons only while an ad is ready.
	/// </summary>
	public GameObject[] adsHelpBtn;

	private void Start()
    {
        
        instance = this;
    }

    /// <summary>
    /// 1 means tow, 2 fuel and 3 repair, as clickHelpToPlayer reads it; other values do nothing.
    /// </summary>
    public int helpToPlayerType;
    public string toPlayerPlayfabID;
    public bool toPlayer_needTow;
    public bool toPlayer_needFuel;
    public bool toPlayer_needRepair;

    public bool isHook = false;
	private void Update()
	{
		// Without an AdsManager the ad buttons keep whatever state they had.
		if (AdsManager.instance)
		{
			foreach(GameObject button in adsHelpBtn)
			{
				button.SetActive(AdsManager.instance.adsReady);
			}
		}
	}

	/// <summary>
	/// Each request button is hidden when the car already has that need flagged, so a need can't be
	/// requested twice. The car tagged "Player" must have a HelpManager.
	/// </summary>
	public void ShowHelpMenu()
    {
        helpMenuUI.SetActive(true);
        var helpManager = GameObject.FindGameObjectWithTag("Player").GetComponent<HelpManager>();
        if (helpManager.needFuel)
        {
            gasButtonRequest.SetActive(false);
        }
        else
        {
            gasButtonRequest.SetActive(true);
        }
        if (helpManager.needRepair)
        {
            repairButtonRequest.SetActive(false);
        }
        else
        {
            repairButtonRequest.SetActive(true);
        }
        if (helpManager.needTow)
        {
            towButtonRequest.SetActive(false);
        }
        else
        {
            towButtonRequest.SetActive(true);
        }
    }

    public void CloseHelpMenu()
    {
        helpMenuUI.SetActive(false);
    }

    public void TowingRequest()
    {
        cancelTowingButton.SetActive(true);
        towButtonRequest.SetActive(false);
        // AllBuffered sends the request to every player and keeps it for players who join later;
        // each cancel is sent the same way.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("NeedTowHelpRPC", PhotonTargets.AllBuffered);
        CloseHelpMenu();

        GoogleAnalyticsV3.instance.LogEvent("service", "sos", "winch", 1);
    }

    //нужна помощь отправляем
    public void FuelRequest()
    {
        gasButtonRequest.SetActive(false);
        cancelFuelingButton.SetActive(true);
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("NeedGasHelpRPC", PhotonTargets.AllBuffered);
        CloseHelpMenu();

        GoogleAnalyticsV3.instance.LogEvent("service", "sos", "refuel", 1);
    }

    public void RepairRequest()
    {
        repairButtonRequest.SetActive(false);
        cancelRepearButton.SetActive(true);
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("NeedRepairHelpRPC", PhotonTargets.AllBuffered);
        CloseHelpMenu();

        GoogleAnalyticsV3.instance.LogEvent("service", "sos", "repairs", 1);
    }

    //нужно помогать
    public void clickHelpToPlayer()
    {
        // The analytics event below is logged even when the type matches no case.
        switch (helpToPlayerType)
        {
            case 1:
                TowingHelp();
                break;
            case 2:
                FuelHelp();
                break;
            case 3:
                RepairHelp();
                break;
        }

        

        GoogleAnalyticsV3.instance.LogEvent("service", "sos", "help", 1);
	}

    public void TowingHelp()
    {
        // Tows the other player, identified by the PlayFab ID set in toPlayerPlayfabID before this
        // is called, behind our car.
        GameObject.FindGameObjectWithTag("Player").GetComponent<Towing>().towToPlayer(toPlayerPlayfabID, PlayerData.PlayFabId);
        // Once towing starts, the help button gives way to the unhook button.
        towButtonHelp.SetActive(false);
        unhookButton.SetActive(true);

        toPlayer_needTow = false;
        // The help prompt stays shown while the other player still has another need; if they
        // needed a tow and fuel, it stays up for the fuel after towing.
        helpToPlayer.SetActive(toPlayer_needFuel || toPlayer_needRepair);
    }

    public void FuelHelp()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<FuelController2>().addFuelToPlayer(toPlayerPlayfabID);
        // Adds 1 to the seventh counter; RepairHelp adds 1 to the eighth instead.
        PlayerData.updateStat(0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0);

        toPlayer_needFuel = false;
        helpToPlayer.SetActive(toPlayer_needTow || toPlayer_needRepair);
    }

    public void RepairHelp()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>().addRepairToPlayer(toPlayerPlayfabID);
        PlayerData.updateStat(0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0);

        toPlayer_needRepair = false;
        helpToPlayer.SetActive(toPlayer_needFuel || toPlayer_needTow);
	}
	//отмена запросов
	public void CancelTowingRequest()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("CancelTowingRequestRPC", PhotonTargets.AllBuffered);
        // Cancelling a tow also hides the unhook button.
        unhookButton.SetActive(false);
        cancelTowingButton.SetActive(false);
        CloseHelpMenu();
    }

    public void CancelFuelingRequest()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("CancelFuelingRequestRPC", PhotonTargets.AllBuffered);
        cancelFuelingButton.SetActive(false);
        CloseHelpMenu();
    }

    public void CancelRepairRequest()
    {
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("CancelRepairRequestRPC", PhotonTargets.AllBuffered);
        cancelRepearButton.SetActive(false);
        CloseHelpMenu();
    }

    public void Unhook()
    {
        isHook = false;
        // The RPC carries both this player's ID and the towed player's ID, which TowingHelp set.
        GameObject.FindGameObjectWithTag("Player").GetComponent<PhotonView>().RPC("UnhookRPC", PhotonTargets.AllBuffered, PlayerData.PlayFabId, toPlayerPlayfabID);
    }

	/// <summary>
	/// Costs 1000. With less money, the money dialog asks for the shortfall; 650 asks for 350. The
	/// car is moved to the spawn point child picked by PlayerData.numPosInGame, with kinematic on
	/// during the move.
	/// </summary>
	public void returnToBase()
    {        
        if(PlayerData.money >= 1000)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			player.GetComponent<Rigidbody>().isKinematic = true;
			player.transform.position = RCC_PhotonDemo.instance.spawnPoint.GetChild(PlayerData.numPosInGame).position;
			player.GetComponent<Rigidbody>().isKinematic = false;

			AccountManager.instance.subVC(1000, "SC");

			helpMenuUI.SetActive(false);

			UI_SOS_Check.instance.isTimer = true;
			UI_SOS_Check.instance.sos_plashka.SetActive(false);

			UI_Level.instance.phone.SetActive(false);

			// Invoked by name, so renaming disableWindows silently stops the windows from closing.
			Invoke("disableWindows", .1f);

			GoogleAnalyticsV3.instance.LogEvent("service", "base", "stantion", 1);
		}
		else
		{
			// The same shortfall rule applies to each paid service below, using its own price.
			UI_Controller.instance.openDialogMoney(1000 - PlayerData.money, "SC");
		}
    }

	public void click_FuelStantion()
    {
		if (PlayerData.money >= 1000)
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<FuelController2>().addFuelToPlayer(PlayerData.PlayFabId);
			AccountManager.instance.subVC(1000, "SC");

			helpMenuUI.SetActive(false);

			GoogleAnalyticsV3.instance.LogEvent("service", "refuel", "stantion", 1);
		}
		else
		{
			UI_Controller.instance.openDialogMoney(1000 - PlayerData.money, "SC");
		}
	}

	public void click_RepairStantion()
    {
		if (PlayerData.money >= 1000)
		{
				GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>().addRepairToPlayer(PlayerData.PlayFabId);

				AccountManager.instance.subVC(1000, "SC");

				helpMenuUI.SetActive(false);

				GoogleAnalyticsV3.instance.LogEvent("service", "repairs", "stantion", 1);
		}
		else
		{
			UI_Controller.instance.openDialogMoney(1000 - PlayerData.money, "SC");
		}
	}

	/// <summary>
	/// Same as click_FuelStantion at a price of 3000; the analytics event is the same as the 1000
	/// one.
	/// </summary>
	public void click_FuelStantion3000()
	{
		if (PlayerData.money >= 3000)
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<FuelController2>().addFuelToPlayer(PlayerData.PlayFabId);
			AccountManager.instance.subVC(3000, "SC");

			helpMenuUI.SetActive(false);

			GoogleAnalyticsV3.instance.LogEvent("service", "refuel", "stantion", 1);
		}
		else
		{
			UI_Controller.instance.openDialogMoney(3000 - PlayerData.money, "SC");
		}
	}

	public void click_RepairStantion3000()
	{
		if (PlayerData.money >= 3000)
		{
			GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>().addRepairToPlayer(PlayerData.PlayFabId);

			AccountManager.instance.subVC(3000, "SC");

			helpMenuUI.SetActive(false);
			GoogleAnalyticsV3.instance.LogEvent("service", "repairs", "stantion", 1);
		}
		else
		{
			UI_Controller.instance.openDialogMoney(3000 - PlayerData.money, "SC");
		}
	}

	public void returToBaseAds()
	{
		// Each handler unsubscribes itself when the reward fires, and is taken off before it is
		// added, so taps again after an ad that never finished still pay once.
		AdsManager.instance.AdsFinished -= ToBaseAds;
		AdsManager.instance.AdsFinished += ToBaseAds;
		AdsManager.instance.ShowRewardedAd();
		GoogleAnalyticsV3.instance.LogEvent("service", "base", "ads", 1);
	}
	public void click_FuelStationAds()
	{
		AdsManager.instance.AdsFinished -= FuelAds;
		AdsManager.instance.AdsFinished += FuelAds;
		AdsManager.instance.ShowRewardedAd();
	}
	public void click_RepairStantionAds()
	{
		AdsManager.instance.AdsFinished -= RepaireAds;
		AdsManager.instance.AdsFinished += RepaireAds;
		AdsManager.instance.ShowRewardedAd();
	}
	/// <summary>
	/// Same move as returnToBase, with no charge and no analytics event. It first unsubscribes, so
	/// one finished ad pays out once.
	/// </summary>
	public void ToBaseAds()
	{
		AdsManager.instance.AdsFinished -= ToBaseAds;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		player.GetComponent<Rigidbody>().isKinematic = true;
		player.transform.position = RCC_PhotonDemo.instance.spawnPoint.GetChild(PlayerData.numPosInGame).position;
		player.GetComponent<Rigidbody>().isKinematic = false;

		helpMenuUI.SetActive(false);

		UI_SOS_Check.instance.isTimer = true;
		UI_SOS_Check.instance.sos_plashka.SetActive(false);

		UI_Level.instance.phone.SetActive(false);

		Invoke("disableWindows", .1f);
	}
	void disableWindows()
	{
		UI_Controller.instance.closeAllWindows();
	}
	/// <summary>
	/// Grants fuel, then removes itself from AdsFinished so a later ad doesn't grant fuel again.
	/// </summary>
	public void FuelAds()
	{
		GameObject.FindGameObjectWithTag("Player").GetComponent<FuelController2>().addFuelToPlayer(PlayerData.PlayFabId);
		helpMenuUI.SetActive(false);
		AdsManager.instance.AdsFinished -= FuelAds;
		GoogleAnalyticsV3.instance.LogEvent("service", "refuel", "ads", 1);
	}
	public void RepaireAds()
	{
		GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>().addRepairToPlayer(PlayerData.PlayFabId);
		helpMenuUI.SetActive(false);
		AdsManager.instance.AdsFinished -= RepaireAds;
		GoogleAnalyticsV3.instance.LogEvent("service", "repairs", "ads", 1);
	}
}
