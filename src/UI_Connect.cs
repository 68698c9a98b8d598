/*
 * Drives the connect/create game screen: picking a map from a row of screenshots, switching
 * between joining a room and creating one, buying the private-room option, and starting the
 * connection. openConnect and openCreate set the same labels and header with different texts and
 * button colours, and differ in whether the private-room panel is shown. That panel's visibility
 * is what clickStart passes to room creation. idMap and idServer hold the chosen map index and
 * room name.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class UI_Connect : MonoBehaviour {

    public static UI_Connect instance;

    /// <summary>
    /// screens and nameMaps are indexed by the same map id, and openMapMenu expects at least as
    /// many screens as imgMapMenu entries.
    /// </summary>
    public Sprite[] screens;
    public Image[] imgMapMenu;

    public string[] nameMaps;

    public Image img;
    public Text text_nameMap, text_nameServer;
    public InputField nameServerInput;
    public GameObject mapMenu;

    public Image btnMenuConnect, btnMenuCreate;
    public GameObject menuPrivate, menuPrivatePrice;
    public Toggle checkBox;
    public Color btnMenuSelect, btnMenuDeSelect;

    public Text desc1, desc2, descChooseRoom;

    public int idMap;
    public string idServer;
    public bool isPrivateServer;

    // Use this for initialization
    void Start () {

        instance = this;

        text_nameMap.text = nameMaps[0];
        text_nameServer.text = "";
        nameServerInput.text = "";

        changeMap(0);
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void openMapMenu()
    {
        for (int i = 0; i < imgMapMenu.Length; i++)
        {
            imgMapMenu[i].sprite = screens[i];
        }
        mapMenu.SetActive(true);
    }

    public void changeMap(int id)
    {
        idMap = id;
        img.sprite = screens[id];
        text_nameMap.text = nameMaps[id];
        mapMenu.SetActive(false);
    }

    public void clickPrivateServer()
    {
        // The price panel is shown until the option is bought. With fewer than 2 gold the box is
        // unticked and the money dialog asks for the shortfall, so 1 gold gives a request for 1
        // more. Otherwise 2 gold is spent and the panel hidden, so later clicks only toggle.
        if (menuPrivatePrice.activeSelf)
        {
            if (PlayerData.gold < 2)
            {
                checkBox.isOn = false;
                UI_Controller.instance.openDialogMoney(2 - PlayerData.gold, "GC");
            }
            else
            {
                AccountManager.instance.purchaseItem("PrivateServer", "GC", 2, false);

                menuPrivatePrice.SetActive(false);
            }
        }
        
        // Read after the checks, so a purchase that could not be paid leaves isPrivateServer
        // false.
        isPrivateServer = checkBox.isOn;
    }

    public void clickStart()
    {
        idServer = text_nameServer.text;
        Debug.Log("idMap: " + idMap + " idServer: " + idServer);

        UI_Controller.instance.openDialog("Loading", "Подключение...");

        // The room is created at once only when Photon is connected and ready; otherwise the call
        // goes to checkConnect with 1.
        if (PhotonNetwork.connectedAndReady)
        {
            AccountManager.instance.createRoom(menuPrivate.activeSelf);
        }
        else
        {
            AccountManager.instance.checkConnect(1);
        }
    }

    public void openConnect()
    {
        btnMenuConnect.color = btnMenuSelect;
        btnMenuCreate.color = btnMenuDeSelect;
        menuPrivate.SetActive(false);

        desc1.text = Localisation.instanceLocalisation.GetText("t_connectToCreatedGame");
        desc2.text = Localisation.instanceLocalisation.GetText("t_ifKnowRoomWrite");
        descChooseRoom.text = Localisation.instanceLocalisation.GetText("t_ifKnowRoomWrite");

        UI_Header.instance.title.text = Localisation.instanceLocalisation.GetText("t_connectionGame");
    }

    public void openCreate()
    {
        btnMenuConnect.color = btnMenuDeSelect;
        btnMenuCreate.color = btnMenuSelect;
        menuPrivate.SetActive(true);

        desc1.text = Localisation.instanceLocalisation.GetText("t_createOurGame");
        desc2.text = Localisation.instanceLocalisation.GetText("t_dontForgetWriteNameRoom");
        descChooseRoom.text = Localisation.instanceLocalisation.GetText("t_dontForgetWriteNameRoom");

        UI_Header.instance.title.text = Localisation.instanceLocalisation.GetText("t_createGame");
    }
}
