/*
 * Shows one player slot in the chat's player list, with name, level and avatar, and keeps the info
 * it was given.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_Chat_Player : MonoBehaviour
{
    public UI_PlayerInfo playerInfo;
    public Text text_name;
    public Text text_level;
    public Image img_avatar;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void setupPlayerInfo(UI_PlayerInfo playerInfo_)
    {
        playerInfo = playerInfo_;
        text_name.text = playerInfo.playerName;
        text_level.text = playerInfo.playerLevel + " " + Localisation.instanceLocalisation.GetText("t_level");
        img_avatar.sprite = SoundData.instance.getAvatar(playerInfo.playerAvatar).img;
    }
}
