/*
 * One collectible case in a quest: the first trigger entry by an object whose own PhotonView
 * isMine marks it complete, hides its mesh and notifies Quest_BG_Player and Quest_BG_Controller.
 * init puts a map icon on area, and complete removes it.
 */
using UnityEngine;

public class Quest_BG_Case : MonoBehaviour {

    public MeshRenderer mesh;
    public bool isComplete;
    public int id;
    public GameObject area;

	void Start () {
	}
	
	void Update () {
	}

    void OnTriggerEnter(Collider other)
    {
        // The PhotonView must be on the colliding object itself, not a parent; isComplete turns
        // later entries into no-ops.
        if (!isComplete && other.gameObject.GetComponent<PhotonView>() && other.gameObject.GetComponent<PhotonView>().isMine)
        {
            isComplete = true;

            mesh.enabled = false;

            Quest_BG_Player.instance.completeCase();
            Quest_BG_Controller.instance.completeCaseEvent();
        }
    }

    public void init()
    {
        MapTarget mT = area.AddComponent<MapTarget>();
        mT.isCanInit = true;
        mT.iconType = IconTypes.QuestStroika;
        UI_Map.instance.addTargetToMap(mT);
    }

    public void complete()
    {
        // Skips removal when no MapTarget was added to area.
        if(area.GetComponent<MapTarget>())
        {
            UI_Map.instance.removeTargetFromMap(area.GetComponent<MapTarget>());
        }
    }
}
