/*
 * Shows the product's price divided by 30, times 100, rounded to two places, plus its currency
 * code. For example, 3.00 gives 10.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using SmartLocalization;

public class StartPackx3Price : MonoBehaviour {

	public string id=String.Empty;

	void OnEnable () {
		GetComponent<Text>().text = String.Empty+Math.Round((IAPManager.instance.controller.products.WithID(id).metadata.localizedPrice/30)*100,2)+" "+IAPManager.instance.controller.products.WithID(id).metadata.isoCurrencyCode;
	}

	void Update () {
	}
}
