/*
 * Two serialized GameObject references, ropeBone and ropeGo, with no behaviour.
 */
using UnityEngine;

public class TowPoint : MonoBehaviour {
	public GameObject ropeBone;
	public GameObject ropeGo;
}
