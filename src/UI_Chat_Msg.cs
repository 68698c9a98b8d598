using UnityEngine;
using UnityEngine.UI;

public class UI_Chat_Msg : MonoBehaviour
{
    public Text text_name;
    public Text text_msg;
    public Image img_avatar;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// playerName and avatar are empty for a sender missing from the player archive.
    /// </summary>
    public void setup(string playfabID_, string playerMsg, string avatar, string playerName)
    {
        img_avatar.sprite = SoundData.instance.getAvatar(avatar).img;
        text_name.text = playerName;
        text_msg.text = playerMsg;
    }
}
