using UnityEngine;
using UnityEngine.Purchasing;
using System;
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine.Purchasing.Security;

using UnityEngine.SceneManagement;

public class IAPManager : MonoBehaviour, IStoreListener {

	public IStoreController controller;
    IExtensionProvider extensions;
	public static IAPManager instance;

	public string _idCar;

	public static string ID_KAMAZ = "KAMAZ";
	public static string ID_JEEP = "JEEP";
	public static string ID_BUGGY = "BUGGY";
	public static string ID_HUMMER = "HAMMER";
	public static string ID_WAGON = "WAGON";
	public static string ID_RANCHER = "RANCHER";
	public static string ID_FURGON = "FURGON";
	public static string ID_GELIC = "GELIC";
	public static string ID_ZIL = "ZIL";
	public static string ID_VOLVO = "VOLVO";
	public static string ID_URAL = "URAL";
	public static string ID_WOLF = "CANIS";

	public static string ID_STARTPACK = "START";
	public static string ID_3in1 = "3in1";

	public static string ID_GOLDPACK_1 = "gold_pack1";
	public static string ID_GOLDPACK_2 = "gold_pack2";
	public static string ID_GOLDPACK_3 = "gold_pack3";
	public static string ID_GOLDPACK_4 = "gold_pack4";
	public static string ID_GOLDPACK_5 = "gold_pack5";

	public static string ID_BUCKSPACK_1 = "BUCKS_pack1";
	public static string ID_BUCKSPACK_2 = "BUCKS_pack2";
	public static string ID_BUCKSPACK_3 = "BUCKS_pack3";
	public static string ID_BUCKSPACK_4 = "BUCKS_pack4";
	public static string ID_BUCKSPACK_5 = "BUCKS_pack5";


	private static string Apple_KAMAZ="KAMAZ";
	private static string Apple_JEEP="JEEP";
	private static string Apple_BUGGY="BUGGY";
	private static string Apple_HUMMER="HUMMER";
	private static string Apple_WAGON="WAGON";
	private static string Apple_RANCHER="RANCHER";
	private static string Apple_FURGON="FURGON";
	private static string Apple_GELIC="GELIC";
	private static string Apple_ZIL="ZIL";
	private static string Apple_VOLVO="VOLVO";
	private static string Apple_URAL="URAL";
	private static string Apple_WOLF="WOLF";

	private static string Apple_STARTPACK="START";
	private static string Apple_3in1="3in1";

	private static string Apple_GOLDPACK_1="gold_pack1";
	private static string Apple_GOLDPACK_2="gold_pack2";
	private static string Apple_GOLDPACK_3="gold_pack3";
	private static string Apple_GOLDPACK_4="gold_pack4";
	private static string Apple_GOLDPACK_5="gold_pack5";

	private static string Apple_BUCKSPACK_1="BUCKS_pack1";
	private static string Apple_BUCKSPACK_2="BUCKS_pack2";
	private static string Apple_BUCKSPACK_3="BUCKS_pack3";
	private static string Apple_BUCKSPACK_4="BUCKS_pack4";
	private static string Apple_BUCKSPACK_5="BUCKS_pack5";


	private static string GP_KAMAZ="wos_kamaz";
	private static string GP_JEEP="wos_jp";
	private static string GP_BUGGY="wos_buggy";
	private static string GP_HUMMER="wos_hummer";
	private static string GP_WAGON="wos_wagon";
	private static string GP_RANCHER="wos_rancher";
	private static string GP_FURGON="wos_furgon";
	private static string GP_GELIC="wos_gelic";
	private static string GP_ZIL="wos_zil";
	private static string GP_VOLVO="wos_volvo";
	private static string GP_URAL="wos_ural";
	private static string GP_WOLF="wos_wolf";

	private static string GP_STARTPACK="wos_startpack";
	private static string GP_3in1="wos_3in1";

	private static string GP_GOLDPACK_1="wos_gold_pack1";
	private static string GP_GOLDPACK_2="wos_gold_pack2";
	private static string GP_GOLDPACK_3="wos_gold_pack3";
	private static string GP_GOLDPACK_4="wos_gold_pack4";
	private static string GP_GOLDPACK_5="wos_gold_pack5";

	private static string GP_BUCKSPACK_1="wos_bucks_pack1";
	private static string GP_BUCKSPACK_2="wos_bucks_pack2";
	private static string GP_BUCKSPACK_3="wos_bucks_pack3";
	private static string GP_BUCKSPACK_4="wos_bucks_pack4";
	private static string GP_BUCKSPACK_5="wos_bucks_pack5";

	public void Start(){
		if(instance!=null){
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(this);
		instance=this;
		var module = StandardPurchasingModule.Instance();
		var builder = ConfigurationBuilder.Instance(module);
		#region cars
			builder.AddProduct(ID_BUGGY, ProductType.NonConsumable, new IDs
				{
					{ Apple_BUGGY,   AppleAppStore.Name },
					{ GP_BUGGY , GooglePlay.Name },
				});
			builder.AddProduct(ID_FURGON, ProductType.NonConsumable, new IDs
				{
					{ Apple_FURGON,   AppleAppStore.Name },
					{ GP_FURGON , GooglePlay.Name },
				});
			builder.AddProduct(ID_GELIC, ProductType.NonConsumable, new IDs
				{
					{ Apple_GELIC,   AppleAppStore.Name },
					{ GP_GELIC , GooglePlay.Name },
				});
			builder.AddProduct(ID_HUMMER, ProductType.NonConsumable, new IDs
				{
					{ Apple_HUMMER,   AppleAppStore.Name },
					{ GP_HUMMER , GooglePlay.Name },
				});
			builder.AddProduct(ID_JEEP, ProductType.NonConsumable, new IDs
				{
					{ Apple_JEEP,   AppleAppStore.Name },
					{ GP_JEEP , GooglePlay.Name },
				});
			builder.AddProduct(ID_KAMAZ, ProductType.NonConsumable, new IDs
				{
					{ Apple_KAMAZ,   AppleAppStore.Name },
					{ GP_KAMAZ , GooglePlay.Name },
				});
			builder.AddProduct(ID_RANCHER, ProductType.NonConsumable, new IDs
				{
					{ Apple_RANCHER,   AppleAppStore.Name },
					{ GP_RANCHER , GooglePlay.Name },
				});
			builder.AddProduct(ID_URAL, ProductType.NonConsumable, new IDs
				{
					{ Apple_URAL,   AppleAppStore.Name },
					{ GP_URAL , GooglePlay.Name },
				});
			builder.AddProduct(ID_VOLVO, ProductType.NonConsumable, new IDs
				{
					{ Apple_VOLVO,   AppleAppStore.Name },
					{ GP_VOLVO , GooglePlay.Name },
				});
			builder.AddProduct(ID_WAGON, ProductType.NonConsumable, new IDs
				{
					{ Apple_WAGON,   AppleAppStore.Name },
					{ GP_WAGON , GooglePlay.Name },
				});
			builder.AddProduct(ID_WOLF, ProductType.NonConsumable, new IDs
				{
					{ Apple_WOLF,   AppleAppStore.Name },
					{ GP_WOLF , GooglePlay.Name },
				});
			builder.AddProduct(ID_ZIL, ProductType.NonConsumable, new IDs
				{
					{ Apple_ZIL,   AppleAppStore.Name },
					{ GP_ZIL , GooglePlay.Name },
				});
		#endregion
		#region vc
			builder.AddProduct(ID_BUCKSPACK_1, ProductType.Consumable, new IDs
				{
					{ Apple_BUCKSPACK_1,   AppleAppStore.Name },
					{ GP_BUCKSPACK_1 , GooglePlay.Name },
				});
			builder.AddProduct(ID_BUCKSPACK_2, ProductType.Consumable, new IDs
				{
					{ Apple_BUCKSPACK_2,   AppleAppStore.Name },
					{ GP_BUCKSPACK_2 , GooglePlay.Name },
				});
			builder.AddProduct(ID_BUCKSPACK_3, ProductType.Consumable, new IDs
				{
					{ Apple_BUCKSPACK_3,   AppleAppStore.Name },
					{ GP_BUCKSPACK_3 , GooglePlay.Name },
				});
			builder.AddProduct(ID_BUCKSPACK_4, ProductType.Consumable, new IDs
				{
					{ Apple_BUCKSPACK_4,   AppleAppStore.Name },
					{ GP_BUCKSPACK_4 , GooglePlay.Name },
				});
			builder.AddProduct(ID_BUCKSPACK_5, ProductType.Consumable, new IDs
				{
					{ Apple_BUCKSPACK_5,   AppleAppStore.Name },
					{ GP_BUCKSPACK_5 , GooglePlay.Name },
				});

			builder.AddProduct(ID_GOLDPACK_1, ProductType.Consumable, new IDs
				{
					{ Apple_GOLDPACK_1,   AppleAppStore.Name },
					{ GP_GOLDPACK_1 , GooglePlay.Name },
				});
			builder.AddProduct(ID_GOLDPACK_2, ProductType.Consumable, new IDs
				{
					{ Apple_GOLDPACK_2,   AppleAppStore.Name },
					{ GP_GOLDPACK_2 , GooglePlay.Name },
				});
			builder.AddProduct(ID_GOLDPACK_3, ProductType.Consumable, new IDs
				{
					{ Apple_GOLDPACK_3,   AppleAppStore.Name },
					{ GP_GOLDPACK_3 , GooglePlay.Name },
				});
			builder.AddProduct(ID_GOLDPACK_4, ProductType.Consumable, new IDs
				{
					{ Apple_GOLDPACK_4,   AppleAppStore.Name },
					{ GP_GOLDPACK_4 , GooglePlay.Name },
				});
			builder.AddProduct(ID_GOLDPACK_5, ProductType.Consumable, new IDs
				{
					{ Apple_GOLDPACK_5,   AppleAppStore.Name },
					{ GP_GOLDPACK_5 , GooglePlay.Name },
				});

		#endregion

		#region packs
			builder.AddProduct(ID_STARTPACK, ProductType.NonConsumable, new IDs
				{
					{ Apple_STARTPACK,   AppleAppStore.Name },
					{ GP_STARTPACK , GooglePlay.Name },
				});
			builder.AddProduct(ID_3in1, ProductType.NonConsumable, new IDs
				{
					{ Apple_3in1,   AppleAppStore.Name },
					{ GP_3in1 , GooglePlay.Name },
				});
		#endregion

        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Store the controller & extensions
        // They will also be passed to ProcessPurchase where you can identify
        // the purchased product and its transaction ID.
        this.controller = controller;
        this.extensions = extensions;


        // Displaying Product Title & Description & Price
        foreach(Product p in controller.products.all){
            Debug.Log(p.metadata.localizedTitle);
            Debug.Log(p.metadata.localizedDescription);
            Debug.Log(p.metadata.localizedPriceString);
        }

        // Restore Transaction
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => {
            if (result) {
                // This does not mean anything was restored,
                // merely that the restoration process succeeded.
            }
            else {
                // Restoration failed.
            }
        });

		if(IAPPackManager.instance!=null){
			IAPPackManager.instance.Init();
		}
    }
	public void BuyCarInGarage(){
		controller.InitiatePurchase(_idCar);
	}
	public void OnPurchaseClicked(string productId)
	{
		controller.InitiatePurchase(productId);
	}
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
    }


	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		var validPurchase = true; // Presume valid for platforms with no R.V.

		// Unity IAP's validation logic is only included on these platforms.
		#if UNITY_ANDROID || UNITY_IOS || UNITY_STANDALONE_OSX

		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);

		try {
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var result = validator.Validate(e.purchasedProduct.receipt);
			// For informational purposes, we list the receipt(s)
			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in result) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			validPurchase = false;
		}
		#endif

		if (validPurchase) {
			Analytics.Transaction(e.purchasedProduct.definition.id, e.purchasedProduct.metadata.localizedPrice, e.purchasedProduct.metadata.isoCurrencyCode, e.purchasedProduct.receipt.ToString(), null);
			//GoogleAnalytics
			if (GoogleAnalyticsV3.instance) {
				GoogleAnalyticsV3.instance.LogTransaction(new TransactionHitBuilder()
					.SetTransactionID(e.purchasedProduct.definition.id)
					.SetAffiliation("Store")
					.SetRevenue((double)e.purchasedProduct.metadata.localizedPrice)
					.SetTax(0)
					.SetShipping(0)
					.SetCurrencyCode(e.purchasedProduct.metadata.isoCurrencyCode));
			}
			#region VC
			if (String.Equals (e.purchasedProduct.definition.id, ID_GOLDPACK_5, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(5000, "GC");
			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_GOLDPACK_4, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(2000, "GC");
			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_GOLDPACK_3, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(1000, "GC");

			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_GOLDPACK_2, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(500, "GC");

			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_GOLDPACK_1, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(200, "GC");

			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_BUCKSPACK_5, StringComparison.Ordinal)) {

				AccountManager.instance.addVC(500000, "SC");
			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_BUCKSPACK_4, StringComparison.Ordinal)) {

				AccountManager.instance.addVC(200000, "SC");

			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_BUCKSPACK_3, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(100000, "SC");

			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_BUCKSPACK_2, StringComparison.Ordinal)) {

				AccountManager.instance.addVC(50000, "SC");

			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_BUCKSPACK_1, StringComparison.Ordinal)) {
				AccountManager.instance.addVC(20000, "SC");

			}
			#endregion

			#region CARS
			if (String.Equals (e.purchasedProduct.definition.id, ID_BUGGY, StringComparison.Ordinal)) {
				BuyCar("BUGGY");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_KAMAZ, StringComparison.Ordinal)) {
				BuyCar("KAMAZ");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_HUMMER, StringComparison.Ordinal)) {
				BuyCar("HAMMER");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_WAGON, StringComparison.Ordinal)) {
				BuyCar("WAGON");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_JEEP, StringComparison.Ordinal)) {
				BuyCar("JEEP");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_URAL, StringComparison.Ordinal)) {
				BuyCar("URAL");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_RANCHER, StringComparison.Ordinal)) {
				BuyCar("RANCHER");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_WOLF, StringComparison.Ordinal)) {
				BuyCar("CANIS");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_FURGON, StringComparison.Ordinal)) {
				BuyCar("FURGON");
			}
			else if (String.Equals (e.purchasedProduct.definition.id, ID_ZIL, StringComparison.Ordinal)) {
				BuyCar("ZIL");
			}
			#endregion
			if (String.Equals (e.purchasedProduct.definition.id, ID_STARTPACK, StringComparison.Ordinal)) {
				BuyStartPack();
			}
			if (String.Equals (e.purchasedProduct.definition.id, ID_3in1, StringComparison.Ordinal)) {
				Buy3in1();
			}
		}
		if(IAPPackManager.instance!=null){
			IAPPackManager.instance.Init();
		}
		return PurchaseProcessingResult.Complete;
	}
	void BuyStartPack(){
		BuyCar("KAMAZ");
		BuyCar("BUGGY");
		AccountManager.instance.addVC(300,"GC");
		AccountManager.instance.addVC(30000,"SC");
	}
	void Buy3in1(){
		BuyCar("JEEP");
		BuyCar("BUGGY");
		BuyCar("WAGON");

	}
	public static void BuyCar(string carName){
		CarData car=new CarData();
		car.carCharacter=PlayerData.getCarDefaultSettings(carName);
		car.initInside();
		PlayerData.carData.Add(car);
		var s=new Dictionary<string,string>();
		s.Add("car_"+PlayerData.carData.Count,AccountManager.parseStrToBD(car.carCharacter));
		AccountManager.instance.updateData(s);
		AccountManager_UI.instance.viewAlert("Вы получили новый внедорожник!");
	}

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
    }

}
