using UnityEngine;
using UnityEngine.UI;


public class UI_AvatarIcon : MonoBehaviour {

    public Image icon;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Shows the sprite of the avatar with this id from SoundData.
    /// </summary>
    public void setup(string idAvatar)
    {
        icon.sprite = SoundData.instance.getAvatar(idAvatar).img;
    }
}
