/*
 * Drives the avatar and nickname panel. updateWindow shows the player's name and picks the free or
 * paid rename button. It then destroys the previously spawned entries and builds one for each
 * avatar in SoundData whose state is above zero. Each entry's button is wired by state to buying
 * or installing, while an installed entry sets the large avatar image. installAvatar moves the
 * installed mark, informs UI_Controller, PlayerData and AccountManager, and then rebuilds the
 * list; changeUsername checks length and, on the paid path, gold.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using UnityEngine.Events;



public class UI_Avatar : MonoBehaviour {
	public static UI_Avatar instance;
    public Image avatar;
    public Text username;
    public InputField usernameInput;


    public GameObject avatarPrefab;
	public Transform avatarParent;
    public RectTransform scroll;

    public GameObject noAvatarLabel;

    public List<GameObject> listItemsGO;

    public GameObject btnChangeFree;
    public GameObject btnChangeGold;

	void Start () {
        instance = this;
	}
	
    private void changeAvatar()
    {
        
    }

    public void updateWindow(bool isResetPos=false)
    {
        Debug.Log("UI_Avatar updateWindow");


        username.text = PlayerData.username;
        usernameInput.text = PlayerData.username;

        // "Player_42" has length 9 and starts with "Player_", so renaming is free; the length
        // check keeps Substring from overrunning, and a bare "Player_" counts as paid.
        if (PlayerData.username.Length >= 8 && PlayerData.username.Substring(0, 7) == "Player_")
        {
            btnChangeFree.SetActive(true);
            btnChangeGold.SetActive(false);
        }
        else
        {
            btnChangeFree.SetActive(false);
            btnChangeGold.SetActive(true);
        }



        if (listItemsGO.Count> 0)
        {
            for (int i = 0; i < listItemsGO.Count; i++)
            {
                Destroy(listItemsGO[i]);
            }
        }
        // A fresh list drops references to the objects just destroyed.
        listItemsGO = new List<GameObject>();
        insertToScrollList();

        if (isResetPos)
        {
            initScroll();
        }

       
        
    }
    

    private void insertToScrollList()
    {
        

        for (int i = 0; i < SoundData.instance.avatars.Count; i++)
        {
            int state = SoundData.instance.avatars[i].state;
            // State 0 avatars get no entry at all.
            if (state > 0)
            {
                GameObject go = Instantiate(avatarPrefab);
                listItemsGO.Add(go);
                // localScale is reset next because reparenting can leave the instance scaled by
                // its old world scale.
                go.transform.SetParent(avatarParent);
                go.transform.localScale = Vector3.one;
                UI_Avatar_Item item = go.GetComponent<UI_Avatar_Item>();




                item.init(SoundData.instance.avatars[i]);
                Button btn = go.GetComponent<Button>();
                // Copied into locals inside the loop so each delegate captures this avatar's
                // values rather than the shared loop index.
                string id = SoundData.instance.avatars[i].id;
                string VC = SoundData.instance.avatars[i].VC;
                int price = SoundData.instance.avatars[i].price;

                switch (state)
                {
                    // Listeners go onto freshly instantiated buttons, so rebuilding the list never
                    // stacks duplicates.
                    case 1: btn.onClick.AddListener(delegate { this.buyAvatar(id, VC, price); }); break;
                    case 2: btn.onClick.AddListener(delegate { this.installAvatar(id); }); break;
                    case 3: avatar.sprite = SoundData.instance.avatars[i].img; break;
                }
                
            }
        }


    }

    private void initScroll()
    {
    }

    public void buyAvatar(string idAvatar,string VC,int price)
    {
        AccountManager.instance.purchaseItem(idAvatar, VC, price, true);
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("garage", "buy", "avatar", 1);
        }
        
    }

    public void installAvatar(string idAvatar)
    {
        // One pass both demotes the old installed avatar to state 2 and promotes the match;
        // demotion is checked first, so reinstalling the current avatar still ends at 3.
        for (int i = 0; i < SoundData.instance.avatars.Count; i++)
        {
            if (SoundData.instance.avatars[i].state == 3)
            {
                SoundData.instance.avatars[i].state = 2;
            }
            if (SoundData.instance.avatars[i].id == idAvatar)
            {
                avatar.sprite = SoundData.instance.avatars[i].img;
                UI_Controller.instance.avatar.setup(idAvatar);
                PlayerData.avatar = idAvatar;

                SoundData.instance.avatars[i].state = 3;
            }
        }

        Dictionary<string, string> userData = new Dictionary<string, string>();
        userData["avatar"] = idAvatar;
        AccountManager.instance.updateData(userData);

        // Rebuild so the entries show the new states and click handlers.
        updateWindow(false);

        


    }

    public void changeUsername(bool isGold)
    {

        // Names shorter than three characters show a localized alert and stop before any charge.
        if(username.text.Length < 3)
        {
            AccountManager_UI.instance.viewAlert(FindObjectOfType<Localisation>().GetText("т_никКороткий"));
            return;
        }

        if (isGold)
        {
            // Example: with 10 gold the money dialog asks for the 5 missing; with 15 or more, 15
            // GC is deducted before the rename request.
            if (PlayerData.gold >= 15)
            {
                AccountManager.instance.subVC(15, "GC");
            }
            else
            {
                UI_Controller.instance.openDialogMoney(15-PlayerData.gold,"GC");
                return;
            }
        }


        AccountManager.instance.changeUsername(username.text);
        if (GoogleAnalyticsV3.instance)
        {
            GoogleAnalyticsV3.instance.LogEvent("garage", "buy", "nick", 1);
        }

        
    }
    
	
	
}
