/*
 * Drives the car upgrade screen. It collects the upgrade tiles in the scene, marks each as
 * installed or for sale on the current car, and fills the info panel and prices when a tile is
 * opened. Buying checks the chosen currency against the rounded price and either opens a top-up
 * dialog for the shortfall or deducts the price. It then installs the item into the current car's
 * data and refreshes both the tile list and the open panel. The static instance is null until
 * Start runs.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;

public class MenuAvto_Inside : MonoBehaviour
{

    public static MenuAvto_Inside instance;

    public MenuAvto_Inside_Info infoWindow;

    public MenuAvto_Inside_Item[] items;

    public Sprite img_UAZ;
    public Sprite img_KAMAZ;
    public Sprite img_JEEP;
    public Sprite img_WAGON;
    public Sprite img_FURGON;
    public Sprite img_ZIL;
    public Sprite img_HUMMER;
    public Sprite img_CANIS;
    public Sprite img_BUGGY;

    public Text txt_money;
    public Text txt_gold;

    public string itemID;
    public CatalogLocal.CatalogLocalItem item;

    private MenuAvto_Inside_Item item_opened;

    private static Dictionary<string, int> abv;

    void Start()
    {
        instance = this;
        this.init();
    }

    void Update()
    {
    }

    private void init()
    {
        // Runs once from Start, so only tiles active at that moment are ever included in items.
        this.items = FindObjectsOfType<MenuAvto_Inside_Item>();
    }

    /// <summary>
    /// Every tile is reset first so that tile setup's once-per-reset guard starts clean. Each tile
    /// then rebuilds its ID from the current car before the catalog lookup. The title is the
    /// localized display name plus the ID's last character, the item level.
    /// </summary>
    public void setup()
    {
        Localisation local = FindObjectOfType<Localisation>();

        //сбросим visible_item
        for (int a = 0; a < this.items.Length; a++)
            this.items[a].reset();

        //устанавливаем цвет и фоновое состояние
        for (int a = 0; a < this.items.Length; a++)
        {
            this.items[a].init();

            // The tile whose object is named Car gets no catalog lookup; it shows the car icon set
            // in its own init.
            if (items[a].gameObject.name != "Car")
            {
                CatalogLocal.CatalogLocalItem item_c = PlayerData.getItem(this.items[a].itemID);
                this.items[a].setup(
                    PlayerData.isInCar(PlayerData.car_current, this.items[a].itemID),
                    local.GetText(item_c.DisplayName) + " " + item_c.ItemId.Substring(item_c.ItemId.Length - 1, 1),
                    item_c.img);
            }
        }
    }

    /// <summary>
    /// Shows price and stats for the tile's item against its previous level. That level is the
    /// linked item_prev tile, or otherwise the same ID with its last character replaced by 0, e.g.
    /// X3 becomes X0.
    /// </summary>
    public void openInfo(MenuAvto_Inside_Item item_)
    {
        this.item_opened = item_;

        infoWindow.gameObject.SetActive(true);

        itemID = item_.itemID;
        item = PlayerData.getItem(itemID);

        this.txt_money.text = string.Empty + Mathf.RoundToInt(item.price_SC);
        this.txt_gold.text = string.Empty + Mathf.RoundToInt(item.price_GC);

        string itemID_prev = string.Empty;
        if (item_.item_prev != null)
            itemID_prev = item_.item_prev.itemID;
        else
            itemID_prev = this.itemID.Substring(0, this.itemID.Length - 1) + "0";

        this.infoWindow.openInfo(item, PlayerData.getItem(itemID_prev));

        // Price labels are shown only when the previous level is installed on the current car, so
        // levels must be bought in order.
        if (PlayerData.isInCar(PlayerData.getCurrentCar().carCharacter[0], itemID_prev))
        {
            this.txt_money.transform.parent.gameObject.SetActive(true);
            this.txt_gold.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            this.txt_money.transform.parent.gameObject.SetActive(false);
            this.txt_gold.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Maps the current car's name in slot 0 to its sprite; any other name gives null.
    /// </summary>
    public Sprite getIconCar()
    {
        switch (PlayerData.getCurrentCar().carCharacter[0])
        {
            case "UAZ":
                return this.img_UAZ;
            case "KAMAZ":
                return this.img_KAMAZ;
            case "WAGON":
                return this.img_WAGON;
            case "ZIL":
                return this.img_ZIL;
            case "JEEP":
                return this.img_JEEP;
            case "HAMMER":
                return this.img_HUMMER;
            case "CANIS":
                return this.img_CANIS;
            case "BUGGY":
                return this.img_BUGGY;
        }

        return null;
    }

    /// <summary>
    /// Prices are rounded before the check, e.g. a gold price of 149.6 becomes 150; with 120 gold
    /// the dialog asks for 30 more and nothing is installed.
    /// </summary>
    public void buyItem(bool isGold)
    {
        if (isGold)
        {
            if (PlayerData.gold < Mathf.RoundToInt(item.price_GC))
            {
                UI_Controller.instance.openDialogMoney(Mathf.RoundToInt(item.price_GC) - PlayerData.gold, "GC");
                return;
            }
            AccountManager.instance.subVC(Mathf.RoundToInt(item.price_GC), "GC");
        }
        else
        {
            if (PlayerData.money < Mathf.RoundToInt(item.price_SC))
            {
                UI_Controller.instance.openDialogMoney(Mathf.RoundToInt(item.price_SC) - PlayerData.money, "SC");
                return;
            }
            AccountManager.instance.subVC(Mathf.RoundToInt(item.price_SC), "SC");
        }

        this.installItem();
    }

    /// <summary>
    /// Writes the bought item into the current car's data under its subclass, then re-runs setup
    /// and openInfo so the tiles and panel show the new state.
    /// </summary>
    private void installItem()
    {
        CarData carData = PlayerData.getCurrentCar();
        carData.setChar(item.ItemId, getCSubClass(item.ItemId), false, true);
        this.setup();

        this.openInfo(item_opened);
    }

    /// <summary>
    /// Returns the text between the first and second underscore, e.g. UAZ_engine_3 gives engine.
    /// With one underscore it returns everything after it, and with none it returns an empty
    /// string. The status 1 check comes before status 0, so the first underscore itself is never
    /// appended.
    /// </summary>
    private string getCSubClass(string str_class)
    {
        string str_sub = string.Empty;

        char[] chars = str_class.ToCharArray();

        int status = 0;//0 - before the first _, 1 - in the sub class, 2 - past it

        for (int a = 0; a < chars.Length; a++)
        {
            if (status == 1)
            {
                if (chars[a].ToString() != "_")
                    str_sub += chars[a].ToString();
                else
                    status = 2;
            }
            if (status == 0)
                if (chars[a].ToString() == "_")
                    status = 1;
        }

        Debug.Log("str_sub: " + str_sub);

        return str_sub;
    }


}
