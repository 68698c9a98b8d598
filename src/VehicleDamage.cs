/*
 * Tracks a car's health, applies damage from hits, collisions and direct calls, and mirrors it
 * across Photon clients. Damaged lowers currentHealth, swaps to the crash body below 50% and
 * destroys the car below 5%, broadcasting both by RPC when connected. SetHealth then updates the
 * derby bar and the repair-station markers for the owner. Health is saved per car in FPlayerPrefs
 * and reloaded with the parts by SetVehicleHealth. Repair restores full health, parts, speed and
 * body, either directly or, across all clients, for a car picked by account id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Timers;
using UnityEngine.SceneManagement;

public class VehicleDamage : Photon.MonoBehaviour
{
	
	public List<DetachablePart> detachableParts;
	public int vehicleHealth;
	
	public int currentHealth;
	public float percent;
	
	/// <summary>
    /// здоровье при отсутствии перков
    /// </summary>
	public int baseVehicleHealth;
	
	public GameObject smoke;
	public float maxSpeed;

	public float hitForceK = 1500f;

	
	/// <summary>
	/// kuzovNormal is shown while the car is intact, and kuzovCrash once health falls under 50% or
	/// the car explodes in viewBang.
	/// </summary>
	public GameObject kuzovNormal;
	public GameObject kuzovCrash;

	private CarCharacteristicsUI carCharacteristicsUI;

	private bool isMine;

	public FuelController2 fuelController;
	public CarUpgrade carUpgrade;
	public CarInnerCharacteristics carInner;

	public GameObject parentForDestroyObject;

	public GameObject health;
	private RCC_CarControllerV3 carController;

	public string fromPlayer = "";

	public 		GameObject bangEffect;
	
	void Start () {

		parentForDestroyObject = new GameObject();
		parentForDestroyObject.name = "DestroyObject_" + carInner.playfabID;


		// Only the owned car with a HUD sets isMine, so OnDisable saves health only for it. Help
		// stations are gathered for SetHealth's map markers, but not in the garage.
		if (PhotonNetwork.connected && photonView && photonView.isMine && GameObject.FindGameObjectWithTag("HUD")) {
			
			isMine = true;
			maxSpeed = GetComponentInParent<RCC_CarControllerV3>().maxspeed;

			if(SceneManager.GetActiveScene().name != "Garage"){
				carCharacteristicsUI = GameObject.FindGameObjectWithTag("HUD").GetComponent<CarCharacteristicsUI>();				
				stantions = FindObjectsOfType<HelpStantion>();	
			}

		}

		Invoke("initOtherPlayer", 3);
		if(SceneManager.GetActiveScene().name == "derbi"){
			// The bang effect is created only in the derby scene, and viewBang relies on it.
			bangEffect = Instantiate(Resources.Load("Other/BangEffect")) as GameObject;

			bangEffect.transform.parent = transform;
			bangEffect.transform.localPosition = Vector3.zero;
			bangEffect.SetActive(false);
		}	
	}

	private void initOtherPlayer(){
		if(!photonView.isMine){
			GetComponent<Rigidbody>().isKinematic = false;
		}
	}
	
	private void OnEnable () {
		UpdateGarageRepairTimer();
	}

	
	public void hitPlayer (float force, Vector3 hitPos) { 
		if(SceneManager.GetActiveScene().name != "football"){
			// Damage is the force times 10, rounded, so a force of 2.35 gives 24. Football skips
			// the damage, but the push still applies within a 10-unit radius.
			VehicleDamaged(Mathf.RoundToInt(force * 10));
		}	
		GetComponent<Rigidbody>().AddExplosionForce(force * hitForceK, hitPos, 10f);
	}

	// Unity hands a crash to the car's rigidbody; the part whose collider was hit judges the damage
	// (none in football, as hitPlayer).
	void OnCollisionEnter(Collision col) {
		DetachablePart part = col.contacts[0].thisCollider.GetComponent<DetachablePart>();
		if (part && SceneManager.GetActiveScene().name != "football") {
			part.TakeDamage(col);
		}
	}

	public void TakeDamageRemote(string playerID, int Damage_){
		// Only a car whose GameObject name equals playerID takes the damage.
		if(name == playerID){
			VehicleDamaged(Damage_);
		}

	}

	// Метод, вызывающийся при загрузки для прогресса бара в гараже и здоровья при катании.
	public void SetVehicleHealth(bool isRepair = false,bool isNeedResetHP = true) {
		// A car at 0 health returns here, which is why Repair sets full health before calling
		// this.
		if (currentHealth == 0 || vehicleHealth == 0) {
			return;
		}

		if (!PhotonNetwork.connected || (PhotonNetwork.connected && photonView.isMine)) {
			if (!isRepair) {
				// -100000 marks a car with no saved health, which starts full. With isNeedResetHP
				// false, the in-memory health is kept.
				if(FPlayerPrefs.GetInt(GetComponent<CarUpgrade>().carName + "_currentHealth_", -100000) == -100000 && isNeedResetHP){
					currentHealth = vehicleHealth;
				}
				else if(isNeedResetHP){
					currentHealth = FPlayerPrefs.GetInt(GetComponent<CarUpgrade>().carName + "_currentHealth_",0);
				}

				// Детали загружают своё сохранённое здоровье и показывают его (целая, повреждена, оторвана).
				if(isNeedResetHP){
					foreach (var item in detachableParts){
						item.SetDetachablePartHealth();
						item.SetDetachPart();
					}
				}

				// Integer percent: 49 of 1000 gives 4900 / 1000 = 4, which is under 5, so the car
				// is destroyed. The local call runs first, and the broadcast copy on this client
				// then returns at the isDestroy check.
				if (currentHealth * 100 / vehicleHealth < 5) {
					VehicleDestroyedRPC();
					if (PhotonNetwork.connected && photonView.isMine) {
						photonView.RPC("VehicleDestroyedRPC",PhotonTargets.All);
					}
				}
			}
			else {
				FPlayerPrefs.SetInt(GetComponent<CarUpgrade>().carName + "_currentHealth_",vehicleHealth);
				currentHealth = vehicleHealth;
			}
		}

		UpdateGarageRepairTimer();


		SetHealth();
	}

	private void OnDisable () {
		if (isMine) {
			Debug.Log("При выходе сохраняем общее здоровье авто currentHealth: " +currentHealth);
			FPlayerPrefs.SetInt(GetComponent<CarUpgrade>().carName + "_currentHealth_", currentHealth);

			// Sets timers 1 and 2 for this car from the menu's repair and fuel minutes.
			UI_CarTimer.instance.setTimer(GetComponent<CarUpgrade>().carName, 1, MenuAvto_UI.instance.repairMinutes);
			UI_CarTimer.instance.setTimer(GetComponent<CarUpgrade>().carName, 2, MenuAvto_UI.instance.fuelMinutes);
		}
	}

	void UpdateGarageRepairTimer(){
		if(FindObjectOfType<GarageRepair>()){
			if(currentHealth < vehicleHealth){
				FindObjectOfType<GarageRepair>().timerParentGo.SetActive(true);
				FindObjectOfType<GarageRepair>().StartTimer();	
			}
			else{
				FindObjectOfType<GarageRepair>().timerParentGo.SetActive(false);	
			}
		}
	}
	
	public void VehicleDamaged(int Damage) {
		Damaged(Damage);
	}

	/// <summary>
	/// Besides the car's own health, the damage is split evenly across parts with integer division,
	/// so 90 over 4 parts gives 22 each. 100000 is passed whole to every part, and each part is
	/// also marked through detachablePartDamaged(false).
	/// </summary>
	public void VehicleDamagedAll(int Damage) {
		Damaged(Damage);
		if(Damage != 100000){
			Damage = Damage / detachableParts.Count;
		}
		
		foreach (var item in detachableParts){			
			item.TakeDamage(null, Damage);
			if(Damage == 100000){
				item.detachablePartDamaged(false);
			}
		}
	}
	
	private void Damaged(int Damage) {		

 
		if (currentHealth == 0 || vehicleHealth == 0 || photonView == null) {
			return;
		}


		if(photonView.isMine && Quest_BG_Player.instance){
			Quest_BG_Player.instance.addDamageScore(Damage);
		}

		currentHealth -= Damage;

		// Health never drops under 0, and 0 is the value the guards here and in SetVehicleHealth
		// stop on.
		if (currentHealth < 0) {
			currentHealth = 0;
		}

	

		// Cargo quest damage counts only when the active quest is the one whose start point is
		// current.
		if(Quest_Player.instance && Quest_Gruz_Controller.instance && Quest_Player.instance && Quest_Player.instance.quest_main != null && Quest_Gruz_Controller.instance.currPointStart != null && Quest_Player.instance.quest_main.id == Quest_Gruz_Controller.instance.currPointStart.idQuest){
			Quest_Gruz_Controller.instance.currPointStart.addDamage(Damage);
		}
		
		if (PhotonNetwork.connected) {		
			// These checks fire on every hit while health is under a threshold, so the RPCs can
			// repeat, and VehicleDestroyedRPC ignores repeats through isDestroy. Example: 499 of
			// 1000 gives 49, which shows the crash body.
			if(currentHealth*100/vehicleHealth < 50){				
				photonView.RPC("SetDamagedCorpus",PhotonTargets.All);
			}
			if (currentHealth * 100 / vehicleHealth < 5) {
				
				photonView.RPC("VehicleDestroyedRPC",PhotonTargets.All);
			}
		}
		else {
			if(currentHealth*100/vehicleHealth < 50){
				SetDamagedCorpus();
			}
			if (currentHealth * 100 / vehicleHealth < 5) {
				VehicleDestroyedRPC();
			}
		}
		
		SetHealth();
	}

	// после респавна или вкючения
	public void viewBang(bool isBang){

		// true shows the explosion, smoke and crash body and hides the wheels, wheel colliders and
		// parts. Both values refill health, and in the derby scene the owner loses control while
		// exploded.
		bangEffect.SetActive(isBang);

		smoke.SetActive(isBang);
		
		currentHealth = vehicleHealth;

		isDestroy = isBang;
		if(carController == null){
			carController = GetComponent<RCC_CarControllerV3>();
		}

		for (int i = 0; i < carController.allWheelColliders.Length; i++)
		{
			 carController.allWheelColliders[i].gameObject.SetActive(!isBang);
		}

		carController.FrontLeftWheelTransform.gameObject.SetActive(!isBang);
		carController.FrontRightWheelTransform.gameObject.SetActive(!isBang);
		carController.RearLeftWheelTransform.gameObject.SetActive(!isBang);
		carController.RearRightWheelTransform.gameObject.SetActive(!isBang);

		for (int i = 0; i < detachableParts.Count; i++)
		{
			detachableParts[i].gameObject.SetActive(!isBang);
		}

		kuzovNormal.SetActive(!isBang);
		kuzovCrash.SetActive(isBang);

		if(photonView.isMine && Mode_Derbi_Controller.instance != null){
			if(SceneManager.GetActiveScene().name == "derbi"){
				GetComponent<RCC_CarControllerV3>().canControl = !isBang;
			}
		}

	}

	private void SetHealth() {
		if (PhotonNetwork.connected && photonView && photonView.isMine) {
			 percent = ((currentHealth * 1.0f) / (vehicleHealth * 1.0f));
			if(UI_Derbi_Stat.instance)
				UI_Derbi_Stat.instance.updateHealth(percent);
				
			// stantionsIsViewState makes the marker update run once per crossing of 0.3. At 0.25
			// the markers are set and the state becomes 1, so a later 0.2 returns here. At exactly
			// 0.3 neither check matches, and the update runs on every call.
			if(percent < 0.3F && stantionsIsViewState == 1 || percent > 0.3F && stantionsIsViewState == 2){
                return;
			}
			
			// The state changes only when a repair station exists. stantions stays null except on
			// the owner's car outside the garage, so nothing is marked there.
			if(stantions != null){
				for (int i = 0; i < stantions.Length; i++)
				{	
					if(stantions[i].isRepair){
						if(percent < 0.3F){
							stantionsIsViewState = 1;											
							UI_Map.instance.callHelp(stantions[i].transform, 15);							
						}
						else{
                            stantionsIsViewState = 2;                            
							UI_Map.instance.callHelp(stantions[i].transform, 15, true);							
						}
					}
				}
			}						
		}
			
	}
	
	[PunRPC]
	public void SetDamagedCorpus() {
		kuzovCrash.SetActive(true);
		kuzovNormal.SetActive(false);
	}
	
	public bool isDestroy;
	[PunRPC]
	private void VehicleDestroyedRPC() {
		
		// Repeats are ignored until Repair or viewBang clears isDestroy.
		if(isDestroy){
			return;
		}

		Debug.LogError("VehicleDestroyedRPC");


		isDestroy = true;

		smoke.SetActive(true);


		// A destroyed car is limited to a top speed of 5 rather than stopped.
		GetComponentInParent<RCC_CarControllerV3>().maxspeed = 5;

		if(photonView.isMine && Mode_Derbi_Controller.instance != null){
			if(SceneManager.GetActiveScene().name == "derbi"){
				Mode_Derbi_Controller.instance.deadPlayerSend(fromPlayer);
			}
		}
		
	}
	

	void Update(){
		// Derby only: the owner's bar scales with health, and other cars' bars scale with ten
		// times it. The bar is hidden while the car is destroyed.
		if(Mode_Derbi_Controller.instance && photonView && health){
			percent = ((currentHealth * 1f) / (vehicleHealth * 1f));


			if(!isDestroy){
				if(!health.activeSelf){
					health.SetActive(true);
				}
				if (photonView.isMine){
					if(!health){
						health = UI_Derbi_Stat.instance.health.gameObject;
					}
					health.transform.localScale = new Vector3(percent, 1, 1);	

					
				}
				else{
					if(health){
						health.transform.localScale = new Vector3(percent*10, 1, 1);	
					}
				}
			}
			else{
				if(health.activeSelf){
					health.SetActive(false);
				}
			}
			
		}
	}


	public void resetFromGarage(){
		currentHealth = vehicleHealth;
		FPlayerPrefs.SetInt(GetComponent<CarUpgrade>().carName + "_currentHealth_",currentHealth);
		Repair();

		UI_CarTimer.instance.setTimer(GetComponent<CarUpgrade>().carName, 1, MenuAvto_UI.instance.repairMinutes);

	}

	[PunRPC]
	public void Repair(string playfabID = "") {

		smoke.SetActive(false);

		// With an id, this runs on every client through addRepairToPlayer and repairs each car
		// whose owner id matches. Only the matching player's client saves full health for its
		// tagged Player car and cancels its repair request.
		if(playfabID != ""){
			var cars = FindObjectsOfType<CarInnerCharacteristics>();
			for (int i = 0; i < cars.Length; i++)
			{	
				if(cars[i].playfabID == playfabID){
					cars[i].GetComponent<VehicleDamage>().Repair();

					if(PlayerData.PlayFabId != playfabID){
						UI_Map.instance.callHelp(cars[i].transform, 1);
					}
					else{
						UI_Map.instance.callHelp(cars[i].transform, 0);
					}
				}
			}

			if(PlayerData.PlayFabId == playfabID){
				FPlayerPrefs.SetInt(GameObject.FindGameObjectWithTag("Player").GetComponent<CarUpgrade>().carName + "_currentHealth_", GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>().vehicleHealth);
				HelpMenu.instance.CancelRepairRequest();
			}

			
		}
		else{
			// currentHealth is set before SetVehicleHealth(true), whose zero-health guard would
			// otherwise skip the repair.
			currentHealth = vehicleHealth;
			isDestroy = false;

			setParts();
			smoke.SetActive(false);
			SetVehicleHealth(true);

			if(SceneManager.GetActiveScene().name == "Garage"){
				// Upgrades are reapplied half a second later: in the garage from the current car's
				// saved data, and elsewhere from the carChar received by RPC.
				Invoke("repair_2", 0.5f);
			}
			else{
				Invoke("repair_3", 0.5f);
			}
			
			// Top speed comes back from the upgrades only while the fuel controller has fuel, so
			// an empty car keeps its fuel cut.
			if(!fuelController.isNoFuel){
				GetComponentInParent<RCC_CarControllerV3>().maxspeed = carUpgrade.engine.speed * carUpgrade.def.speed_max;
			}

			kuzovCrash.SetActive(false);
			kuzovNormal.SetActive(true);

			GetComponent<HelpManager>().repairIcon.SetActive(false);
			GetComponent<HelpManager>().needRepair = false;
		}
		
	}

	public void setParts(bool isSave = true){
		
		foreach (var item in detachableParts){
			item.Repair(isSave);
		}
	}
	
	void repair_2(){
		MenuAvto_UI.instance.carUpgrade.setup(PlayerData.carData[PlayerData.getCurrentCarID()].carCharacter);		
	}

	void repair_3(){
		carUpgrade.setup(GetComponent<CarInnerCharacteristics>().carChar);		
	}

	public void addRepairToPlayer(string playfabID){
		photonView.RPC("Repair",PhotonTargets.All, playfabID);
	}
		
	[PunRPC]
	public void SynchronizeVehicleDamageRPC(int _currentHealth) {
		
		// Only the owner holds the parts' true health; the others' copies are stale.
		if (photonView.isMine)
			foreach (var item in detachableParts) {
				photonView.RPC("SynchronizeDetachablePartRPC",PhotonTargets.All,item.name,item.currentHealth,true);
			}
		
		if (!GetComponent<PhotonView>().isMine) {
			currentHealth = _currentHealth;
			
			// The vehicleHealth check avoids dividing by zero. Remote copies are destroyed here on
			// the same 5% rule the owner uses.
			if (vehicleHealth != 0 && currentHealth * 100 / vehicleHealth < 5) {
				VehicleDestroyedRPC();
			}
		}
	}
	
	[PunRPC]
	public void SynchronizeDetachablePartRPC(string name, int _currentDetachablePartHealth,bool isStartGame) {
		// Parts are matched by GameObject name, so part names must be unique within the car.
		if (!GetComponent<PhotonView>().isMine) {
			foreach (var item in detachableParts) {
				if (item.name == name) {
					item.SynchronizeDetachablePart(_currentDetachablePartHealth, isStartGame);
				}
			}
		}
	}
	
	[PunRPC]
	private void SynchronizeVehicleHealthRPC() {
		// Any client may ask, but only the owner answers, broadcasting its health and part values.
		if (photonView.isMine) {
			photonView.RPC("SynchronizeVehicleDamageRPC",PhotonTargets.All,currentHealth);
		}
	}


	////Возвращает ссылку на хелп станцию
	private HelpStantion[] stantions;
	private int stantionsIsViewState; // = 0 - не определено, = 1 - в зоне, = 2 - Не в зоне
	
	
	//Синхронизация
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		// Keeps remote copies' health in step on each send, but unlike SynchronizeVehicleDamageRPC
		// it runs no destruction check.
		stream.Serialize(ref currentHealth);		
	}

	
	
}
