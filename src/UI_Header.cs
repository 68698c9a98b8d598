/*
 * Fills the shared header bar: the title from UI_Controller.getTitle, gold and money from
 * PlayerData, and, in Garage, avatar and background visibility from the top of
 * UI_Controller.windowsPath. UI_Controller.updateWindows calls updateHeader after each window
 * change, and Start calls it once 0.3 s later. The Back button delegates to UI_Controller.toBack.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UI_Header : MonoBehaviour
{

    public static UI_Header instance;

    public Text title;
    public Text gold;
    public Text money;
    public GameObject avatarGO;
    public Image avatarImg;

    // Use this for initialization
    void Start()
    {
        instance = this;
        Invoke("updateHeader", 0.3f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void click_Back()
    {
        UI_Controller.instance.toBack();
    }

    public void updateHeader()
    {
        instance.title.text = UI_Controller.instance.getTitle();

        // In Garage, windowsPath must hold at least one entry, because its last element is read.
        if (SceneManager.GetActiveScene().name == "Garage")
        {
            instance.avatarGO.SetActive(UI_Controller.instance.windowsPath[UI_Controller.instance.windowsPath.Count - 1] == "MainMenu");

            UI_Controller.instance.BG_Texture.SetActive(UI_Controller.instance.windowsPath[UI_Controller.instance.windowsPath.Count - 1] != "MainMenu" && UI_Controller.instance.windowsPath[UI_Controller.instance.windowsPath.Count - 1] != "MenuAvto");
        }

        gold.text = PlayerData.gold.ToString();
        money.text = PlayerData.money.ToString();
    }
}
