/*
 * Fills one avatar list entry from an Avatar record: sprite, price text, a currency icon and a
 * state badge.
 */
using UnityEngine;
using UnityEngine.UI;


public class UI_Avatar_Item : MonoBehaviour {

    public Image avatar;

    public GameObject money;
    public GameObject gold;
    public Text price;

    public GameObject state_forBuy;
    public GameObject state_forInstall;
    public GameObject state_Installed;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void init(Avatar info)
    {
        
        avatar.sprite = info.img;
        price.text = "" + info.price;
        // Only "SC" shows the money icon; any other code shows gold.
        if (info.VC == "SC")
        {
            money.SetActive(true);
            gold.SetActive(false);
        }
        else
        {
            money.SetActive(false);
            gold.SetActive(true);
        }
        // All three badges are cleared first so at most one ends up shown; a state outside 1 to 3
        // shows none.
        state_forBuy.SetActive(false);
        state_forInstall.SetActive(false);
        state_Installed.SetActive(false);
        if (info.state == 1)
        {
            state_forBuy.SetActive(true);
        }
        if (info.state == 2)
        {
            state_forInstall.SetActive(true);
        }
        if (info.state == 3)
        {
            state_Installed.SetActive(true);
        }

    }
}
