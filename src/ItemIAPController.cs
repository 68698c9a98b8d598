/*
 * Each time the object is enabled, sets its Text to the product's localized store price, or to a
 * localized already-bought string if the product has a receipt.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class ItemIAPController : MonoBehaviour {

	public string id=String.Empty;

	void OnEnable () {
		if (!IAPManager.instance.controller.products.WithID(id).hasReceipt) {
			GetComponent<Text>().text = IAPManager.instance.controller.products.WithID(id).metadata.localizedPriceString;
		} else if(IAPManager.instance.controller.products.WithID(id).hasReceipt){
			GetComponent<Text>().text = FindObjectOfType<Localisation>().GetText("т_ужеКупили");
		}
	}

	void Update () {
	}
}
