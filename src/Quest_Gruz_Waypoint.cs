/*
 * Marks one cargo-route waypoint: view(true) shows it and attaches a map marker once, and
 * view(false) hides it and takes the marker off the map. When the locally owned player's collider
 * enters, it hides itself and reports to the Quest_Gruz_Start component on its parent transform.
 */
using UnityEngine;
using UnityEngine.UI;

public class Quest_Gruz_Waypoint : MonoBehaviour 
{
    private Quest_Gruz_Start myParent;
    private MapTarget mapTarget;
    public int time;


    public Quest_Gruz_Waypoint()
    {
    }


    private void Start()
    {
        // The parent must carry Quest_Gruz_Start, because complete() calls into this reference.
        myParent = this.transform.parent.GetComponent<Quest_Gruz_Start>();
    }


    private void Update()
    {

    }


    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<PhotonView>() && other.gameObject.GetComponent<PhotonView>().isMine)
        {
            this.complete();
        }
    }


    private void complete()
    {
        this.view(false);

        myParent.complete();
    }


    public void view(bool isView)
    {
        this.gameObject.SetActive(isView);

        if (isView == false)
        {
            if (mapTarget)
            {
                UI_Map.instance.removeTargetFromMap(mapTarget);
            }
        }
        else
        {
            if (mapTarget == null)
            {
                mapTarget = this.gameObject.AddComponent<MapTarget>();
                mapTarget.isCanInit = true;
                mapTarget.iconType = 14;
            }
        }
    }


}
