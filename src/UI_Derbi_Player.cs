/*
 * Holds one scoreboard row's name, score and highlight references, which UI_Derbi_Stat fills.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Derbi_Player : MonoBehaviour {

    public Text playerName;
    public Text playerScore;
    public GameObject playerBG;

    void Start () {
		
	}
	
	void Update () {
		
	}

    public void updateInfo()
    {

    }

}
