/*
 * Each map icon follows its MapTarget every frame, placing itself at the target's world x and z,
 * offset by half the map's scale, and deletes itself once the target is destroyed. It also
 * controls its own alpha (pulsing, fixed at 0.5, or opaque). Race (type 2) and stunt race (type
 * 16) icons are hidden while their controller is not idle. Clicking one opens its quest window;
 * UI_Map sets the fields and wires clickOn to the Button it adds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Map_Icon : MonoBehaviour {

    public MapTarget target;
    public Image icon;
    public Image avatar;

    public GameObject bgLevel;
    public GameObject goLevel;
    public Text textLevel;

    public string playerName;
    public string playerID;
    public int playerLevel;
    public string idAvatar;

    public int iconType;

    public bool isHide;

    void Start() {

    }

    void Update() {

        if (target) {
            // World x becomes local x and world z becomes local y, with a fixed z of 1.
            transform.localPosition = new Vector3(target.transform.position.x + UI_Map.instance.map.lossyScale.x / 2, target.transform.position.z - UI_Map.instance.map.lossyScale.z / 2, 1);
        }

        // Alpha moves by 0.01 per frame between 0 and 1 and reverses at each end, so one full
        // pulse takes about 200 frames.
        if (isAnim)
        {
            if (alpha <= 0)
            {
                isAnim_toLower = false;
            }

            if (alpha >= 1)
            {
                isAnim_toLower = true;
            }


            if (isAnim_toLower)
            {
                alpha -= 0.01f;
            }
            else
            {
                alpha += 0.01f;
            }


            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, alpha);
        }
        else
        {
            // Without the pulse, alpha goes back to 1, or is held at 0.5 when isCanTransparent is
            // set.
            if (!isCanTransparent)
            {
                if (icon.color.a < 1f)
                {
                    icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1f);
                }
            }

            if (isCanTransparent)
            {
                icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0.5f);
            }
        }

        if (iconType == 2 && Quest_Race_controller.instance && icon)
        {
            if (icon.enabled && Quest_Race_controller.instance.state != Quest_Race_controller.RaceState.none)
            {
                icon.enabled = false;
            }

            if (!icon.enabled && Quest_Race_controller.instance.state == Quest_Race_controller.RaceState.none)
            {
                icon.enabled = true;
            }
        }

        if (iconType == 16 && Quest_StuntRace_Controller.instance && icon)
        {
            if (icon.enabled && Quest_StuntRace_Controller.instance.state != Quest_StuntRace_Controller.StuntRaceState.none)
            {
                icon.enabled = false;
            }

            if (!icon.enabled && Quest_StuntRace_Controller.instance.state == Quest_StuntRace_Controller.StuntRaceState.none)
            {
                icon.enabled = true;
            }
            
        }

        // A destroyed target removes the icon. An inactive target sets alpha to 0, overriding
        // whatever alpha was set earlier this frame.
        if (!target) {
            Destroy(gameObject);
            return;
        }

        if (!target.gameObject.activeSelf) {
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0);
        }
    }

    public bool isAnim;
    public bool isAnim_toLower;

    public bool isCanTransparent;

    public int id;

    public float alpha;

    public void clickOn() {
        Debug.Log("CLICKON");
        // Clicks on icons of inactive targets are ignored. Past this point both race controller
        // instances are read, so both must exist.
        if (!target.gameObject.activeSelf) {
            return;
        }

        Debug.Log("CLICKON 2");
        if (Quest_Race_controller.instance.state == Quest_Race_controller.RaceState.none && iconType == 2)
        {
            Debug.LogError("CLICKON 3");
            UI_Controller.instance.clickBtnOpenWindow(target.questID);
        }

        if (Quest_StuntRace_Controller.instance.state == Quest_StuntRace_Controller.StuntRaceState.none && iconType == 16)
        {
            Debug.LogError("CLICKON 4: " + target.questID);
            UI_Controller.instance.clickBtnOpenWindow(target.questID);
        }
    }
}
