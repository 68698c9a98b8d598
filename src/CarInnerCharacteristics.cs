/*
 * Holds one car's upgrade levels and its owner's identity, and shares them over Photon. Each level
 * is an int saved per car in FPlayerPrefs under the car name plus a suffix. Level 0 means the base
 * value, and level n reads the matching table at index n - 1. On the local car, or when offline,
 * Start and OnEnable read engine power and top speed from the car controller.
 * SetInnerCharacteristics then sends a buffered RPC, so every client runs
 * SetCarInnerCharacteristicsRPC and shows the same winch, charging module, nameplate and upgrades.
 * GetMaxTank and GetMaxChargingModule turn these levels into capacities for the fuel code.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

[Serializable]
public class Engine {
	public float power;
	public float fuelConsumption;
	public float maxSpeed;
}

public class CarInnerCharacteristics : Photon.MonoBehaviour {

	public Engine baseEngine;
	public float baseTank;
	public GameObject[] protectiveFrames;
	public GameObject winchGo;
	public GameObject chargingModule;
	public float currentChargingModule;
	
	/// <summary>
	/// Level tables: an upgrade at level n reads entry n - 1, so each array needs at least as many
	/// entries as the highest level stored for it.
	/// </summary>
	public float[] trailerLevels;
	public float[] protectionLevels;
	public Engine[] engineLevels;
	public float[] winchLevels;
	public float[] tankLevels;

	public float[] moduleRepairLevels;
	public float[] chargingModuleLevels;

	public string username;
	public string playfabID;
	public string idAvatar;
	public int playerLevel;
	
	public string numberAvto;

	public string[] carChar;

	public UI_Player uiplayer;

	void Start () {
		if (!PhotonNetwork.connected || (PhotonNetwork.connected && photonView && photonView.isMine)) {

			// The cast binds to engineTorque before the division, so this is integer division: a
			// torque of 300 gives 300 / 28 = 10, not 10.71.
			baseEngine.power = (int) GameManager.instance.carSpecifications.rCC_CarControllerV3.engineTorque / 28;
			baseEngine.maxSpeed = GameManager.instance.carSpecifications.rCC_CarControllerV3.maxspeed;
			
			SetInnerCharacteristics();			

			// -100 marks a car with no saved fuel yet. It is seeded with a full tank once, and
			// later saves by the fuel controller are left alone.
			if (FPlayerPrefs.GetFloat(GetComponent<CarSpecifications>().carName + "_currentTank", -100) == -100) {
				FPlayerPrefs.SetFloat(GetComponent<CarSpecifications>().carName + "_currentTank", GameManager.instance.carInnerCharacteristics.GetMaxTank());
			}
		}

	}
	
	private void OnEnable () {
		if (!PhotonNetwork.connected || (PhotonNetwork.connected && photonView && photonView.isMine)) {
			GameManager.instance.carSpecifications.SetRCC_CarControllerV3();
			baseEngine.power = (int) GameManager.instance.carSpecifications.rCC_CarControllerV3.engineTorque / 28;
			baseEngine.maxSpeed = GameManager.instance.carSpecifications.rCC_CarControllerV3.maxspeed;
			
			SetInnerCharacteristics();

			if (GameManager.instance.isMainMenu) {
				float currentTank = FPlayerPrefs.GetFloat(GetComponent<CarSpecifications>().carName + "_currentTank", -10000);
				if (currentTank == -10000) {
					currentTank = GameManager.instance.carInnerCharacteristics.GetMaxTank();
				}
			}
		}
	}
	
	public void SetInnerCharacteristics() {
		// The garage scene broadcasts nothing, and offline play sends nothing either. Only the
		// owning view sends, so each car's data comes from its own player.
		if(SceneManager.GetActiveScene().name == "Garage")
			return;
		
		if (PhotonNetwork.connected) {
			if (photonView.isMine) {					
				
				// AllBuffered keeps the call on the server, so players who join later still
				// receive it. The argument order must match the RPC's parameter list exactly.
				photonView.RPC("SetCarInnerCharacteristicsRPC",PhotonTargets.AllBuffered,Winch, ChargingModule, Protection, PlayerData.username, PlayerData.PlayFabId, PlayerData.avatar, PlayerData.level(), PlayerData.numberAvto, PlayerData.getCarByName(GetComponent<CarUpgrade>().carName).carCharacter);		
			}
			
		}
		

	}
	
	/// <summary>
	/// Trailer defaults to level 1, while the other levels default to 0. Setters write straight to
	/// FPlayerPrefs, so changes persist per car name.
	/// </summary>
	public int Trailer {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_Trailer", 1);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_Trailer",value);
		}
	}
	
	public int Protection {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_Protection", 0);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_Protection",value);
		}
	}
	
	public int Engine {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_Engine", 0);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_Engine",value);
		}
	}
	
	public int Winch {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_Winch", 0);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_Winch",value);
		}
	}
	
	public int Tank {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_Tank", 0);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_Tank",value);
		}
	}

	public int RepairModule {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_ModuleRepair", 0);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_ModuleRepair",value);
		}
	}

	public int ChargingModule {
		get {
			return FPlayerPrefs.GetInt(GetComponent<CarSpecifications>().carName + "_ChargingModule", 0);
		}
		set {
			FPlayerPrefs.SetInt(GetComponent<CarSpecifications>().carName + "_ChargingModule",value);
		}
	}
	
	[PunRPC]
	public void SetCarInnerCharacteristicsRPC(int _Winch, int _ChargingModule, int _Protection, string username_, string playfabID_, string idAvatar_, int playerLevel_, string numberAvto_ , string[] carChar_) {
		username = username_;
		playfabID = playfabID_;
		idAvatar = idAvatar_;
		playerLevel = playerLevel_;
		
		numberAvto = numberAvto_;

		// Compares against the local account, so on each client only the local player's own car
		// hides its nameplate.
		if(playfabID == PlayerData.PlayFabId){
			uiplayer.gameObject.SetActive(false);
		}
		else{
			uiplayer.gameObject.SetActive(true);
			uiplayer.setup(idAvatar, username);
		}


		carChar 		= carChar_;
		GetComponent<CarUpgrade>().setup(carChar);
		
		// Any nonzero level shows the object, and the exact level is not used here. A null winchGo
		// or chargingModule is skipped.
		if (winchGo != null) {
			if (_Winch != 0) {
				winchGo.SetActive(true);
			}
			else {
				winchGo.SetActive(false);
			}
		}


		//Зарядная станция
		if (chargingModule != null) {
			if (_ChargingModule != 0) {
				chargingModule.SetActive(true);
			}
			else {
				chargingModule.SetActive(false);
			}
		}

		if(SceneManager.GetActiveScene().name != "Garage"){
			UI_Chat.instance.updatePlayers();
		}
		
	}

	
	
	/// <summary>
	/// Example: baseTank 40, tankLevels {20, 40} and Tank 2 give 40 + 40 = 80. The level check and
	/// the tables come from the GameManager's car, while the index comes from this object's Tank.
	/// </summary>
	public float GetMaxTank() {
		if (GameManager.instance.carInnerCharacteristics.Tank == 0) {
			return GameManager.instance.carInnerCharacteristics.baseTank;
			
		}
		else {
			return GameManager.instance.carInnerCharacteristics.tankLevels[GetComponent<CarInnerCharacteristics>().Tank - 1] + GameManager.instance.carInnerCharacteristics.baseTank;
		}
		
	}

	/// <summary>
	/// Level 0 means no module and a capacity of 0. Level n returns chargingModuleLevels[n - 1]
	/// with no base added.
	/// </summary>
	public float GetMaxChargingModule() {
		if (GameManager.instance.carInnerCharacteristics.ChargingModule == 0) {
			return 0f;			
		}
		else {
			return GameManager.instance.carInnerCharacteristics.chargingModuleLevels[GetComponent<CarInnerCharacteristics>().ChargingModule - 1];
		}		
	}

	/// <summary>
	/// The stored charge is a float under its own key, separate from the int level in
	/// ChargingModule.
	/// </summary>
	public float CurrentChargingModule {
		get {
			return FPlayerPrefs.GetFloat(GetComponent<CarSpecifications>().carName + "_CurrentChargingModule_", 0f);
		}
		set {
			FPlayerPrefs.SetFloat(GetComponent<CarSpecifications>().carName + "_CurrentChargingModule_",value);
		}
	}
	
	
	

}
