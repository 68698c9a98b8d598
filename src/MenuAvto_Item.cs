/*
 * Fills one shop item view: setup shows one of four state panels, sets the sprite and price text,
 * and shows the icon for the price type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAvto_Item : MonoBehaviour {

	public Image img;
	public Text price;
	public GameObject icon_money;
	public GameObject icon_gold;

	public GameObject state_forBuy;
	public GameObject state_forInstall;
	public GameObject state_Installed;
	public GameObject state_NotAvailable;

	public Button btnBuy;
	public Button btnPreview;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void setup(int state, Sprite img_, string price_, string priceType)
	{
		// A state of 1 to 4 shows exactly one panel; any other value hides all four.
		state_forBuy.SetActive(state == 1);
		state_forInstall.SetActive(state == 2);
		state_Installed.SetActive(state == 3);
		state_NotAvailable.SetActive(state == 4);

		img.sprite = img_;
		price.text = price_;

		// A price type other than SC or GC hides both icons.
		icon_money.SetActive(priceType == "SC");
		icon_gold.SetActive(priceType == "GC");
	}
}
