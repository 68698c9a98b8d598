/*
 * Burns fuel for the locally owned car according to distance driven and keeps the HUD fuel and
 * charge bars in step. Start loads the saved tank and derives a distance-per-unit figure from the
 * engine level. Update subtracts one unit each time enough distance accumulates and cuts top speed
 * when the tank runs dry. OnDisable saves the tank under the same key CarInnerCharacteristics
 * seeds. Photon serialization copies the tank values to other clients, and ChargingOtherCar reads
 * them on the car it refuels before sending fuel by RPC.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Random=UnityEngine.Random;

public class FuelController : Photon.MonoBehaviour {
	
	private Vector3 oldPos;
	private Vector3 currentPos;
	
	public float kilometersPerLiter;

	private float distanceTravelled;

	private CarCharacteristicsUI carCharacteristicsUI;

	public float currentTank;
	public float maxTank;	

	private float maxSpeed;	

	private bool emptyTank;

	public int fuelConsumption;
	
	private bool isMine;
	[HideInInspector]
	public float currentChargingModule;

	void Start () {
		// Offline play, remote cars and scenes without a HUD return early and leave isMine false,
		// so OnDisable saves nothing for them.
		if (!PhotonNetwork.connected || (PhotonNetwork.connected && !photonView.isMine) || (!photonView && PhotonNetwork.connected && !photonView.isMine)) {			
			return;
		}

		if (!GameObject.FindGameObjectWithTag("HUD")) {
			return;
		}
		
		isMine = true;
		
		carCharacteristicsUI = GameObject.FindGameObjectWithTag("HUD").GetComponent<CarCharacteristicsUI>();

		currentChargingModule = GameManager.instance.carInnerCharacteristics.CurrentChargingModule;
		// Bar widths are 240 times the fill fraction: 15 of 60 units gives a width of 60.
		carCharacteristicsUI.сhargingModuleIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(240 * (currentChargingModule / GameManager.instance.carInnerCharacteristics.GetMaxChargingModule()), carCharacteristicsUI.сhargingModuleIndicator.GetComponent<RectTransform>().sizeDelta.y);

		// Stores the controller's speed before any fuel cut, so TankUp can restore it.
		maxSpeed = GetComponentInParent<RCC_CarControllerV3>().maxspeed;
		
		oldPos = transform.position;

		GetTank();

		if (currentTank > 0) {
			GetComponentInParent<RCC_CarControllerV3>().maxspeed = maxSpeed;
		}
		else {
			GetComponentInParent<RCC_CarControllerV3>().maxspeed = maxSpeed;
		}

		if (GetComponent<CarInnerCharacteristics>().Engine == 0) {
			// Consumption is per 100 distance units, so a consumption of 8 gives 100 / 8 = 12.5.
			// Engine level n uses engineLevels[n - 1].
			kilometersPerLiter = 100.0f/GetComponent<CarInnerCharacteristics>().baseEngine.fuelConsumption;
		}
		else {
			kilometersPerLiter = 100.0f/GetComponent<CarInnerCharacteristics>().engineLevels[GameManager.instance.carInnerCharacteristics.Engine - 1].fuelConsumption;
		}
	}
	
	void Update () {

		if (!PhotonNetwork.connected || (PhotonNetwork.connected && !photonView.isMine || (!photonView && PhotonNetwork.connected && !photonView.isMine || !carCharacteristicsUI))) {
			return;
		}
				
		currentPos = transform.position;
		
		
		if (currentPos != oldPos) {
			distanceTravelled += Vector3.Distance(oldPos, currentPos);
			oldPos = currentPos;
			
			// Example: fuelConsumption 2 and kilometersPerLiter 12.5 drop one unit every 25 units
			// driven. The counter resets to 0, so any overshoot past 25 is discarded rather than
			// carried over.
			if (distanceTravelled >= fuelConsumption*kilometersPerLiter) {
				if (!emptyTank) {
					currentTank--;
					carCharacteristicsUI.fuelIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(240 * (currentTank / maxTank), carCharacteristicsUI.fuelIndicator.GetComponent<RectTransform>().sizeDelta.y);
				}
				
				distanceTravelled = 0;
			}
		}
		
		// emptyTank makes the 5% speed cut happen once. The distance counter keeps resetting while
		// the tank is empty, but no further fuel is taken.
		if (currentTank <= 0 && !emptyTank) {

			Debug.LogError("FuelController update");
			GetComponentInParent<RCC_CarControllerV3>().maxspeed = maxSpeed * 0.05f;
			emptyTank = true;
		}

		if (Input.GetKeyDown (KeyCode.F)) {
			TankUp();
		}
	}
	
	private void OnDisable () {
		if (isMine) {
			// Clamps to 0 so this save never stores a negative tank.
			if(currentTank < 0){
				currentTank = 0;
			}

			FPlayerPrefs.SetFloat(GetComponent<CarSpecifications>().carName + "_currentTank", currentTank);
		}
	}
	
	public void TankUp () {

		GetComponentInParent<RCC_CarControllerV3>().maxspeed = maxSpeed;
			
		if (GetComponent<CarInnerCharacteristics>().Tank == 0) {
			maxTank = GameManager.instance.carInnerCharacteristics.baseTank;

		}
		else {
			maxTank = GetComponent<CarInnerCharacteristics>().tankLevels[GetComponent<CarInnerCharacteristics>().Tank - 1] + GetComponent<CarInnerCharacteristics>().baseTank;

		}
		currentTank = maxTank;

		emptyTank = false;

		carCharacteristicsUI.fuelIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(240, carCharacteristicsUI.fuelIndicator.GetComponent<RectTransform>().sizeDelta.y);
	}
	
	private void GetTank () {
		if (GetComponent<CarInnerCharacteristics>().Tank == 0) {
			maxTank = GameManager.instance.carInnerCharacteristics.baseTank;

		}
		else {
			maxTank = GetComponent<CarInnerCharacteristics>().tankLevels[GetComponent<CarInnerCharacteristics>().Tank - 1] + GetComponent<CarInnerCharacteristics>().baseTank;

		}
		
		// Reads the tank that CarInnerCharacteristics seeded or OnDisable saved; -100 is only the
		// fallback when no key exists.
		currentTank = FPlayerPrefs.GetFloat(GetComponent<CarSpecifications>().carName + "_currentTank", -100);
		carCharacteristicsUI.fuelIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(240 * (currentTank / maxTank), carCharacteristicsUI.fuelIndicator.GetComponent<RectTransform>().sizeDelta.y);		
	}
	
	private void OnPhotonSerializeView (PhotonStream stream, PhotonMessageInfo info) {
		// The owner writes and other clients read, in this order, so remote copies of currentTank
		// and maxTank track the owner.
		stream.Serialize(ref currentTank);	
		stream.Serialize(ref maxTank);
	}	
	
	public void ChargingOtherCar () {

		if(GameManager.instance.carInnerCharacteristics.CurrentChargingModule == 0){
			return;
		}

		GameObject otherCar = GetComponentInChildren<FuelingRepairDetector>().connectedBody;

		// The amount sent is the smaller of this car's stored charge and the other car's free
		// space. Example: a charge of 30 with the other tank at 50 of 60 sends 10 and leaves 20.
		// At 20 of 60 the free space is 40, so all 30 are sent and the charge drops to 0.
		if((otherCar.GetComponent<FuelController>().maxTank - otherCar.GetComponent<FuelController>().currentTank) > GameManager.instance.carInnerCharacteristics.CurrentChargingModule){
			otherCar.GetComponent<PhotonView>().RPC("FillChargingModuleRPC",PhotonTargets.All,GameManager.instance.carInnerCharacteristics.CurrentChargingModule);
			GameManager.instance.carInnerCharacteristics.CurrentChargingModule = 0;
		}
		else{
			GameManager.instance.carInnerCharacteristics.CurrentChargingModule = GameManager.instance.carInnerCharacteristics.CurrentChargingModule - (otherCar.GetComponent<FuelController>().maxTank - otherCar.GetComponent<FuelController>().currentTank);
			otherCar.GetComponent<PhotonView>().RPC("FillChargingModuleRPC",PhotonTargets.All,(otherCar.GetComponent<FuelController>().maxTank - otherCar.GetComponent<FuelController>().currentTank));
		}

		carCharacteristicsUI.сhargingModuleIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(240 * (GameManager.instance.carInnerCharacteristics.CurrentChargingModule / GameManager.instance.carInnerCharacteristics.GetMaxChargingModule()), carCharacteristicsUI.сhargingModuleIndicator.GetComponent<RectTransform>().sizeDelta.y);

		currentChargingModule = GameManager.instance.carInnerCharacteristics.CurrentChargingModule;		
	}

	[PunRPC]
	public void FillChargingModuleRPC (float fuelCount) {
		// Runs on every client, but only the owner writes the new fuel to FPlayerPrefs and reloads
		// it through GetTank, which reads that write back. Every copy clears needFuel.
		if (photonView.isMine ) {
			FPlayerPrefs.SetFloat(GetComponent<CarSpecifications>().carName + "_currentTank", currentTank + fuelCount);
			GetComponent<FuelController>().GetTank();		
			GetComponent<HelpManager>().needFuel = false;
			GetComponent<HelpManager>().gasIcon.SetActive(false);
			FindObjectOfType<HelpMenu>().CancelFuelingRequest();
		}
		GetComponent<HelpManager>().needFuel = false;
	}


}
