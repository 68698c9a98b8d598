/*
 * Shows a race countdown in title each frame, reading time from the race controller when setup
 * chose type 1 or from the stunt race controller for type 2, with "START " at zero; end stops it
 * and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Quest_Panel_Race : MonoBehaviour {

	public static Quest_Panel_Race instance;
	public Text title;

	/// <summary>
	/// 0 means no countdown, so Update leaves title alone.
	/// </summary>
	int typePanel = 0;

	void Start () {
		instance = this;
	}
	void Update () {
		//обратн€ет отсчет времени
		if(typePanel == 1 && Quest_Race_controller.instance)
		{
			if(Quest_Race_controller.instance.time == 0)
			{
				title.text = "START ";
			} else
			{
				title.text =  "" + Quest_Race_controller.instance.time;
			}
		}

		if(typePanel == 2 && Quest_StuntRace_Controller.instance)
		{
			if(Quest_StuntRace_Controller.instance.time == 0)
			{
				title.text = "START ";
			} else
			{
				title.text =  "" + Quest_StuntRace_Controller.instance.time;
			}
		}
	}
	//start panel
	public void setup(int typePanel_)
	{
		typePanel = typePanel_;
	}

	public void end()
	{
		typePanel = 0;
		
		gameObject.SetActive(false);
	}
}
