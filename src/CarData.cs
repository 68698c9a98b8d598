/*
 * Holds one car's setup as a 15-slot string array and derives its seven driving stats from the
 * catalog items in its upgrade slots. setChar writes one slot and, by default, saves the whole
 * array through AccountManager. initInside reads slots 10 to 14 through PlayerData.getItem, so the
 * catalog must be loaded before it runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class CarData
{
    /// <summary>
    /// Stats in order: power, speed, fuel, fuel consumption, strength, carry, winch.
    /// </summary>
    public float[] carInside = new float[7];
    /// <summary>
    /// Slot layout, as getCarDefaultSettings fills it: 0 car name, 1 color, 2–5 stickers, 6 tire, 7
    /// disc, 8 radius, 9 clirens, 10–14 the power, fuel, strength, carry and winch item IDs.
    /// </summary>
    public string[] carCharacter = new string[0];

    public void initInside() {

        Debug.Log("initInside carCharacter: " + carCharacter.ToStringFull());
        CatalogLocal.CatalogLocalItem power = PlayerData.getItem(carCharacter[10]);
        CatalogLocal.CatalogLocalItem fuel = PlayerData.getItem(carCharacter[11]);
        CatalogLocal.CatalogLocalItem strength = PlayerData.getItem(carCharacter[12]);
        CatalogLocal.CatalogLocalItem carry = PlayerData.getItem(carCharacter[13]);
        CatalogLocal.CatalogLocalItem winch = PlayerData.getItem(carCharacter[14]);
        // If any upgrade item is not in the catalog, the stats keep their previous values, which
        // are all zero for a fresh CarData.
        if (power == null || fuel == null || strength == null || carry == null || winch == null) {
            return;
        }
        carInside[0] = power.power;
        carInside[1] = power.speed;
        carInside[2] = fuel.fuel;
        // Speed and fuel consumption come from the power item, not from separate slots.
        carInside[3] = power.fuelConsum;

        carInside[4] = strength.strength;
        carInside[5] = carry.carry;
        carInside[6] = winch.winch;

    }

    public void setChar(string itemID, string itemClass, bool isDeinstall = false, bool isUpdatePlayerData = true) {
        int num = 0;
        Dictionary<string, string> data = new Dictionary<string, string>();
        Debug.Log("setChar itemID: " + itemID + "itemClass: " + itemClass);
        switch (itemClass) {
            case "Color":
                num = 1;
                break;
            case "Sticker":
                if (MenuAvto_UI.instance.sticker_currID == "Sticker_1") {
                    num = 2;
                }
                if (MenuAvto_UI.instance.sticker_currID == "Sticker_2") {
                    num = 3;
                }
                if (MenuAvto_UI.instance.sticker_currID == "Sticker_3") {
                    num = 4;
                }
                if (MenuAvto_UI.instance.sticker_currID == "Sticker_4") {
                    num = 5;
                }
                break;
            case "Tire":
                num = 6;
                break;
            case "Disc":
                num = 7;
                break;
            case "Radius":
                num = 8;
                break;
            case "Clirens":
                num = 9;
                break;
            case "power":
                num = 10;
                break;
            case "fuel":
                num = 11;
                break;
            case "strength":
                num = 12;
                break;
            case "carry":
                num = 13;
                break;
            case "winch":
                num = 14;
                break;


        }

        // An itemID of Radius or Clirens picks slot 8 or 9 whatever the class. If nothing matches,
        // num stays 0 and slot 0 is the one written.
        switch (itemID) {
            case "Radius":
                num = 8;
                break;
            case "Clirens":
                num = 9;
                break;
        }

        if (!isDeinstall) {
            carCharacter[num] = itemID;
        } else {
            carCharacter[num] = "0";
        }


        if (isUpdatePlayerData) {
            // The key uses the current car's index, not this object's: index 2 gives car_3.
            data.Add("car_" + (PlayerData.getCurrentCarID() + 1), AccountManager.parseStrToBD(carCharacter));
            AccountManager.instance.updateData(data);
        }
    }
}
