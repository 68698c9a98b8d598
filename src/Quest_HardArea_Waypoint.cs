/*
 * Ends a hard-area run as a success when the locally owned car's collider enters this trigger,
 * through the assigned Quest_HardArea_Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quest_HardArea_Waypoint : MonoBehaviour 
{
    public Quest_HardArea_Start hardArea;

    public Quest_HardArea_Waypoint()
    {
    }

    
    private void Start()
    {
    }
	
	
    private void Update()
    {
	    
	}

    
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<PhotonView>() && other.gameObject.GetComponent<PhotonView>().isMine)
        {
            this.hardArea.complete();
        }
    }


}
