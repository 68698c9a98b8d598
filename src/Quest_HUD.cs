/*
 * Drives a quest HUD panel that slides between collapsed and expanded positions and, four times a
 * second, redraws its title, description and up to three score rows from whichever quest
 * controller is active. Two scene objects use it, told apart by GameObject name: the main panel
 * reads the local player's main quest, and the other (isBG) reads Quest_BG_Controller. Start
 * records the static instance, runs setup and hooks scene loads so setup reruns on each load.
 * Update then animates toward pos_new and polls the controllers, while setAnim flips the target
 * position on clicks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Quest_HUD : MonoBehaviour 
{
    public static Quest_HUD instance;
    public static Quest_HUD instance_BG;
    public bool isBG;

    public bool toOpen;
    public bool toClose;

    public float speedAnim;
    /// <summary>
    /// True while Update is moving the panel toward pos_new; it is cleared once the panel is within
    /// 1 unit of it.
    /// </summary>
    bool isAnim;

    public UnityEngine.UI.Text title;
    public UnityEngine.UI.Text desc;
    public UnityEngine.UI.Text player_1_place;
    public UnityEngine.UI.Text player_1_score;
    public UnityEngine.UI.Text player_1_username;
    public UnityEngine.UI.Text player_2_place;
    public UnityEngine.UI.Text player_2_score;
    public UnityEngine.UI.Text player_2_username;
    public UnityEngine.UI.Text player_3_place;
    public UnityEngine.UI.Text player_3_score;
    public UnityEngine.UI.Text player_3_username;

    public GameObject arrow_toOpen;
    public GameObject arrow_toClose;
    public GameObject bg_Normal;
    public GameObject bg_Orange;

    public bool isView;

    Vector3 posInit;
    public Vector3 pos_expand;
    public Vector3 pos_collapse;
    public Vector3 pos_new;

    float timerUpdate;

    /// <summary>
    /// Toggled by each setAnim call: true selects pos_expand and false selects pos_collapse, so the
    /// panel starts collapsed.
    /// </summary>
    bool toExpand;

    public Quest questInfo;
    public string questID;

    public float speed = 5;


    public Quest_HUD()
    {
    }

    private void Start()
    {
        if (this.gameObject.name == "Quest_HUD") { instance = this;     }
        if (this.gameObject.name == "Quest_HUD_BG") { instance_BG = this; isBG = true; }

        posInit = this.transform.position;
        
        this.setup();
        // setup opens with an existence check because this handler can run after the object has
        // been destroyed.
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }


    private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
    {
        this.setup();
    }


    public void setup()
    {
        // Unity's overloaded bool conversion makes this true for a destroyed component, so a
        // scene-load call after destruction returns here.
        if (this == false || !this.transform)
        {
            return;
        }

        // Outside the garage the panel slides to its collapsed position; in the garage it is
        // placed at x = -5000, off the visible canvas, with no animation.
        if (SceneManager.GetActiveScene().name != "Garage")
        {
            isAnim = true;
            pos_new = pos_collapse;
        }
        else
        {
            this.transform.localPosition = new Vector3(-5000, 0, 0);
        }
    }


    public void clickView()
    {
        this.setAnim();
    }


    private void Update()
    {
        if (isAnim)
        {
            // Lerp moves a fraction deltaTime * speed of the remaining gap each frame, so motion
            // slows as it nears the target; with speed 5 at 0.02 s per frame it covers 10% of the
            // gap per frame. The 1-unit cutoff ends an approach that would otherwise never land
            // exactly.
            if (Vector3.Distance(this.transform.localPosition, pos_new) > 1)
            {
                this.transform.localPosition = Vector3.Lerp(this.transform.localPosition, pos_new, Time.deltaTime * speed);
            }
            else
            {
                isAnim = false;
            }
        }

        if (timerUpdate > 0)
        {
            timerUpdate -= Time.deltaTime;
        }
        else
        {
            // Polling runs every 0.25 s rather than every frame. Several branches below can match
            // in one pass and each calls updateInfo, so the last matching one decides what is
            // shown.
            timerUpdate = 0.25f;

            // Quest types are told apart by the id's first four characters, so every id read here
            // must be at least four characters long or Substring throws.
            if (isBG == false && Quest_Race_controller.instance && Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id.Substring(0, 4) == "Race")
            {
                updateInfo(Quest_Player.instance.quest_main, Quest_Race_controller.instance.time, Quest_Race_controller.instance.players);
            }

            if (isBG == false && Quest_StuntRace_Controller.instance && Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id.Substring(0, 4) == "Stun")
            {
                updateInfo(Quest_Player.instance.quest_main, Quest_StuntRace_Controller.instance.time, Quest_StuntRace_Controller.instance.players);
            }

            if (isBG == false && Quest_Taxi_Controller.instance && Quest_Player.instance && Quest_Taxi_Controller.instance.local_Quest != null)
            {
                // Taxi and cargo pass no player list, so the ranking block in updateInfo never
                // overwrites their rows; the timer is rounded to whole seconds.
                updateInfo(Quest_Player.instance.quest_main, Mathf.RoundToInt(Quest_Taxi_Controller.instance.local_Timer));
            }

            if (isBG == false && Quest_Gruz_Controller.instance && Quest_Player.instance && Quest_Gruz_Controller.instance.local_Quest != null)
            {
                updateInfo(Quest_Player.instance.quest_main, Mathf.RoundToInt(Quest_Gruz_Controller.instance.local_Timer));
            }

            if (isBG == false && Quest_HardArea_Controller.instance && Quest_Player.instance && Quest_Player.instance.quest_main != null && Quest_Player.instance.quest_main.id.Substring(0, 4) == "Hard")
            {
                // The hard-area title carries no timer, so 0 is passed.
                updateInfo(Quest_Player.instance.quest_main, 0);
            }

            if (isBG && Quest_BG_Controller.instance && Quest_BG_Player.instance)
            {
                updateInfo(Quest_BG_Controller.instance.currentQuest, Quest_BG_Controller.instance.time, Quest_BG_Controller.instance.players);
            }

            // With no main quest the panel falls back to its localized placeholder title and an
            // empty description.
            if (isBG == false && Quest_Player.instance && Quest_Player.instance.quest_main == null)
            {
                updateInfo(null, 0, null);
            }
        }
    }


    public void setAnim()
    {
        // Each click alternates between expanding and collapsing, restarting the slide from
        // wherever the panel currently is.
        toExpand = !toExpand;

        if (toExpand)
        {
            pos_new = pos_expand;
        }
        else
        {
            pos_new = pos_collapse;
        }

        isAnim = true;
        isView = !isView;

        if (isView)
        {
            toOpen = true;
            toClose = false;
        }
        else
        {
            toOpen = false;
            toClose = true;
        }

        // Each arrow shows what the next click will do: the open arrow while closed and the close
        // arrow while open.
        arrow_toOpen.SetActive(toClose);
        arrow_toClose.SetActive(toOpen);
    }


    /// <summary>
    /// Rebuilds every text on the panel from one quest: the title and background first, then
    /// cleared score rows, then rows filled by quest type. typeCheck 6 writes hunter-mode rows and
    /// returns, and 7 and 8 write passenger or cargo rows with a reward row. Any quest with a
    /// non-empty player list then ranks that list into the three rows, overwriting them.
    /// </summary>
    private void updateInfo(Quest quest = null, int time = 0, List<Quest_Player_Data> playersData_ = null)
    {
        questInfo = quest;
        if (questInfo != null) questID = questInfo.id;

        // update title and desc
        if (quest == null)
        {
            this.title.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_нетЗадачи");
            this.desc.text = string.Empty;

            bg_Normal.SetActive(true);
            bg_Orange.SetActive(false);
        }
        else
        {
            if (questID.Substring(0, 4) != "Hard")
            {
                // The seconds value is appended after a fixed "00:00:" prefix, so a time of 45
                // gives the title followed by " - 00:00:45".
                this.title.text = quest.title + " - 00:00:" + time;
            }
            else
            {
                this.title.text = quest.title;
            }
            this.desc.text = quest.desc;

            bg_Normal.SetActive(false);
            bg_Orange.SetActive(true);
        }

        // clear user data
        player_1_place.text = string.Empty;
        player_1_score.text = string.Empty;
        player_1_username.text = string.Empty;
        player_2_place.text = string.Empty;
        player_2_score.text = string.Empty;
        player_2_username.text = string.Empty;
        player_3_place.text = string.Empty;
        player_3_score.text = string.Empty;
        player_3_username.text = string.Empty;
        // update user data
        if (quest != null && quest.typeCheck == 6)
        {
            // This reads the local Quest_BG_Player, so type 6 needs that instance to exist; both
            // branches show the first non-hunter entry's score out of 5 in row 2.
            if (Quest_BG_Player.instance.isHunter)
            {
                desc.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_поймайЗверя");
                player_1_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_тыОхотник");
                player_2_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_зверь");

                // playersData_ must be non-null here; the first entry whose object is not a hunter
                // supplies the score, and the loop stops there.
                for (int i = 0; i < playersData_.Count; i++)
                {
                    if (playersData_[i] != null && playersData_[i].go != null && playersData_[i].go.GetComponent<Quest_BG_Player>().isHunter == false)
                    {
                        player_2_score.text = playersData_[i].score + "/5";
                        break;
                    }
                }

            }
            else
            {
                desc.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_чекпойнтыБезОхотника");
                player_1_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_тыЗверь");
                player_2_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_чекпойнты");

                for (int i = 0; i < playersData_.Count; i++)
                {
                    if (playersData_[i] != null && playersData_[i].go != null && playersData_[i].go.GetComponent<Quest_BG_Player>().isHunter == false)
                    {
                        player_2_score.text = playersData_[i].score + "/5";
                        break;
                    }
                }
            }
            // Returning keeps the generic ranking below from overwriting the hunter-mode rows.
            return;
        }
        // update user data
        if (quest != null && quest.typeCheck == 7)
        {
            player_1_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_пассажир") + " " + quest.namePass;
            player_2_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("t_reward") + " $" + Quest_Taxi_Controller.instance.local_Reward;
        }
        // update user data
        if (quest != null && quest.typeCheck == 8)
        {
            string gruzString = string.Empty;
            // Only these two ids get a cargo name; any other cargo id shows the label with nothing
            // after it.
            if (quest.id == "Gruz_1") { gruzString = SmartLocalization.Localisation.instanceLocalisation.GetText("т_бревна"); }
            if (quest.id == "Gruz_2") { gruzString = SmartLocalization.Localisation.instanceLocalisation.GetText("т_коробки"); }

            player_1_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("т_типГруза") + gruzString;
            player_2_username.text = SmartLocalization.Localisation.instanceLocalisation.GetText("t_reward") + " $" + Quest_Gruz_Controller.instance.reward;
        }
        // This block is reached for races, stunt races and the BG panel, which pass player lists;
        // taxi and cargo pass none, so their rows stay as set above.
        if (playersData_ != null && playersData_.Count > 0 && quest != null)
        {
            // Sort uses Quest_Player_Data's own comparison and Reverse flips the result, so index
            // 0 is the entry that comparison ranks last.
            playersData_.Sort(); 
            playersData_.Reverse();

            if (playersData_.Count > 0)
            {
                player_1_place.text = "1.";
                player_1_score.text = string.Empty + playersData_[0].score;
                player_1_username.text = string.Empty + playersData_[0].username;
            }

            if (playersData_.Count > 1)
            {
                player_2_place.text = "2.";
                player_2_score.text = string.Empty + playersData_[1].score;
                player_2_username.text = string.Empty + playersData_[1].username;
            }

            if (playersData_.Count > 2)
            {
                // The third row shows the final entry of the list with its place number, not the
                // third entry: with 5 players it reads "5." followed by the last player's score
                // and name.
                player_3_place.text = string.Empty + playersData_.Count + ".";
                player_3_score.text = string.Empty + playersData_[playersData_.Count - 1].score;
                player_3_username.text = string.Empty + playersData_[playersData_.Count - 1].username;
            }
        }
    }


}
