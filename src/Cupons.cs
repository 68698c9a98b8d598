/*
 * Holds coupons defined in the Inspector and keeps them alive across scene loads. Each coupon
 * grants money, gold and up to four cars and four items. PlayerData.getCupon looks them up by
 * ItemId through the static instance.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[SerializeField]
public class Cupons : MonoBehaviour
{
    [Serializable]
    public class Cupon
    {
        public string ItemId;
        public int money;
        public int gold;
        public string car_1;
        public string car_2;
        public string car_3;
        public string car_4;

        public string item_1;
        public string item_2;
        public string item_3;
        public string item_4;
        /// <summary>
        /// These lists are filled in Start from the four numbered fields, so they are empty until
        /// Start has run.
        /// </summary>
        [HideInInspector]
        public List<string> cars;
        [HideInInspector]
        public List<string> items;
    }
    public static Cupons instance;
    public List<Cupon> cupons = new List<Cupon>(1);


    // Use this for initialization
    void Start()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        for (int i = 0; i < cupons.Count; i++) {
            cupons[i].cars = new List<string>();
            cupons[i].items = new List<string>();
            // Only IDs longer than one character count, so a blank field or a single-character
            // placeholder such as 0 is left out. For example, car_1 of car_a and car_2 of 0 give
            // cars = [car_a].
            if (cupons[i].car_1.Length > 1) {
                cupons[i].cars.Add(cupons[i].car_1);
            }
            if (cupons[i].car_2.Length > 1) {
                cupons[i].cars.Add(cupons[i].car_2);
            }
            if (cupons[i].car_3.Length > 1) {
                cupons[i].cars.Add(cupons[i].car_3);
            }
            if (cupons[i].car_4.Length > 1) {
                cupons[i].cars.Add(cupons[i].car_4);
            }

            if (cupons[i].item_1.Length > 1) {
                cupons[i].items.Add(cupons[i].item_1);
            }
            if (cupons[i].item_2.Length > 1) {
                cupons[i].items.Add(cupons[i].item_2);
            }
            if (cupons[i].item_3.Length > 1) {
                cupons[i].items.Add(cupons[i].item_3);
            }
            if (cupons[i].item_4.Length > 1) {
                cupons[i].items.Add(cupons[i].item_4);
            }
        }
    }
}
