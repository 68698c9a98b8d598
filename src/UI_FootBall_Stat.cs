/*
 * Holds text fields for the football match time, both team scores and a timer, with a static
 * instance set in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FootBall_Stat : MonoBehaviour {

	public static UI_FootBall_Stat instance;

	public Text time;

	public Text score_blue;
	public Text score_red;

	public Text timer;

	void Start(){
		instance = this;
	}
	
	void Update () {
		
	}



}
