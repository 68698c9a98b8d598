/*
 * Keeps the local item catalog, which persists across scene loads. Its items are edited in the
 * Inspector and extend PlayFab's CatalogItem with prices, media and stat values. Start publishes
 * the instance and runs init one second later. CatalogLocal_Inside appends its generated upgrade
 * items to this same list from its own delayed init.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[SerializeField]
public class CatalogLocal : MonoBehaviour
{
    [Serializable]
    public class CatalogLocalItem : CatalogItem
    {
        [HideInInspector]
        public string state;

        public string price;
        public string priceType;
        public float price_SC;
        public float price_GC;
        public bool isAvailable = true;
        public AudioClip audioClip;
        public AudioClip audioClip_EN;
        public Sprite img;
        public Color color;
        public float specInt;
        public float cubemapInt;
        public bool isUpgradeInner;
        /// <summary>
        /// These are base stat values. The _k fields below are per-level multipliers that
        /// CatalogLocal_Inside applies when it generates upgrade levels.
        /// </summary>
        public float power;
        public float speed;
        public float fuel;
        public float fuelConsum;
        public float strength;
        public float repair;
        public float carry;
        public float winch;
        public float power_k;
        public float speed_k;
        public float fuel_k;
        public float fuelConsum_k;
        public float strength_k;
        public float repair_k;
        public float carry_k;
        public float winch_k;
        public float price_SC_k;
        public float price_GC_k;
    }
    public static CatalogLocal instance;
    public List<CatalogLocalItem> items = new List<CatalogLocalItem>(1);


    // Use this for initialization
    void Start()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        Invoke("init", 1);
    }

    void init() {
        // Generated upgrade items never get price set, so they fail the check below and carry no
        // VirtualCurrencyPrices.
        for (int i = 0; i < items.Count; i++) {
            if (items[i] != null)
            {
                // Only items with both price and priceType get a PlayFab virtual currency price; a
                // blank price, as the Inspector leaves it, counts as none; a non-numeric price throws.
                if (!string.IsNullOrEmpty(items[i].price) && items[i].priceType != null)
                {
                    items[i].VirtualCurrencyPrices = new Dictionary<string, uint>();
                    items[i].VirtualCurrencyPrices.Add(items[i].priceType, uint.Parse(items[i].price));
                }
            }
        }
    }
}
