/*
 * Holds a car's open help requests for tow, fuel and repair, with their icons, changed through
 * Photon RPCs so every client sees the same flags. Each Need RPC sets its flag, shows its icon,
 * marks the car on UI_Map and posts a localized HUD message starting with the car's username. Each
 * Cancel RPC clears its flag and icon, then updates the map with code 0 on the owner and 1
 * elsewhere. FuelingRepairDetector reads these flags from nearby cars.
 */
using SmartLocalization;
using UnityEngine;

public class HelpManager : Photon.MonoBehaviour
{
    public bool needTow;
    public bool needFuel;
    public bool needRepair;

    public GameObject towIcon;
    public GameObject gasIcon;
    public GameObject repairIcon;

    [HideInInspector]
    public HelpMenu helpMenu;

    // Use this for initialization
    void Start()
    {
        // A needTow set before Start shows its icon; needFuel and needRepair set that way do not.
        if (needTow)
        {
            towIcon.SetActive(true);
        }

        helpMenu = FindObjectOfType<HelpMenu>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SendNeedTowingRequest()
    {
    }

    [PunRPC]
    public void NeedTowHelpRPC()
    {
        needTow = true;
        towIcon.SetActive(true);
        UI_Map.instance.callHelp(transform, 5, false);
        // The username comes from CarInnerCharacteristics on this same object, so that component
        // must be present.
        UI_Controller.instance.viewMessageHUD(GetComponent<CarInnerCharacteristics>().username + Localisation.instanceLocalisation.GetText("т_запросилЛебедку"));
    }

    [PunRPC]
    public void NeedGasHelpRPC()
    {
        needFuel = true;
        gasIcon.SetActive(true);           
        UI_Map.instance.callHelp(transform, 4, false);
        UI_Controller.instance.viewMessageHUD(GetComponent<CarInnerCharacteristics>().username + Localisation.instanceLocalisation.GetText("т_запросилЗаправку"));
    }

    [PunRPC]
    public void NeedRepairHelpRPC()
    {
        needRepair = true;
        repairIcon.SetActive(true);
        UI_Map.instance.callHelp(transform, 6, false);
        UI_Controller.instance.viewMessageHUD(GetComponent<CarInnerCharacteristics>().username + Localisation.instanceLocalisation.GetText("т_запросилРемонт"));
    }

    [PunRPC]
    public void CancelTowingRequestRPC()
    {
        needTow = false;
        towIcon.SetActive(false);
        // The map call differs by ownership: 0 on the owning client, 1 on others.
        if(photonView.isMine)
            UI_Map.instance.callHelp(transform, 0, false);        
        else
            UI_Map.instance.callHelp(transform, 1, false);
    }

    [PunRPC]
    public void CancelFuelingRequestRPC()
    {
        needFuel = false;
        gasIcon.SetActive(false);

        if (photonView.isMine)
            UI_Map.instance.callHelp(transform, 0, false);
        else
            UI_Map.instance.callHelp(transform, 1, false);
    }

    [PunRPC]
    public void CancelRepairRequestRPC()
    {
        needRepair = false;
        repairIcon.SetActive(false);
        if (photonView.isMine)
            UI_Map.instance.callHelp(transform, 0, false);
        else
            UI_Map.instance.callHelp(transform, 1, false);   
    }

    /// <summary>
    /// A local change only, with no RPC or map update, unlike CancelTowingRequestRPC.
    /// </summary>
    public void DeactivateTowing()
    {
        towIcon.SetActive(false);
        needTow = false;
    }

    [PunRPC]
    public void ActivateUnhookButtonSlaveRPC(string playfabID)
    {
        // Sent to every client, but only the player with the matching PlayFab ID shows the unhook
        // and tow-request buttons and hides cancel.
        if (PlayerData.PlayFabId == playfabID)
        {
            helpMenu.unhookButton.SetActive(true);
            helpMenu.towButtonRequest.SetActive(true);
            helpMenu.cancelTowingButton.SetActive(false);
        }
    }

    // SERVICE OPERATIONS
    [PunRPC]
    public void TowingHelpRPC()
    {
    }

    [PunRPC]
    public void FuelingHelp()
    {
    }

    [PunRPC]
    public void repairHelp()
    {
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }
}
