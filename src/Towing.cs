/*
 * Links two networked cars for towing. Start has the owning client send a buffered RPC that sizes
 * or hides the tow detector. towToPlayer sends TowPlayer to everyone; it caps both cars' top speed
 * and, on the helper's own client, hands the towed car to the detector and calls PickUp. PickUp
 * picks the nearest pair of tow points, builds a chain of jointed link objects between them, shows
 * the rope and frees the towed car's brakes and downforce. UnhookRPC runs unhook on both cars to
 * undo this, and Update with OnPhotonSerializeView copies hook point names and state so other
 * clients redraw the rope.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

public class Towing : Photon.MonoBehaviour
{
    public GameObject towDetector;
    public GameObject closestMyTowPoint;
    public GameObject closestTowPointOtherCar;
    public List<GameObject> towPoints = new List<GameObject>();
    public List<GameObject> towLinks = new List<GameObject>();
    /// <summary>
    /// Set on the towed car to the Towing of the car pulling it, and cleared in unhook.
    /// </summary>
    public Towing masterTowingCar;
    /// <summary>
    /// hookMyCar and hookOtherCar hold the names of the chosen tow points; they are streamed so
    /// other clients can find the same points by name in Update.
    /// </summary>
    public string hookMyCar = String.Empty;
    public string hookOtherCar = String.Empty;
    /// <summary>
    /// brakeTorque and downForce are copied from the controller in Start so SetDefaultTorqueForce
    /// can restore them after PickUp zeros them on the towed car.
    /// </summary>
    public float brakeTorque;
    public float downForce;
    /// <summary>
    /// Holds the top speed saved before TowPlayer caps it at 20; unhook writes it back.
    /// </summary>
    public float maxspeed_temp;

    public bool isHook;
    /// <summary>
    /// True once Update has attached the rope for the current hook, so attaching or detaching runs
    /// only once per change of isHook.
    /// </summary>
    public bool synchronizedHook;
    public string nameSlaveCar = string.Empty;
    public bool isCanGetQuest = true;
    /// <summary>
    /// Uniform scale given to the detector when the car has an extra winch.
    /// </summary>
    public float distanceWinch;

    // Use this for initialization
    void Start()
    {
        if (PhotonNetwork.connected  && photonView.isMine)
            {
                var pc = PlayerData.getCurrentCar();
                // Only the last character of this entry is parsed, so it must be a digit or
                // int.Parse throws; a value ending in 0 hides the detector.
                string s = pc.carCharacter[14]; // получаем список доп.лебедкок для данной машины  
                Debug.Log("towing s: " + s);
                // AllBuffered, so clients that join later also get the detector setting.
                photonView.RPC("SetTowDetectorRPC", PhotonTargets.AllBuffered,
                    int.Parse(s.Substring(s.Length - 1, 1))); // получаем индекс доп. лебедки
            }
        // Read on every client, not only the owner, so each copy of the car has its own defaults
        // for SetDefaultTorqueForce.
        brakeTorque = GetComponent<RCC_CarControllerV3>().brakeTorque;
        downForce = GetComponent<RCC_CarControllerV3>().downForce;
    }

    [PunRPC]
    void SetTowDetectorRPC(int winch)
    {
        // Any index above zero scales the detector to distanceWinch on all three axes; zero or
        // below deactivates it.
        if (winch > 0)
        {
            towDetector.transform.localScale = new Vector3(distanceWinch, distanceWinch, distanceWinch);
        }
        else towDetector.SetActive(false);
    }

    public void towToPlayer(string fromPlayer, string toPlayer)
    {
        // Quests stay blocked until unhook runs on this car's owner and sets the flag back.
        isCanGetQuest = false;
        photonView.RPC("TowPlayer", PhotonTargets.AllBuffered, fromPlayer, toPlayer);
    }

    [PunRPC]
    void TowPlayer(string fromPlayer, string toPlayer)
    {
        // Cars are matched by playfabID among every CarInnerCharacteristics in the scene; if none
        // matches fromPlayer, slave stays this object.
        CarInnerCharacteristics[] carInnerCharacteristics = FindObjectsOfType<CarInnerCharacteristics>();
        GameObject slave = gameObject;
        for (int i = 0; i < carInnerCharacteristics.Length; i++)
            if (carInnerCharacteristics[i].playfabID == fromPlayer)
            {
                slave = carInnerCharacteristics[i].gameObject;
                // The towed car's speed is saved and capped on every client that receives the RPC.
                carInnerCharacteristics[i].GetComponent<Towing>().maxspeed_temp = carInnerCharacteristics[i].GetComponent<RCC_CarControllerV3>().maxspeed;
                carInnerCharacteristics[i].GetComponent<RCC_CarControllerV3>().maxspeed = 20f;

                             // Only the towed player's own client hides its help request and
                             // records the helper.
                             if (PlayerData.PlayFabId == fromPlayer)  // отключение системы поиска
                {
                    HelpMenu.instance.helpRequire.SetActive(false);
                    // The towed player's unhook names the helper, so both cars are released.
                    HelpMenu.instance.toPlayerPlayfabID = toPlayer;
                }
            }

        // Only the client that owns the helper car (toPlayer) goes on to build the joints, so the
        // physical chain exists there alone; other clients draw the rope from synced state.
        for (int i = 0; i < carInnerCharacteristics.Length; i++)
            if (carInnerCharacteristics[i].playfabID == toPlayer)
                if (carInnerCharacteristics[i].GetComponent<PhotonView>().isMine)
                {
                    // connectedBody must be set before PickUp, which reads it throughout.
                    carInnerCharacteristics[i].GetComponent<Towing>().towDetector.GetComponent<TowDetector>()
                        .connectedBody = slave;

                    carInnerCharacteristics[i].GetComponent<Towing>().towDetector.GetComponent<TowDetector>()
                        .connectedBody.GetComponent<Towing>().masterTowingCar = carInnerCharacteristics[i].GetComponent<Towing>();

                    carInnerCharacteristics[i].GetComponent<Towing>().PickUp(fromPlayer);

                    // The map marker type is 0 when the local player is toPlayer and 1 otherwise.
                    if (PlayerData.PlayFabId != toPlayer) // метка транспортируемой машины
                        UI_Map.instance.callHelp(carInnerCharacteristics[i].transform, 1, false);
                    else
                        UI_Map.instance.callHelp(carInnerCharacteristics[i].transform, 0, false);

                    // отключение системы поиска
                    HelpMenu.instance.CancelTowingRequest();
                    HelpMenu.instance.helpRequire.SetActive(false);
                    
                    // The helper car is capped to 20 as well, with its own speed saved for unhook.
                    carInnerCharacteristics[i].GetComponent<Towing>().maxspeed_temp = carInnerCharacteristics[i].GetComponent<RCC_CarControllerV3>().maxspeed;
                    carInnerCharacteristics[i].GetComponent<RCC_CarControllerV3>().maxspeed = 20f;
                }
        // Runs on every client receiving the RPC, matched or not.
        HelpMenu.instance.helpToPlayer.SetActive(false);
    }

    public void PickUp(string playfabID)
    {
        // Tells every copy of the towed car to show its unhook button, passing the towed player's
        // id.
        towDetector.GetComponent<TowDetector>().connectedBody
            .GetComponent<PhotonView>()
            .RPC("ActivateUnhookButtonSlaveRPC", PhotonTargets.All, playfabID);

        nameSlaveCar = towDetector.GetComponent<TowDetector>().connectedBody.name;

        // Chooses whichever of this car's first two tow points lies nearer to any of the towed
        // car's points, with ties going to index 0; towPoints needs at least two entries.
        if (towDetector.GetComponent<TowDetector>()
            .connectedBody.GetComponent<Towing>()
            .towPoints.Min(x => Vector3.Distance(x.transform.position, towPoints[0].transform.position)) <=
            towDetector.GetComponent<TowDetector>()
                .connectedBody.GetComponent<Towing>()
                .towPoints.Min(x => Vector3.Distance(x.transform.position, towPoints[1].transform.position))) // справа или слева тросса подойдет
            closestMyTowPoint = towPoints[0];
        else
            closestMyTowPoint = towPoints[1];

        hookMyCar = closestMyTowPoint.name; 

        // Find returns the first of the towed car's points whose distance equals the minimum,
        // which is the point nearest the one chosen here.
        closestTowPointOtherCar = towDetector.GetComponent<TowDetector>()
            .connectedBody.GetComponent<Towing>()
            .towPoints.Find(towPoint => Vector3.Distance(closestMyTowPoint.transform.position, towPoint.transform.position) ==
                                        towDetector.GetComponent<TowDetector>()
                                            .connectedBody.GetComponent<Towing>()
                                            .towPoints.Min(x =>
                                                Vector3.Distance(x.transform.position,
                                                    closestMyTowPoint.transform.position)));

        hookOtherCar = closestTowPointOtherCar.name; 

        var dist = closestTowPointOtherCar.transform.position - closestMyTowPoint.transform.position;
        // The link count is the whole part of the gap plus one; a gap of 3.4 gives four links at
        // 0.5, 2, 3 and 4 units along the line from this car's point.
        for (int i = 1; i <= (int)dist.magnitude + 1; i++)
        {
            GameObject link = new GameObject();
            if (i == 1)
                link.transform.position =
                    closestMyTowPoint.transform.position + (dist / (dist.magnitude * 2) * i);
            else
                link.transform.position =
                    closestMyTowPoint.transform.position + (dist / dist.magnitude * i);
            link.name = "Link";
            towLinks.Add(link);
        }


        for (int i = 0; i < towLinks.Count; i++)
        {
            // Adding a ConfigurableJoint also adds the Rigidbody that the next lines give a mass
            // of 50.
            var joint = towLinks[i].AddComponent<ConfigurableJoint>();
            joint.xMotion = ConfigurableJointMotion.Locked;
            joint.yMotion = ConfigurableJointMotion.Locked;
            joint.zMotion = ConfigurableJointMotion.Locked;

            towLinks[i].GetComponent<Rigidbody>().mass = 50;

            // Link 0 is tied to this car and every other link to the one before it. The link at
            // index (int)dist.magnitude, which is the last one, also gets a joint on the towed car
            // that is anchored at that car's chosen tow point; a single link (under one unit) is
            // both.
            if (i == 0 && i != (int)dist.magnitude)
                joint.connectedBody = GetComponent<Rigidbody>();
            else if (i > 0 && i != (int)dist.magnitude)
                joint.connectedBody = towLinks[i - 1].GetComponent<Rigidbody>();
            else
            {
                joint.connectedBody = i == 0 ? GetComponent<Rigidbody>() : towLinks[i - 1].GetComponent<Rigidbody>();
                var jointSlave = towDetector.GetComponent<TowDetector>()
                    .connectedBody.AddComponent<ConfigurableJoint>();
                jointSlave.xMotion = ConfigurableJointMotion.Locked;
                jointSlave.yMotion = ConfigurableJointMotion.Locked;
                jointSlave.zMotion = ConfigurableJointMotion.Locked;
                jointSlave.connectedBody = towLinks[i].GetComponent<Rigidbody>();
                if (closestTowPointOtherCar.Equals(towDetector
                    .GetComponent<TowDetector>()
                    .connectedBody.GetComponent<Towing>()
                    .towPoints[0]))
                    jointSlave.anchor = towDetector.GetComponent<TowDetector>()
                        .connectedBody.GetComponent<Towing>()
                        .towPoints[0].transform.localPosition;
                else
                    jointSlave.anchor = towDetector.GetComponent<TowDetector>()
                        .connectedBody.GetComponent<Towing>()
                        .towPoints[1].transform.localPosition;
            }

            // Projection pulls a link back when its joint error passes 5 units, which keeps the
            // chain from stretching apart under load.
            joint.projectionMode = JointProjectionMode.PositionAndRotation;
            joint.projectionDistance = 5;
            joint.enablePreprocessing = false;
        }

        // The rope is drawn by parenting its bone to the towed car's chosen point at zero offset,
        // so the rope end follows that car.
        closestMyTowPoint.GetComponent<TowPoint>().ropeGo.SetActive(true);
        closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.parent = closestTowPointOtherCar.transform;
        closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.localPosition = Vector3.zero;

        // With brakes and downforce at zero the towed car rolls freely behind the chain; unhook
        // restores both through SetDefaultTorqueForce.
        towDetector.GetComponent<TowDetector>().connectedBody.GetComponent<RCC_CarControllerV3>().brakeTorque = 0;
        towDetector.GetComponent<TowDetector>().connectedBody.GetComponent<RCC_CarControllerV3>().downForce = 0;

        // Buffered, so late joiners also cancel the towed car's request.
        towDetector.GetComponent<TowDetector>().connectedBody.GetComponent<PhotonView>().RPC("CancelTowingRequestRPC",
            PhotonTargets.AllBuffered);
        // isHook is streamed in OnPhotonSerializeView, which makes Update on other clients attach
        // the rope too.
        isHook = true;
    }

    // for command in hooking mode
    [PunRPC]
    public void UnhookRPC(string fromPlayer, string toPlayer)
    {
        // Every client running this unhooks both cars matched by id, so each car resets its own
        // fields.
        CarInnerCharacteristics[] carInnerCharacteristics = FindObjectsOfType<CarInnerCharacteristics>();
        for (int i = 0; i < carInnerCharacteristics.Length; i++)
            if (carInnerCharacteristics[i].playfabID == fromPlayer || carInnerCharacteristics[i].playfabID == toPlayer)
                carInnerCharacteristics[i].GetComponent<Towing>().unhook();
    }

    // for command
    private void unhook()
    {
        // Restores the top speed that TowPlayer saved before capping it.
        GetComponent<RCC_CarControllerV3>().maxspeed = maxspeed_temp;
        foreach (var link in towLinks)
            Destroy(link);
        towLinks.Clear();
        if (closestMyTowPoint)
        {
            closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.parent = null;
            closestMyTowPoint.GetComponent<TowPoint>().ropeGo.SetActive(false);
        }
        // Removes a joint on this car itself, which is where PickUp puts one when this car is the
        // towed car.
        Destroy(GetComponent<ConfigurableJoint>());
        // On the towing car the detector's body is the towed car, so its joint, master link, help
        // state, brakes and downforce are reset here.
        if (towDetector.GetComponent<TowDetector>().connectedBody)
        {
            Destroy(towDetector.GetComponent<TowDetector>()
                .connectedBody.GetComponent<ConfigurableJoint>());
            towDetector.GetComponent<TowDetector>().connectedBody.GetComponent<HelpManager>().DeactivateTowing();
            towDetector.GetComponent<TowDetector>().connectedBody.GetComponent<Towing>()
                .masterTowingCar = null;

            towDetector.GetComponent<TowDetector>().connectedBody.GetComponent<Towing>().SetDefaultTorqueForce();
        }

        // UI and quest flag change only on the owner's client.
        if (GetComponent<PhotonView>().isMine)
        {
            HelpMenu.instance.unhookButton.SetActive(false);
            HelpMenu.instance.helpRequire.SetActive(true);
            isCanGetQuest = true;
        }

        nameSlaveCar = string.Empty;
        isHook = false;
    }

    public void SetDefaultTorqueForce()
    {
        GetComponent<RCC_CarControllerV3>().brakeTorque = brakeTorque;
        GetComponent<RCC_CarControllerV3>().downForce = downForce;
    }

    // Update is called once per frame
    void Update()
    {
        if (isHook)
        {
            // If the towed car's point is gone while the rope bone still has a parent, the hook is
            // dropped through HelpMenu.Unhook.
            if (!closestTowPointOtherCar
                && closestMyTowPoint
                && closestMyTowPoint.GetComponent<TowPoint>()
                && closestMyTowPoint.GetComponent<TowPoint>().ropeBone
                && closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.parent
            )
                HelpMenu.instance.Unhook();
            // Runs once per hook, on the owner as well, and attaches the rope from the synced
            // names.
            if (!synchronizedHook)
            {
                Towing slaveTowing = GameObject.Find(nameSlaveCar).GetComponent<Towing>();
                // These locals share the fields' names and shadow them, so the fields are left as
                // they were.
                GameObject closestTowPointOtherCar = slaveTowing.towPoints.Find(towPoint =>
                    towPoint.name == hookOtherCar);
                GameObject closestMyTowPoint = towPoints.Find(towPoint => towPoint.name == hookMyCar);

                closestMyTowPoint.GetComponent<TowPoint>().ropeGo.SetActive(true);
                closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.parent =
                    closestTowPointOtherCar.transform;
                closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.localPosition =
                    Vector3.zero;
                synchronizedHook = true;
            }
        }
        else
        {
            // When isHook turns false, the rope is found again by name and hidden once.
            if (synchronizedHook)
            {
                GameObject closestMyTowPoint = towPoints.Find(towPoint => towPoint.name == hookMyCar);
                closestMyTowPoint.GetComponent<TowPoint>().ropeGo.SetActive(false);
                closestMyTowPoint.GetComponent<TowPoint>().ropeBone.transform.parent = null;
                synchronizedHook = false;
            }
        }
    }

    /// <summary>
    /// The owner writes these four values and the other clients read them; both sides rely on this
    /// exact order.
    /// </summary>
    private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        stream.Serialize(ref hookMyCar);
        stream.Serialize(ref hookOtherCar);
        stream.Serialize(ref isHook);
        stream.Serialize(ref nameSlaveCar);
    }
}
