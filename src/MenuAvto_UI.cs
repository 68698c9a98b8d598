/*
 * Runs the garage screen for customising cars. It collects tagged car objects from the scene into
 * cars and shows one at a time as carUpgrade. Each car is rebuilt either from the player's stored
 * character array in PlayerData or from defaults. setCategory keeps a trail of menu categories,
 * switches header and footer panels, and routes the camera. For list categories it calls
 * updateItems, which rebuilds the scroll list from PlayerData.catalogItems and gives each item a
 * buy, install or remove action. Purchases and services charge currency and push data through
 * AccountManager, while Update refreshes the repair and fuel readouts about once per second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnitySocialNetwork;
using System;
using SimpleJSON;
using UnityEngine.Purchasing;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class MenuAvto_UI : MonoBehaviour {
    /// <summary>
    /// Static handle, assigned in Start, so it points at whichever instance ran Start last.
    /// </summary>
    public static MenuAvto_UI instance;
    public int repairMinutes = 3;
    public int fuelMinutes = 2;
	public GameObject btnRepair, btnFuel;
	public GameObject goRepair_Need, goRepair_Normal;
	public GameObject goFuel_Need, goFuel_Normal;
	public Text repair_timer, repair_price, repair_current;
	public Text fuel_timer, fuel_price, fuel_current;

	public Text number_num, number_region, number_country;

	public GameObject header_main, header_scrollView;
	public GameObject footer_main, footer_sub,footer_category,footer_category_truck, footer_stickers,footer_scrollView,footer_clirens,footer_radius;
	public GameObject selectCarWindow, selectCarWindow_Buy, selectCarWindow_Select;
	public GameObject window_inside;
    /// <summary>
    /// Slot widgets for stickers. updateStickerSlots reads exactly four character entries, so this
    /// array can hold at most four.
    /// </summary>
    public MenuAvto_ItemSticker[] stickers;

	public RectTransform scroll;
	public Transform scroll_itemParent;
	/// <summary>
	/// Item objects currently in the scroll list. updateItems destroys all of them before building
	/// a new list.
	/// </summary>
	public List<GameObject> listItemsGO;
	public GameObject itemPrefab;
	/// <summary>
	/// Scrollbars whose 0..1 value maps linearly onto the car's min..max clearance and wheel
	/// radius. setCategory writes them, and previewItem, setClirens and setRadius read them back.
	/// </summary>
	public Scrollbar clirens, radius;
    /// <summary>
    /// The car currently shown. Most methods read its VehicleDamage, FuelController2 and
    /// SetCarInGarage components.
    /// </summary>
    public CarUpgrade carUpgrade;
	public GameObject[] carsGO;
	/// <summary>
	/// Filled by init from tagged objects that carry CarUpgrade. selectCarID indexes into this
	/// list, not into carsGO.
	/// </summary>
	public List<CarUpgrade> cars;
    public int selectCarID;
    public GameObject btn_Clirens, btn_Radius;
    public Text priceCar_Gold, priceCar_Money, priceCar_Real;
    public GameObject UnAvailable;


    /// <summary>
    /// Seconds since the last setUI call. Update adds deltaTime each frame.
    /// </summary>
    public float timerForUpdate;
    public int price_Fuel, price_Repair;

	public AudioClip audio_Color,audio_Sticker,audio_Tire,audio_Disc,audio_Clirens,audio_Radius,audio_Car;
	public AudioSource audioSource;

    /// <summary>
    /// The first sceneLoaded callback only clears this flag. Later loads of the Garage scene re-run
    /// init and select.
    /// </summary>
    private bool isFirst = true;
    /// <summary>
    /// Gate for updateItems. Each rebuild consumes it by setting it false, so callers set it true
    /// before they want the list refreshed.
    /// </summary>
    public bool isCanUpdate = true;


    /// <summary>
    /// Current menu category. It doubles as the ItemClass filter for the list, the setChar slot,
    /// the sound choice and, with a "to" prefix, the camera path name.
    /// </summary>
    public string category_currID;
    /// <summary>
    /// Trail of visited categories, trimmed and extended by setCategory and cleared by reset(true).
    /// </summary>
    public List<string> path;
    /// <summary>
    /// Which sticker slot is being edited, such as Sticker_1. setStickerForChange sets it and
    /// insertToScrollList reads it to mark the fitted sticker.
    /// </summary>
    public string sticker_currID;


    void Start(){
		// DontDestroyOnLoad below keeps this component alive across scene changes, so
		// OnLevelFinishedLoading can re-bind it to the cars of a newly loaded scene.
		instance = this;
        init();
        carUpgrade = cars[0];
        DontDestroyOnLoad(this);
	}

	void OnEnable(){
		// Removing the handler before adding it keeps it from being attached twice when the object
		// is enabled again.
		SceneManager.sceneLoaded -= OnLevelFinishedLoading;
		SceneManager.sceneLoaded += OnLevelFinishedLoading;
	}

	void OnDisable(){

	}

	void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode){
        // Uses Unity's overloaded null check. The static sceneLoaded subscription can still fire
        // after this object is destroyed, and this return keeps the handler from touching it.
        if (!this || !gameObject)
            return;
        if (scene.name == "Garage" && !isFirst){
            init();
            // Finds the player's current car among the freshly collected ones. If no name matches,
            // selectCarID keeps its previous value.
            for (int i = 0; i < cars.Count; i++){
                if (cars[i].carName == PlayerData.car_current)
                    selectCarID = i;
            }
            // select runs two seconds later; it shows the car and makes its Rigidbody
            // non-kinematic.
            Invoke("select", 2f);
        }
        
		

        isFirst = false;
	}
    
	void Update(){
        if (Input.GetKeyDown(KeyCode.Escape))
            reset();
        
        // Throttles setUI to roughly once per second: the timer grows each frame and resets to
        // zero once it passes 1.
        if(timerForUpdate > 1f){
			timerForUpdate = 0f;
            setUI();
        }else{
            timerForUpdate += Time.deltaTime;
        }
    }
    public void resetFuel()
    {
        Debug.Log("resetFuel()");

        carUpgrade.GetComponent<FuelController2>().resetFromGarage();
    }
    public void resetRepair()
    {
        Debug.Log("resetRepair()");
        carUpgrade.GetComponent<VehicleDamage>().resetFromGarage();
    }
    void setUI(){
        // Skips the refresh when there is no car or either health value is zero, which also
        // prevents a division by zero in the percentage below.
        if (carUpgrade == null || carUpgrade.GetComponent<VehicleDamage>().vehicleHealth == 0 || carUpgrade.GetComponent<VehicleDamage>().currentHealth == 0)
            return;
        // Health as a rounded percentage: currentHealth 750 out of vehicleHealth 1000 gives 75.
        repair_current.text = "Прочность: " + Mathf.RoundToInt(carUpgrade.GetComponent<VehicleDamage>().currentHealth*100 / carUpgrade.GetComponent<VehicleDamage>().vehicleHealth) + "%";
        // Fuel as a rounded percentage: fuelCurr 30 out of fuelMax 60 gives 50.
        fuel_current.text = "Топливо: " + Mathf.RoundToInt(carUpgrade.GetComponent<FuelController2>().fuelCurr * 100f / carUpgrade.GetComponent<FuelController2>().fuelMax) + "%";

        fuel_price.text = string.Empty + price_Fuel;
        repair_price.text = string.Empty + price_Repair;

        // Minutes and Seconds from UI_CarTimer are joined as plain numbers, so 2 and 5 display as
        // 2:5.
        repair_timer.text = "+100% через " + 
            UI_CarTimer.instance.timer_Left_Repair.Minutes + ":" + UI_CarTimer.instance.timer_Left_Repair.Seconds;
        fuel_timer.text = "+100% через " +
            UI_CarTimer.instance.timer_Left_Fuel.Minutes + ":" + UI_CarTimer.instance.timer_Left_Fuel.Seconds;


        // A Need panel shows while its value is below the maximum, and each Normal panel is always
        // the opposite of its Need panel.
        goRepair_Need.SetActive(carUpgrade.GetComponent<VehicleDamage>().currentHealth < carUpgrade.GetComponent<VehicleDamage>().vehicleHealth);
        goRepair_Normal.SetActive(!goRepair_Need.activeSelf);
        goFuel_Need.SetActive(carUpgrade.GetComponent<FuelController2>().fuelCurr < carUpgrade.GetComponent<FuelController2>().fuelMax);
        goFuel_Normal.SetActive(!goFuel_Need.activeSelf);
    }

	/// <summary>
	/// Target of the delayed Invoke calls. It shows the car at selectCarID and then enables its
	/// physics by clearing isKinematic.
	/// </summary>
	public void select(){
        Debug.Log("select() " + selectCarID);
        selectCar(selectCarID);
	    if (carUpgrade != null)
	        carUpgrade.gameObject.GetComponent<Rigidbody>().isKinematic = false;
    }

	public void init(){
        // Falls back to PlayerAvatar-tagged objects when nothing is tagged Player. Those objects
        // are then retagged Player, so the next search finds everything under one tag.
        carsGO = GameObject.FindGameObjectsWithTag("Player");
        if (carsGO.Length == 0)
            carsGO = GameObject.FindGameObjectsWithTag("PlayerAvatar");

        cars = new List<CarUpgrade>();
        for (int i = 0; i < carsGO.Length; i++)
        {
            carsGO[i].tag = "Player";
            // Objects without CarUpgrade are skipped, so carsGO and cars can differ in length and
            // in index.
            if (carsGO[i].GetComponent<CarUpgrade>())
            {
                cars.Add(carsGO[i].GetComponent<CarUpgrade>());
            }
        }
    }

	/// <summary>
	/// Steps through cars cyclically. With 3 cars, next from index 2 wraps to 0 and previous from 0
	/// wraps to 2. The old car is hidden before the new one is shown.
	/// </summary>
	public void selectCar(bool isNext){
        
		if (isNext)
            selectCarID++;
        else
            selectCarID--;

		if(selectCarID > cars.Count-1)
			selectCarID = 0;

		if(selectCarID < 0)
			selectCarID = cars.Count-1;

        carUpgrade.gameObject.SetActive(false);
		carUpgrade = cars[selectCarID];

		carUpgrade.gameObject.SetActive(true);
        carUpgrade.gameObject.GetComponent<SetCarInGarage>().reset(true);
        // reset(false) rebuilds the car's look and the buy/select panels but keeps the category
        // trail and the camera.
        reset(false);
		
	}
	/// <summary>
	/// Hides every car and shows the one whose carName matches. If several match, the last one
	/// wins; if none match, carUpgrade and selectCarID keep their old values.
	/// </summary>
	public void selectCar(string carName, bool isReset = true){
        
		for(int i = 0;i < cars.Count;i++){
			cars[i].gameObject.SetActive(false);

			if(cars[i].carName == carName){
				cars[i].gameObject.SetActive(true);
				selectCarID = i;
				carUpgrade = cars[selectCarID];
			}
		}

        carUpgrade.gameObject.GetComponent<SetCarInGarage>().reset(true);
		reset(isReset);
        // When the tutorial flag is set, the first selection repairs the car once and clears the
        // flag.
        if (PlayerData.isTutorialPrev)
        {
            PlayerData.isTutorialPrev = false;
            carUpgrade.gameObject.GetComponent<VehicleDamage>().Repair(string.Empty);
        }
       
	}
	/// <summary>
	/// With no cars known it tries init once more. If that still finds none, it schedules init
	/// after one second and select after two, then returns without touching carUpgrade.
	/// </summary>
	public void selectCar(int carID){
        if(cars.Count == 0){
            init();
            if(cars.Count == 0){
                Debug.LogError("cars == 0");
                Invoke("init", 1f);
                Invoke("select", 2f);    
                return; 
            }
        }
        cars[carID].gameObject.SetActive(true);
        carUpgrade = cars[selectCarID];

		
        carUpgrade.gameObject.GetComponent<SetCarInGarage>().reset(true);
		reset(true);
	}

	/// <summary>
	/// Rebuilds the shown car and the purchase panels. An owned car gets its saved character array;
	/// otherwise defaults are applied with parts off and a colour set. The main footer appears only
	/// for the active owned car, the Select window for other owned cars, and the Buy window or the
	/// UnAvailable panel for unowned cars, depending on item.isAvailable.
	/// </summary>
	public void reset(bool isToStart = true){
        string carName = cars[selectCarID].carName;
        int currentID = PlayerData.getCarID(carName);

        if (currentID != -1){
            carUpgrade.setup(PlayerData.carData[currentID].carCharacter);
        }else{
            carUpgrade.setupDefault();
            carUpgrade.GetComponent<VehicleDamage>().setParts(false);
            carUpgrade.setColor();
        }

        CatalogLocal.CatalogLocalItem item = PlayerData.getItem(carUpgrade.carName);
        bool isCarInInventory = PlayerData.isCarBuyed(carUpgrade.carName);
        // Element 0 of a character array is compared against carName elsewhere in this class, so
        // this is the active car's name.
        string carNameCurr = PlayerData.carData[PlayerData.getCurrentCarID()].carCharacter[0];

        Debug.Log("isCarInInventory: " + isCarInInventory + " carNameCurr: " + carNameCurr);

        footer_main.SetActive(isCarInInventory && carNameCurr == carUpgrade.carName);

        selectCarWindow_Select.SetActive(carNameCurr != carUpgrade.carName && isCarInInventory);
        UnAvailable.SetActive(false);
        selectCarWindow_Buy.SetActive(false);
        if (!isCarInInventory){            
            if (item.isAvailable)
            {
                selectCarWindow_Buy.SetActive(true);
                priceCar_Gold.text = string.Empty + item.price_GC;
                priceCar_Money.text = string.Empty + item.price_SC;
                Debug.Log(item.ItemId);
                // The item id is stored on IAPManager as _idCar. The real-money price text comes
                // from the Unity IAP product with the same id.
                IAPManager.instance._idCar = item.ItemId;
                priceCar_Real.text = IAPManager.instance.controller.products.WithID(item.ItemId).metadata.localizedPriceString;
                UnAvailable.SetActive(false);
            }
            else {
                UnAvailable.SetActive(true);
                selectCarWindow_Buy.SetActive(false);
            }
        }
        // Fuel and repair services are offered only for owned cars.
        btnFuel.SetActive(isCarInInventory);
        btnRepair.SetActive(isCarInInventory);

        

        // Uses the same camera routing as setCategory. Because category_currID is fixed to
        // StartMenu here, only the ChoseCar(1) branch can run.
        if (isToStart){
			path = new List<string>();
            category_currID = "StartMenu";
			UI_Controller.instance.pathCamera = "to" + category_currID;
			UI_Controller.instance.isCameraMove = true;

			switch ("to" + category_currID)
		    {
		        case "toMain":
		            camMainMenu.instance.ChoseCar(2);
		            break;
		        case "toOutside":
		            camMainMenu.instance.ChoseCar(2);
		            break;
		        case "toStartMenu":
		            camMainMenu.instance.ChoseCar(1);
		            break;
		        default:
		            camMainMenu.instance.ChoseCar(2);
		            break;
		    }
		}

	}

	/// <summary>
	/// Path keeps the category trail. If the category is already in the trail, it is not added
	/// again and entries after it are removed. For example, with [A,B,C] and B selected, the result
	/// is [A,B].
	/// </summary>
	public void setCategory(string category){
		bool isAdd = true;
		for(int i = 0; i < path.Count;i++){
			if(path[i] == category){
				// Drops everything after the match. For [Main, Outside, Tire] with Main at index
				// 0, it removes 2 entries starting at index 1; if the match is last, the count is
				// 0 and nothing is removed.
				path.RemoveRange(i + 1, path.Count-1 - i);
				isAdd = false;
				break;
			}
		}
		if(isAdd)
			path.Add(category);

		// Entering any category other than Main re-arms the list rebuild, and entering Main
		// disarms it.
		if(category != "Main"){
			isCanUpdate = true;
		}else
			isCanUpdate = false;


        category_currID = category;

		UI_Controller.instance.pathCamera = "to" + category_currID;
		UI_Controller.instance.isCameraMove = true;

		// StartMenu uses ChoseCar(1); Main, Outside and every other category use ChoseCar(2).
		switch ("to" + category_currID)
		{
		    case "toMain":
		        camMainMenu.instance.ChoseCar(2);
		        break;
		    case "toOutside":
		        camMainMenu.instance.ChoseCar(2);
		        break;
		    case "toStartMenu":
		        camMainMenu.instance.ChoseCar(1);
		        break;
		    default:
		        camMainMenu.instance.ChoseCar(2);
		        break;
		}

		header_main.SetActive(category == "Main");
		selectCarWindow.SetActive(category == "Main");
		header_scrollView.SetActive(false);
		footer_main.SetActive(category == "Main");
		footer_sub.SetActive(category != "Main" && category != "Inside");
		// Outside shows either the truck or the car category footer, depending on
		// carUpgrade.isTruck.
		if(category == "Outside"){			
			footer_category_truck.SetActive(carUpgrade.isTruck);
			footer_category.SetActive(!carUpgrade.isTruck);
		}else{			
			footer_category_truck.SetActive(false);
			footer_category.SetActive(false);
		}
		window_inside.gameObject.SetActive(category == "Inside");

		footer_stickers.SetActive(category == "Player_Stickers");
		// Any category not named here is treated as an item list.
		footer_scrollView.SetActive(category != "Main" && category != "Outside" && category != "Inside" && category != "Player_Stickers"&& category != "Clirens"
            && category != "Radius");
		footer_clirens.SetActive(category == "Clirens");
		footer_radius.SetActive(category == "Radius");
		// This test mirrors the footer_scrollView condition above, so the two must be changed
		// together.
		if(category != "Main" && category != "Outside" && category != "Inside"&& category != "Player_Stickers" && category != "Clirens" && category != "Radius"){
			updateItems();
        }
        if(category == "Player_Stickers"){
            updateStickerSlots();
        }

        // The confirm buttons for clearance and radius stay hidden until previewItem shows them
        // again.
        if (category == "Clirens")
        {
            btn_Clirens.SetActive(false);
        }
        if (category == "Radius")
        {
            btn_Radius.SetActive(false);
        }

        if (category == "Inside"){
			MenuAvto_Inside.instance.setup();
		}

		if(category == "Main"){
			updateNumberAvto();
		}
		
		// Gathers cars if none are known, falls back to the first car, then switches carUpgrade to
		// the car named by the current CarData.
		if(cars == null || cars.Count == 0){
			init();
		}

		if(carUpgrade == null)
		    carUpgrade = cars[0];

		for(int i = 0; i < cars.Count; i++){
			if(cars[i].carName == PlayerData.getCurrentCar().carCharacter[0]){
				carUpgrade = cars[i];
			}
		}

        // Character entries 9 and 8 hold clearance and wheel radius as text, and each is
        // normalised into 0..1. For example, clearance 0.3 with min 0.2 and max 0.4 gives
        // (0.3-0.2)/(0.4-0.2) = 0.5.
        float currClirens = float.Parse(PlayerData.getCurrentCar().carCharacter[9]);
        float clirensValue = (currClirens - carUpgrade.min_Clirens) / (carUpgrade.max_Clirens - carUpgrade.min_Clirens);

        float currRadius = float.Parse(PlayerData.getCurrentCar().carCharacter[8]);
        float radiusValue = (currRadius - carUpgrade.min_Radius) / (carUpgrade.max_Radius - carUpgrade.min_Radius);

        clirens.value = clirensValue;
        radius.value = radiusValue;
    }
    
    /// <summary>
    /// Reads numberAvto as eleven elements: 0 to 5 form the plate number, 6 and 7 the region, and 8
    /// to 10 the country.
    /// </summary>
    public void updateNumberAvto(){
		
		number_num.text = string.Empty + PlayerData.numberAvto[0]
		+ PlayerData.numberAvto[1]
		+ PlayerData.numberAvto[2]
		+ PlayerData.numberAvto[3]
		+ PlayerData.numberAvto[4]
		+ PlayerData.numberAvto[5];

		number_region.text = string.Empty + PlayerData.numberAvto[6]
		+ PlayerData.numberAvto[7];

		number_country.text = string.Empty + PlayerData.numberAvto[8]
			+ PlayerData.numberAvto[9]
			+ PlayerData.numberAvto[10];
	}

	/// <summary>
	/// Switches from the slot footer to the item list for one slot. The category becomes Sticker,
	/// so insertToScrollList lists sticker items and marks the one fitted in sticker_currID.
	/// </summary>
	public void setStickerForChange(string sticker){
		isCanUpdate = true;
		sticker_currID = sticker;
		category_currID = "Sticker";
		footer_stickers.SetActive(false);
		footer_scrollView.SetActive(true);
		updateItems();
	}

    /// <summary>
    /// Character entries 2 to 5 are the four sticker slots, and widget i gets entry 2+i.
    /// </summary>
    public void updateStickerSlots()
    {
        string[] chars = PlayerData.getCurrentCar().carCharacter;
        string[] stickersID = new string[4];
        stickersID[0] = chars[2];
        stickersID[1] = chars[3];
        stickersID[2] = chars[4];
        stickersID[3] = chars[5];
        for (int i = 0; i < stickers.Length; i++)
        {
            stickers[i].setup(stickersID[i]);
        }
    }

    /// <summary>
    /// Linear search of the player's inventory by ItemId.
    /// </summary>
    bool isInInventory(string itemID){
        for (int i = 0; i < PlayerData.inventory.Count; i++)
        {
            if(PlayerData.inventory[i].ItemId == itemID){
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Because isCanUpdate is consumed here, repeated calls do nothing until something sets it true
    /// again. The old item objects are destroyed before the list is refilled for category_currID.
    /// </summary>
    public void updateItems(){
		if (!isCanUpdate)
		    return;
		isCanUpdate = false;
		for(int i = 0; i < listItemsGO.Count;i++){
			Destroy(listItemsGO[i]);
		}

		listItemsGO = new List<GameObject>();
		insertToScrollList(category_currID);
		UI_Controller.instance.BG_Texture.SetActive(false);
	}

	/// <summary>
	/// Lists every catalog item whose ItemClass equals the category. Ids starting with Truck appear
	/// only for trucks and ids starting with Car only for other cars, while Sticker and Color items
	/// appear for every car. State 1 means not owned, 2 owned, 3 fitted and 4 unavailable; the
	/// state decides which click handler the buy button gets.
	/// </summary>
	void insertToScrollList(string category){
        CarData data = PlayerData.getCurrentCar();
        int state = 0;
        bool isInCurrentClass = true;
        for(int i = 0; i < PlayerData.catalogItems.Count; i++){


            if (PlayerData.catalogItems[i].ItemClass == category)
            {
                if (carUpgrade.isTruck)
                {
                    // Substring(0, 5) here and Substring(0, 3) below need ids at least that long;
                    // shorter ids throw ArgumentOutOfRangeException.
                    if (PlayerData.catalogItems[i].ItemId.Substring(0, 5) == "Truck")
                    {
                        isInCurrentClass = true;
                    }
                    else
                    {
                        isInCurrentClass = false;
                    }
                }
                else
                {
                    if (PlayerData.catalogItems[i].ItemId.Substring(0, 3) == "Car")
                    {
                        isInCurrentClass = true;
                    }
                    else
                    {
                        isInCurrentClass = false;
                    }
                }
            }
            else
            {
                isInCurrentClass = false;
            }

            // Sticker and Color items ignore the truck/car prefix rule.
            if (category == "Sticker" || category == "Color"){
                isInCurrentClass = true;
            }

            if (isInCurrentClass && PlayerData.catalogItems[i].ItemClass == category)
            {
                state = 1;
                GameObject item = Instantiate(itemPrefab);
		        listItemsGO.Add(item);
		        item.transform.SetParent(scroll_itemParent);
		        item.transform.localScale = Vector3.one;
		        MenuAvto_Item menuItem = item.GetComponent<MenuAvto_Item>();

                // An owned item becomes state 2, and state 3 if PlayerData reports it fitted to
                // the current car.
                if (isInInventory(PlayerData.catalogItems[i].ItemId)){
                    state = 2;
                    if (PlayerData.isInCar(PlayerData.car_current, PlayerData.catalogItems[i].ItemId))
                    {
                        state = 3;
                    }
                }

                if(PlayerData.catalogItems[i].ItemClass == "Sticker"){
                    // A sticker counts as fitted when the slot index that matches
                    // sticker_currID holds this item's id, as CarData.setChar stores it.
                    if ((sticker_currID == "Sticker_1" && data.carCharacter[2] == PlayerData.catalogItems[i].ItemId)
                        || (sticker_currID == "Sticker_2" && data.carCharacter[3] == PlayerData.catalogItems[i].ItemId)
                        || (sticker_currID == "Sticker_3" && data.carCharacter[4] == PlayerData.catalogItems[i].ItemId)
                        || (sticker_currID == "Sticker_4" && data.carCharacter[5] == PlayerData.catalogItems[i].ItemId))
                    {
                        state = 3;
                    }
                }

                // A colour counts as fitted when character entry 1 equals the item id.
                if (PlayerData.catalogItems[i].ItemClass == "Color")
                {
                    if (data.carCharacter[1] == PlayerData.catalogItems[i].ItemId)
                    {
                        state = 3;
                    }
                }

                // Copied into a local inside the loop so each listener lambda captures this item's
                // id. Capturing i would make every button use the final value of i.
                string itemID = PlayerData.catalogItems[i].ItemId;

                // Unavailability overrides every other state, so such items get no buy handler in
                // the switch below.
                if (!PlayerData.getItem(itemID).isAvailable){
                    state = 4;
                }

                menuItem.setup(state ,PlayerData.catalogItems[i].img,PlayerData.catalogItems[i].price ,PlayerData.catalogItems[i].priceType);
                Button btnBuy = menuItem.btnBuy;
                Button btnPreview = menuItem.btnPreview;

                // Colour items tint their image with the catalog colour.
                if (PlayerData.catalogItems[i].ItemClass == "Color")
                {
                    menuItem.img.color = PlayerData.getItem(itemID).color;
                }

                // States 0 and 4 add no buy listener.
                switch(state){
                    case 1:
                        btnBuy.onClick.AddListener(() => buyItem(itemID)); break;
                    case 2:
                        btnBuy.onClick.AddListener(() => installItem(itemID));break;
                    case 3:
                        btnBuy.onClick.AddListener(() => deinstallItem(itemID));break;
                }

		        // Every listed item gets a preview action, whatever its state.
		        btnPreview.onClick.AddListener(() => previewItem(itemID));
            }
        }      
    }

    /// <summary>
    /// Charges the car's gold (GC) or soft (SC) price, rounded to int. If the balance is short, the
    /// money dialog asks for the difference: price 5000 with money 3200 asks for 1800. On success,
    /// the current car set is copied into a new CarData, appended to PlayerData.carData and made
    /// the current car.
    /// </summary>
    public void buyCar(bool isGold)
    {
        CatalogLocal.CatalogLocalItem item = PlayerData.getItem(carUpgrade.carName);
        int value = 0;
        string currencyID = "SC";
        
        if(isGold){
            currencyID = "GC";
            value = Mathf.RoundToInt(item.price_GC);
        }else{
            value= Mathf.RoundToInt(item.price_SC);
        }

        if ((!isGold && PlayerData.money < value))
        {
            UI_Controller.instance.openDialogMoney(value - PlayerData.money, "SC");
            return;
        }
        if ((isGold && PlayerData.gold < value))
        {
            UI_Controller.instance.openDialogMoney(value - PlayerData.gold, "GC");
            return;
        }
        

        AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_СНовойМашиной"));
        selectCarWindow_Buy.SetActive(false);
        footer_main.SetActive(true);

        PlayerData.car_current = carUpgrade.carName;
        CarData dataItem = new CarData();
        dataItem.carCharacter = new string[carUpgrade.currCarSet.Length];
        carUpgrade.currCarSet.CopyTo(dataItem.carCharacter, 0);
        dataItem.initInside();
        PlayerData.carData.Add(dataItem);

        Dictionary<string, string> dataToSend = new Dictionary<string, string>();
        // The key uses the count after Add, so with two cars already stored the new one is sent as
        // car_3.
        dataToSend.Add("car_" + PlayerData.carData.Count, AccountManager.parseStrToBD(carUpgrade.currCarSet));
        dataToSend.Add("car_current", PlayerData.car_current);

        AccountManager.instance.updateData(dataToSend);
        AccountManager.instance.subVC(value, currencyID);
        playSound(true);
        // Passing isReset false keeps the category trail and the camera while the new car is
        // shown.
        selectCar(PlayerData.car_current, false);
    }

    /// <summary>
    /// Makes the shown owned car the active one and pushes only car_current.
    /// </summary>
    public void selectCarForControll()
    {
        selectCarWindow_Select.SetActive(false);
        footer_main.SetActive(true);
        
        PlayerData.car_current = carUpgrade.carName;

        Dictionary<string, string> dataToSend = new Dictionary<string, string>();
        dataToSend.Add("car_current", PlayerData.car_current);
        AccountManager.instance.updateData(dataToSend);
        
    }

    /// <summary>
    /// Re-entry guard for buyItem. Nothing in buyItem clears it; isBuyProcessEnable(false) does.
    /// </summary>
    public bool isBuyProcess;
    public void buyItem(string itemID){
        if (isBuyProcess)
            return;
        isBuyProcess = true;
        if(PlayerData.getItem(itemID) != null && !PlayerData.getItem(itemID).isAvailable){
            return;
        }
        CatalogLocal.CatalogLocalItem item;

        // For Clirens and Radius the itemID is the slider value as text, so the price comes from
        // the catalog entry named after the category.
        if (category_currID == "Clirens" || category_currID == "Radius")
        {
            item = PlayerData.getItem(category_currID);
        }
        else
        {
            // Re-arms the list rebuild for list categories only.
            isCanUpdate = true;
            item = PlayerData.getItem(itemID);
        }


        // Prices are stored as text and parsed at each use.
        if (item.priceType == "SC" && PlayerData.money < int.Parse(item.price))
        {
            UI_Controller.instance.openDialogMoney(int.Parse(item.price) - PlayerData.money, "SC");
            return;
        }
        if (item.priceType == "GC" && PlayerData.gold < int.Parse(item.price))
        {
            UI_Controller.instance.openDialogMoney(int.Parse(item.price) - PlayerData.gold, "GC");
            return;
        }
        // Tire and Disc go through purchaseItem; every other category deducts currency directly
        // with subVC and shows a buying alert.
        if(category_currID == "Tire" || category_currID == "Disc"){
            AccountManager.instance.purchaseItem(item.ItemId, item.priceType, int.Parse(item.price), true);
        }else{
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("t_buying"));
            AccountManager.instance.subVC(int.Parse(item.price), item.priceType);
        }
        // The item is installed right after the charge.
        installItem(itemID);
        playSound();
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("garage", "buy", "" + category_currID, 1);
        }
    }

    /// <summary>
    /// Picks the clip by category and falls back to audio_Color for unknown ones. isCar overrides
    /// the choice with the car clip.
    /// </summary>
    void playSound(bool isCar = false){
        AudioClip audio = audio_Color;
        switch (category_currID)
        {
            case "Color": audio = audio_Color; break;
            case "Sticker": audio = audio_Sticker; break;
            case "Tire": audio = audio_Tire; break;
            case "Disc": audio = audio_Disc; break;
            case "Clirens": audio = audio_Clirens; break;
            case "Radius": audio = audio_Radius; break;
        }
        if (isCar)
        {
            audio = audio_Car;
        }
        audioSource.clip = audio;
        audioSource.Play();
    }

    bool isDialog;
    /// <summary>
    /// Writes the item into the current car's character array through setChar, using
    /// category_currID as the slot. It then re-applies the whole array so the shown car reflects
    /// the change.
    /// </summary>
    public void installItem(string itemID){

        if(category_currID != "Clirens" && category_currID != "Radius"){
            isCanUpdate = true;
        }
        PlayerData.getCurrentCar().setChar(itemID, category_currID, false, true);

        isDialog = true;

        carUpgrade.setup(PlayerData.carData[PlayerData.getCurrentCarID()].carCharacter);
    }
    /// <summary>
    /// Only stickers can be removed; in other categories this does nothing.
    /// </summary>
    public void deinstallItem(string itemID){
        if(category_currID == "Sticker")
            PlayerData.getCurrentCar().setChar(itemID, category_currID, true, true);
    }

    /// <summary>
    /// Applies a change to a copy of the current car's character array and shows it on carUpgrade,
    /// leaving PlayerData unchanged. Slider values map back from 0..1 to min..max: 0.5 with min 0.2
    /// and max 0.4 gives 0.3.
    /// </summary>
    public void previewItem(string itemID){
        if (category_currID == "Main")
            return;
        CarData data = new CarData();
        data.carCharacter = new string[PlayerData.carData[PlayerData.getCurrentCarID()].carCharacter.Length];
        PlayerData.carData[PlayerData.getCurrentCarID()].carCharacter.CopyTo(data.carCharacter, 0);



        float valueClirens = carUpgrade.min_Clirens + (carUpgrade.max_Clirens - carUpgrade.min_Clirens) * clirens.value;
        float valueRadius = carUpgrade.min_Radius + (carUpgrade.max_Radius - carUpgrade.min_Radius) * radius.value;
        // Clearance and radius come from the sliders either when they are the current category or
        // when the item id names them. Any other id goes into the current category's slot.
        if (category_currID == "Clirens")
        {
            data.setChar(valueClirens.ToString(), category_currID, false, false);
        }else if (category_currID == "Radius")
        {
            data.setChar(valueRadius.ToString(), category_currID, false, false);
        }else if (itemID == "Clirens")
        {
            data.setChar(valueClirens.ToString(), "Clirens", false, false);
        }else if (itemID == "Radius")
        {
            data.setChar(valueRadius.ToString(), "Radius", false, false);
        }
        else
        {
            data.setChar(itemID, category_currID, false, false);
        }
        Debug.Log("previewData.carCharacter: " + data.carCharacter.ToStringFull());
        carUpgrade.setup(data.carCharacter);

        if (category_currID == "Clirens"){
            btn_Clirens.SetActive(true);
        }
        if (category_currID == "Radius"){
            btn_Radius.SetActive(true);
        }

        // The scroll header shows only while previewing an unavailable item.
        header_scrollView.SetActive(!PlayerData.getItem(itemID).isAvailable);
    }
    /// <summary>
    /// Converts the slider to an absolute radius and buys it. buyItem prices the purchase from the
    /// Radius catalog entry, and installItem stores the value string.
    /// </summary>
    public void setRadius()
    {
        btn_Radius.SetActive(false);
        float value = carUpgrade.min_Radius + (carUpgrade.max_Radius - carUpgrade.min_Radius) * radius.value;
        buyItem(value.ToString());
    }
    public void setClirens()
    {
        btn_Clirens.SetActive(false);
        float value = carUpgrade.min_Clirens + (carUpgrade.max_Clirens - carUpgrade.min_Clirens) * clirens.value;
        buyItem(value.ToString());
    }

    /// <summary>
    /// A car already at full health only gets resetRepair. Otherwise price_Repair in SC is charged
    /// when the balance exceeds it; if not, the money dialog asks for the difference.
    /// </summary>
    public void repair(){
        if(carUpgrade.GetComponent<VehicleDamage>().currentHealth == carUpgrade.GetComponent<VehicleDamage>().vehicleHealth){
            resetRepair();
            return;
        }
        if (PlayerData.money > price_Repair)
        {
            AccountManager.instance.subVC(price_Repair, "SC");
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_починили"));
            
            resetRepair();
            if (GoogleAnalyticsV3.instance)
            {
                GoogleAnalyticsV3.instance.LogEvent("service", "repairs", "garage", 1);
            }
        }
        else
        {
            UI_Controller.instance.openDialogMoney(price_Repair - PlayerData.money, "SC");
        }
    }

    /// <summary>
    /// A full tank returns without any action, and otherwise price_Fuel is charged the same way as
    /// a repair.
    /// </summary>
    public void fuel(){
        if (carUpgrade.GetComponent<FuelController2>().fuelCurr == carUpgrade.GetComponent<FuelController2>().fuelMax)
        {
            return;
        }
        if (PlayerData.money > price_Fuel)
        {
            AccountManager.instance.subVC(price_Fuel, "SC");
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_заправили"));
            
            resetFuel();
            if (GoogleAnalyticsV3.instance)
            {
                GoogleAnalyticsV3.instance.LogEvent("service", "refuel", "garage", 1);
            }
        }
        else
        {
            UI_Controller.instance.openDialogMoney(price_Fuel - PlayerData.money, "SC");
        }
    }

    /// <summary>
    /// Sets the buyItem re-entry guard directly.
    /// </summary>
    public void isBuyProcessEnable(bool isEnable)
    {
        isBuyProcess = isEnable;
    }

    public void updateTimer()
    {
    }

    public void play(){        
        
    }

    public void settings(){
        
    }
}
