/*
 * Shows another player's avatar and nickname and turns them toward the main camera every frame.
 * The camera transform is looked up each frame until Camera.main exists, then cached.
 */
using UnityEngine;
using TMPro;

public class UI_Player : MonoBehaviour {

    public SpriteRenderer avatar;
    public TextMeshPro nick;

    Transform cam;

    // Use this for initialization
    void Start(){
    }
    
    // Update is called once per frame
    void Update () {
        if (cam == null) {
            if (Camera.main != null) {
                cam = Camera.main.transform;
            }
        }
        else {
            transform.LookAt(cam);
        }
    }

    public void setup(string avatar_, string nickname_) {
        avatar.sprite = SoundData.instance.getAvatar(avatar_).img;
        nick.text = nickname_;
    }


}
