/*
 * Fills a background image to the scrollbar's value every frame and lets a button mute the bar.
 * The first changeState call remembers the value and sets the bar and optional slider to 0, and
 * the next call restores it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Scrollbar : MonoBehaviour {

    public Image bgFilled;
    public Scrollbar scrollBar;
    public Slider slider;

    public Image btnState;
    float valuePrev;
    bool isEnabled = true;
    public Sprite btnImgEnabled;
    public Sprite btnImgDisabled;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        bgFilled.fillAmount = scrollBar.value;

    }

    public void changeState ()
    {
        isEnabled = !isEnabled;
        if (!isEnabled)
        {
            valuePrev = scrollBar.value;
            scrollBar.value = 0;
            btnState.sprite = btnImgDisabled;
            if (slider) {
                slider.value = 0;
            }
        }
        else
        {
            if (slider) {
                slider.value = valuePrev;
            }
            scrollBar.value = valuePrev;     
            btnState.sprite = btnImgEnabled;
        }
    }
}
