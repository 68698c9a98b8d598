/*
 * Registers an object as a map target and sets its icon type. Outside the garage scene and the
 * tutorial, Start copies player details from CarInnerCharacteristics when present, then init reads
 * a quest ID from any quest-start component. A PhotonView sets iconType 0 if owned locally, also
 * making it the map's player, or 1 otherwise, before the target is added to UI_Map.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapTarget : MonoBehaviour {
	public UI_Map_Icon icon;
	public int iconType;
	
	public string playerName;
	public string playerID;
	public string idAvatar;
	public int playerLevel;
	public string numberAvto;
	public bool isCanInit = true;

    public string questID;
	// Use this for initialization
	void Start () {
		if (SceneManager.GetActiveScene ().name == "Garage" || PlayerData.isTutorial) {
			return;
		}
		if (GetComponent<CarInnerCharacteristics> ()) {
			playerName = GetComponent<CarInnerCharacteristics> ().username;		
			playerID = GetComponent<CarInnerCharacteristics> ().playfabID;		
			idAvatar = GetComponent<CarInnerCharacteristics>().idAvatar;	
			playerLevel = GetComponent<CarInnerCharacteristics> ().playerLevel;	
			numberAvto = GetComponent<CarInnerCharacteristics> ().numberAvto;	
			GetComponent<NumberAuto>().setup(numberAvto);
		}
		init ();
	}
	
	// Update is called once per frame
	void Update () {
		// A type 8 target with a visible icon resets the user waypoint to itself every frame while
		// the quest player is within 5 units.
		if(iconType == 8 && Quest_Player.instance && icon && !icon.isHide && Vector3.Distance(transform.position, Quest_Player.instance.transform.position) < 5){
			UI_Map.instance.setUserWaypoint(transform.position);
		}
	}


	void init()
	{
		if (transform == null || !isCanInit)
			return;

        // When several quest-start components exist, each later check overwrites questID, so the
        // last one found wins.
        if (GetComponent<Quest_Race_Start>())
            questID = GetComponent<Quest_Race_Start>().idQuest;
        if (GetComponent<Quest_StuntRace_Start>())
            questID = GetComponent<Quest_StuntRace_Start>().idQuest;
        if (GetComponent<Quest_Taxi_Start>())
            questID = GetComponent<Quest_Taxi_Start>().idQuest;
        if (GetComponent<Quest_Gruz_Start>())
            questID = GetComponent<Quest_Gruz_Start>().idQuest;

        if (GetComponent<PhotonView>())
		{

			if (GetComponent<PhotonView>().isMine)
			{
				UI_Map.instance.setPlayer (transform);
				iconType = 0;
			}
			else
			{
                iconType = 1;
			}
		}
		UI_Map.instance.addTargetToMap (this);
	}
}
