/*
 * Shows a details popup for a clicked map icon and handles signing up from it. clickOn fills the
 * image, title and description according to the icon's iconType and stores that icon; apply later
 * reads the stored icon, so it needs a prior clickOn. Types 0, 1, 4, 5 and 6 show player name and
 * ID with the apply button hidden, types 2 and 3 show race or task text with it shown, and other
 * types leave the popup as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapDialog : MonoBehaviour {
	public static MapDialog instance;

	public Image img;
	public Text title;
	public Text desc;

	public GameObject btnApply;

	public GameObject winApply;
	public Text winApply_desc;

	/// <summary>
	/// Icon from the most recent clickOn; apply switches on its iconType.
	/// </summary>
	UI_Map_Icon info;
	// Use this for initialization
	void Start () {
		instance = this;
		gameObject.SetActive (false);
	}
	
	void Update () {
	
	}

	public void clickOn(UI_Map_Icon info_){
		if (gameObject == null)
			return;
		info = info_;		
		switch(info.iconType){
		// The player types all use the avatar sprite, while race and task types use the icon
		// sprite.
		case 0:
			gameObject.SetActive(true);
			img.sprite = info.avatar.sprite;
			title.text = "Игрок";	
			desc.text = "Имя игрока: "+info.playerName +"\nID игрока: "+info.playerID;			
			btnApply.SetActive(false);
			break;
			
		case 1:
			gameObject.SetActive(true);
			img.sprite = info.avatar.sprite;
			title.text = "Игрок";	
			desc.text = "Имя игрока: "+info.playerName +"\nID игрока: "+info.playerID;			
			btnApply.SetActive(false);
			break;

		case 4:
			gameObject.SetActive(true);
			img.sprite = info.avatar.sprite;
			title.text = "Игрок";	
			desc.text = "Имя игрока: "+info.playerName +"\nID игрока: "+info.playerID;			
			btnApply.SetActive(false);
			break;

		case 5:
			gameObject.SetActive(true);
			img.sprite = info.avatar.sprite;
			title.text = "Игрок";	
			desc.text = "Имя игрока: "+info.playerName +"\nID игрока: "+info.playerID;			
			btnApply.SetActive(false);
			break;
		case 6:
			gameObject.SetActive(true);
			img.sprite = info.avatar.sprite;
			title.text = "Игрок";	
			desc.text = "Имя игрока: "+info.playerName +"\nID игрока: "+info.playerID;			
			btnApply.SetActive(false);
			break;
			
		case 2:
			Debug.Log("кликнули на гонку");
			gameObject.SetActive(true);
			img.sprite = info.icon.sprite;
			title.text = "Гонка";
			desc.text = "Название гонки"+"\nОписание гонки";
			btnApply.SetActive(true);
			break;
		case 3:
			Debug.Log("кликнули на задание");
			gameObject.SetActive(true);
			img.sprite = info.icon.sprite;
			title.text = "Задание";
			desc.text = "Название задания"+"\nОписание задания";
			btnApply.SetActive(true);
			break;
		}
	}
	/// <summary>
	/// Only race (2) and task (3) react: the popup closes and the confirmation window opens with
	/// matching text, the same types for which clickOn showed btnApply.
	/// </summary>
	public void apply(){
		switch(info.iconType){
		case 2:
			gameObject.SetActive(false);
			winApply.SetActive(true);
			winApply_desc.text = "Записались на гонку";
			break;
		case 3:
			gameObject.SetActive(false);
			winApply.SetActive(true);
			winApply_desc.text = "Записались на задание";
			break;
		}
	}
}
