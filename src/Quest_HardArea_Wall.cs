/*
 * Ends the hard-area run as a failure when the locally owned car hits this wall while any main
 * quest is set; the car is identified through the PhotonView on the collider's root object.
 */
using UnityEngine;

public class Quest_HardArea_Wall : MonoBehaviour 
{
    public Quest_HardArea_Wall()
    {
    }

    
	private void Start()
    {
        
	}
	
	
	private void Update()
    {
	    
	}


    private void OnCollisionEnter(Collision collision)
    {
        if (Quest_Player.instance.quest_main != null && Quest_HardArea_Controller.instance != null && collision.transform.root.GetComponent<PhotonView>() && collision.transform.root.GetComponent<PhotonView>().isMine)
        {
            Quest_HardArea_Controller.instance.endQuest(Quest_HardArea_Controller.instance.hardArea.idQuest, true);
        }
    }


}
