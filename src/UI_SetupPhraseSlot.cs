using UnityEngine;
using UnityEngine.UI;

public class UI_SetupPhraseSlot : MonoBehaviour {

    public Text nameDisplay;
    public GameObject stateAdd;
    public GameObject stateChange;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// States 0 and 1 show the add button; anything higher shows the change button.
    /// </summary>
    public void setup (string namePhrase, int state)
    {
        nameDisplay.text = namePhrase;
        stateAdd.SetActive(state <= 1);
        stateChange.SetActive(!stateAdd.activeSelf);
    }


}
