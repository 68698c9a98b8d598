/*
 * One upgrade tile in the car menu. It builds its catalog ID from the current car's name,
 * itemID_buffer and its own object name, and switches between a for-sale and an installed look.
 * When a tile is installed, every tile up its item_prev chain is shown as installed too, so
 * earlier levels read as owned. init runs on enable and again from MenuAvto_Inside.setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAvto_Inside_Item : MonoBehaviour
{
    public string itemID_buffer;
    public string itemID;

    public Text title;
    public Image img;

    public GameObject state_ForBuy;
    public GameObject state_Installed;

    public MenuAvto_Inside_Item item_prev;

    private bool isItemInstalled;

    void Start()
    {
    }

    void Update()
    {
    }

    private void OnEnable()
    {
        this.init();
    }

    public void init()
    {
        if (PlayerData.getCurrentCar() == null)
            return;

        if(this == null)
            return;

        // The ID is the car name, an underscore, the buffer and the object name, e.g. car UAZ,
        // buffer X and object 2 give UAZ_X2.
        if (itemID_buffer != "Car")
            this.itemID = PlayerData.getCurrentCar().carCharacter[0] + "_" + this.itemID_buffer + this.gameObject.name;
        else
        {
            this.img.sprite = MenuAvto_Inside.instance.getIconCar();
            this.title.text = PlayerData.getCurrentCar().carCharacter[0];
        }
    }

    public void reset()
    {
        this.isItemInstalled = false;
        this.state_ForBuy.SetActive(false);
        this.state_Installed.SetActive(false);
    }

    /// <summary>
    /// State is applied only if this tile has not been marked installed since the last reset. That
    /// way a mark made through a later tile's viewInstalled survives this tile's own setup. An
    /// empty title or null sprite leaves the current one unchanged.
    /// </summary>
    public void setup(bool isInstalled, string title_ = "", Sprite img_ = null)
    {
        if (!this.isItemInstalled)
        {
            this.isItemInstalled = isInstalled;
            this.state_ForBuy.SetActive(!isInstalled);
            this.state_Installed.SetActive(isInstalled);
        }

        if (title_ != string.Empty)
            this.title.text = title_;
        if (img_ != null)
            this.img.sprite = img_;

        if (isInstalled)
            if (this.item_prev)
                this.item_prev.viewInstalled();
    }

    /// <summary>
    /// Recurses down the item_prev links, marking each earlier level installed.
    /// </summary>
    public void viewInstalled()
    {
        this.isItemInstalled = true;
        Debug.Log("viewInstalled: " + this.gameObject.name);
        if (this.item_prev)
            this.item_prev.viewInstalled();

        this.state_ForBuy.SetActive(false);
        this.state_Installed.SetActive(true);
    }

    /// <summary>
    /// Acts as a toggle: an expanded panel is collapsed. Otherwise the panel expands and loads this
    /// tile, except for the Car tile, which does nothing.
    /// </summary>
    public void openInfo()
    {
        if (MenuAvto_Inside_Info.instance.isExpand())
            MenuAvto_Inside_Info.instance.setAnim(false);
        else if (itemID_buffer != "Car")
        {
            MenuAvto_Inside_Info.instance.setAnim(true);
            MenuAvto_Inside.instance.openInfo(this);
        }
    }

}
