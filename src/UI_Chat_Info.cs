/*
 * Fills the player-stats popup from a UI_PlayerInfo and offers to add that player as a friend.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_Chat_Info : MonoBehaviour
{
    public Text text_name;
    public Text text_level;
    public Text text_wins;
    public Text text_defeats;
    public Text text_time;
    public Text text_fuel;
    public Image img_avatar;
    public GameObject btnAddToFriend;
    public GameObject friendLabel;
    private string playfabID;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The avatar sprite comes from SoundData by avatar id, and each stat is appended after its
    /// localized label.
    /// </summary>
    public void setup(UI_PlayerInfo info)
    {
        playfabID = info.playfabID;
        text_name.text = info.playerName;
        img_avatar.sprite = SoundData.instance.getAvatar(info.playerAvatar).img;
        text_level.text = info.playerLevel + " " + Localisation.instanceLocalisation.GetText("t_level");

        text_wins.text = Localisation.instanceLocalisation.GetText("t_countWins") + " " + info.playerWins;
        text_defeats.text = Localisation.instanceLocalisation.GetText("t_countLose") + " " + info.playerDefeats;
        text_time.text = Localisation.instanceLocalisation.GetText("t_timeInGame") + " " + info.playerTime + " min.";
        text_fuel.text = Localisation.instanceLocalisation.GetText("t_countFueling") +  " " + info.playerFuel;

        // The friend label and the add button are mutually exclusive, and the add button is always
        // hidden for the local player.
        friendLabel.SetActive(PlayerData.isInFriends(playfabID));
        btnAddToFriend.SetActive(!friendLabel.activeSelf);

        if(info.playfabID == PlayerData.PlayFabId) {
            btnAddToFriend.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the UI right away, without waiting for the add request to finish.
    /// </summary>
    public void addToFriend()
    {
        AccountManager.instance.addFriend(playfabID);
        friendLabel.SetActive(true);
        btnAddToFriend.SetActive(false);
    }
}
