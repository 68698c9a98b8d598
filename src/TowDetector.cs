/*
 * Holds the tow target that FuelingRepairDetector assigns.
 */
using UnityEngine;

public class TowDetector : Photon.MonoBehaviour {
	public GameObject connectedBody;
}
