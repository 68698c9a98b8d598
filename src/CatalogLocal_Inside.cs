/*
 * Expands each upgrade template in its Inspector list into six levelled catalog items and appends
 * them to CatalogLocal's shared list. init runs half a second after Start and needs
 * CatalogLocal.instance to be set by then. For each template it builds a base vector of eight
 * stats plus two prices and a matching multiplier vector. generateItems then compounds the
 * multipliers level by level.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[SerializeField]
public class CatalogLocal_Inside : MonoBehaviour
{
    [Serializable]
    public class CatalogLocalItem_Inside : CatalogItem
    {
        public string price_SC;
        public string price_GC;
        public Sprite img;
        public float power;
        public float speed;
        public float fuel;
        public float fuelConsum;
        public float strength;
        public float repair;
        public float carry;
        public float winch;
        public float price_SC_k;
        public float price_GC_k;
        public float power_k;
        public float speed_k;
        public float fuel_k;
        public float fuelConsum_k;
        public float strength_k;
        public float repair_k;
        public float carry_k;
        public float winch_k;
    }

    public static CatalogLocal_Inside instance;
    public List<CatalogLocal.CatalogLocalItem> items = new List<CatalogLocal.CatalogLocalItem>(1);

    // Use this for initialization
    void Start()
    {
        instance = this;
        Invoke("init", 0.5f);
    }

    void init() {
        // Slots 0–7 are stats, 8 is price_SC and 9 is price_GC. Both arrays are reused across
        // templates, and generateItems changes baseValues in place, which is why every slot is
        // reset or overwritten at the top of each pass.
        float[] baseValues = new float[10];
        float[] multipliers = new float[10];
        for (int i = 0; i < items.Count; i++) {
            if (items[i] != null) {
                baseValues[0] = 0;
                baseValues[1] = 0;
                baseValues[2] = 0;
                baseValues[3] = 0;
                baseValues[4] = 0;
                baseValues[5] = 0;
                baseValues[6] = 0;
                baseValues[7] = 0;

                // A stat starts at 1 only when its multiplier is positive; otherwise it stays 0 at
                // every level, since 0 times any multiplier is 0.
                if (items[i].power_k > 0) {
                    baseValues[0] = 1;
                }
                if (items[i].speed_k > 0) {
                    baseValues[1] = 1;
                }
                if (items[i].fuel_k > 0) {
                    baseValues[2] = 1;
                }
                if (items[i].fuelConsum_k > 0) {
                    baseValues[3] = 1;
                }
                if (items[i].strength_k > 0) {
                    baseValues[4] = 1;
                }
                if (items[i].repair_k > 0) {
                    baseValues[5] = 1;
                }
                if (items[i].carry_k > 0) {
                    baseValues[6] = 1;
                }
                if (items[i].winch_k > 0) {
                    baseValues[7] = 1;
                }
                baseValues[8] = items[i].price_SC;
                baseValues[9] = items[i].price_GC;

                multipliers[0] = items[i].power_k;
                multipliers[1] = items[i].speed_k;
                multipliers[2] = items[i].fuel_k;
                multipliers[3] = items[i].fuelConsum_k;
                multipliers[4] = items[i].strength_k;
                multipliers[5] = items[i].repair_k;
                multipliers[6] = items[i].carry_k;
                multipliers[7] = items[i].winch_k;
                multipliers[8] = items[i].price_SC_k;
                multipliers[9] = items[i].price_GC_k;

                // Level 0 of a template with ItemId X becomes X_0 and the last level X_5, the same
                // suffix form that getCarDefaultSettings uses for a car's starting items.
                CatalogLocal.instance.items.AddRange(generateItems(6, items[i].ItemId, items[i].ItemClass, items[i].DisplayName, items[i].price, items[i].priceType, items[i].img, baseValues, multipliers));
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns num items whose values compound, so level i holds the base times k to the power i.
    /// For example, power_k 1.2 gives power 1, 1.2, 1.44, 1.728, 2.0736, 2.48832, and price_SC 100
    /// with price_SC_k 1.5 gives 100, 150, 225, 337.5, 506.25, 759.375.
    /// </summary>
    List<CatalogLocal.CatalogLocalItem> generateItems(int num, string prefix_id, string itemClass, string itemDisplayName, string price, string priceType, Sprite img, float[] v, float[] k) {
        List<CatalogLocal.CatalogLocalItem> itemsNew = new List<CatalogLocal.CatalogLocalItem>();
        for (int i = 0; i < num; i++) {
            CatalogLocal.CatalogLocalItem item = new CatalogLocal.CatalogLocalItem();
            item.ItemId = prefix_id + "_" + i;
            item.ItemClass = itemClass;
            item.DisplayName = itemDisplayName;
            item.img = img;
            // Level 0 keeps the base values and only later levels multiply, so a multiplier of 0
            // zeroes that value from level 1 on.
            if (i > 0) {
                v[0] *= k[0];
                v[1] *= k[1];
                v[2] *= k[2];
                v[3] *= k[3];
                v[4] *= k[4];
                v[5] *= k[5];
                v[6] *= k[6];
                v[7] *= k[7];
                v[8] *= k[8];
                v[9] *= k[9];
            }
            item.power = v[0];
            item.speed = v[1];
            item.fuel = v[2];
            item.fuelConsum = v[3];
            item.strength = v[4];
            item.repair = v[5];
            item.carry = v[6];
            item.winch = v[7];
            item.price_SC = v[8];
            item.price_GC = v[9];

            itemsNew.Add(item);
        }

        return itemsNew;
    }
}
