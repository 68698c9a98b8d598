/*
 * A trigger on the player's car that sets up the shared HelpMenu while another collider stays
 * inside it. Near a HelpStantion it shows the fuel and repair buttons the station offers. Near a
 * car whose HelpManager asks for fuel, repair or a tow, checked in that order, it shows a
 * help-to-player prompt. On exit the same path runs with activate false. TimerRepair counts
 * timeRepair down on the HUD, then sends a "Repair" RPC to connectedBody.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FuelingRepairDetector : MonoBehaviour
{

    [HideInInspector]
    public GameObject connectedBody;

    private bool timerRepairStart;
    CarCharacteristicsUI carCharacteristicsUI;
    private float timeRepair;
    public TowDetector towDetector;
    PhotonView photonView;
    HelpMenu helpMenu;
    HelpStantion helpStantion;
    HelpManager helpManager;
    string playfabID;

    Towing towing;
    private float timer;

    /// <summary>
    /// Hides the HUD timer at start. Repair module level n takes moduleRepairLevels[n-1]; level 0
    /// leaves timeRepair at 0.
    /// </summary>
    void Start()
    {
        if (GameObject.FindGameObjectWithTag("HUD"))
        {
            carCharacteristicsUI = GameObject.FindGameObjectWithTag("HUD").GetComponent<CarCharacteristicsUI>();
            carCharacteristicsUI.timerIdicator.gameObject.SetActive(false);
        }

        if (GameManager.instance && GameManager.instance.carInnerCharacteristics && GameManager.instance.carInnerCharacteristics.RepairModule > 0)
        {
            timeRepair = GameManager.instance.carInnerCharacteristics.moduleRepairLevels[GameManager.instance.carInnerCharacteristics.RepairModule - 1];
        }
    }

    void OnTriggerStay(Collider col)
    {                
        ActivateHelpButtons(true, col);
    }

    void OnTriggerExit(Collider col)
    {
        ActivateHelpButtons(false, col);
    }

    void ActivateHelpButtons(bool activate, Collider col)
    {
        // Disables the component and returns, so no help buttons are set in these scenes.
        if (SceneManager.GetActiveScene().name == "football" || SceneManager.GetActiveScene().name == "derbi")
        {
            this.enabled = false;
            return;
        }
            

        // Root components are re-read on every stay or exit call.
        photonView = transform.root.GetComponent<PhotonView>();

        // helpMenu is set only when the root has a HelpManager, yet it is dereferenced below.
        if (transform.root.GetComponent<HelpManager>())
            helpMenu = transform.root.GetComponent<HelpManager>().helpMenu;

        helpStantion = col.GetComponent<HelpStantion>();
        helpManager = col.GetComponent<HelpManager>();

        // A collider without CarInnerCharacteristics leaves playfabID at its previous value.
        if (col.GetComponent<CarInnerCharacteristics>())
            playfabID = col.GetComponent<CarInnerCharacteristics>().playfabID;

        towing = transform.root.GetComponent<Towing>();

        // Station buttons change only on the owner's client, and each shows only if the station
        // offers that service.
        if (photonView.isMine && helpStantion)
        {
            helpMenu.btn_FuelStantion.SetActive(activate && helpStantion.isFuel);
            helpMenu.btn_RepairStantion.SetActive(activate && helpStantion.isRepair);
        }


        if (helpManager)
        {
            // The other car's requests are copied into the menu on every client, owned or not.
            helpMenu.toPlayer_needTow = helpManager.needTow;
            helpMenu.toPlayer_needFuel = helpManager.needFuel;
            helpMenu.toPlayer_needRepair = helpManager.needRepair;

            if (helpManager.needFuel)
            {
                if (photonView.isMine)
                {
                    connectedBody = col.gameObject;
                    // helpToPlayerType is set to 2 for fuel, 3 for repair and 1 for tow.
                    helpMenu.helpToPlayerType = 2;
                    helpMenu.toPlayerPlayfabID = playfabID;
                    helpMenu.helpToPlayer.SetActive(activate);
                }
            }
            else if (helpManager.needRepair)
            {
                if (photonView.isMine)
                {
                    connectedBody = col.gameObject;
                    helpMenu.helpToPlayerType = 3;
                    helpMenu.toPlayerPlayfabID = playfabID;
                    helpMenu.helpToPlayer.SetActive(activate);
                }
            }
            else if(helpManager.needTow)
            {
                if (photonView.isMine)
                {
                    // A tow is offered only while this car has nothing hooked, and the target is
                    // also handed to towDetector.
                    if (!towing.isHook)
                    {
                        connectedBody = col.gameObject;
                        towDetector.connectedBody = connectedBody;
                        helpMenu.helpToPlayerType = 1;
                        helpMenu.toPlayerPlayfabID = playfabID;
                        helpMenu.helpToPlayer.SetActive(activate);
                    }
                    else
                    {
                        helpMenu.helpToPlayer.SetActive(false);
                    }
                }
            }

            // These checks run last and override any branch above, hiding the prompt when nothing
            // is requested or a tow is already hooked.
            if(!helpManager.needFuel && !helpManager.needRepair && !helpManager.needTow)
            {
                helpMenu.helpToPlayer.SetActive(false);
            }

            if (towing.isHook)
            {
                helpMenu.helpToPlayer.SetActive(false);
            }
        }
    }

    System.Collections.IEnumerator TimerRepair()
    {
        float timer = timeRepair;

        while (timer >= 0)
        {
            float minutes = timer / 60;
            float seconds = timer % 60;
            // For example, timer 125 shows "02:05"; the text is refreshed once per frame until
            // timer drops below zero.
            carCharacteristicsUI.timerIdicator.text = "Ремонт: " + string.Format("{0:00}:{1:00}", Mathf.Floor(minutes), Mathf.Floor(seconds));
            yield return null;
            timer -= Time.deltaTime;
        }

        carCharacteristicsUI.timerIdicator.gameObject.SetActive(false);
        // Once the countdown ends, the repair is sent through the target car's own PhotonView to
        // all clients.
        connectedBody.GetComponent<PhotonView>().RPC("Repair", PhotonTargets.All);
    }
}
