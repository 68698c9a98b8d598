/*
 * Turns one cargo piece into a physics body in stages and can put it back at its starting spot.
 * The first checkInit records the piece's parent and local pose and takes the car's PhotonView.
 * For the owner, it also moves the piece under the controller's goParent. One second later the
 * piece gets its colliders and a kinematic Rigidbody, and one second after that physics moves it.
 */
using UnityEngine;

public class Quest_Gruz_Item_Dynamic : MonoBehaviour {

	private Vector3 start_position;
	private Quaternion start_rotation;
	private Vector3 start_scale;
	private Transform start_parent;

	[HideInInspector]
	public PhotonView photonView;

	private Rigidbody rigid;

	private bool isInit;

	// Use this for initialization
	void Start () {
		// Lifts the piece one unit above its placed local height, once, on its first frame.
		transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y + 1, transform.localPosition.z);
	}

	public void checkInit (PhotonView photonView_) {
		if (!isInit) {
			init (photonView_);
		}
	}

	private void init (PhotonView photonView_) {
		if (gameObject.GetComponent<MeshCollider> ()) {
			gameObject.GetComponent<MeshCollider> ().enabled = false;
		}
		if (gameObject.GetComponent<BoxCollider> ()) {
			gameObject.GetComponent<BoxCollider> ().enabled = false;
		}
		isInit = true;
		start_parent = transform.parent;
		start_position = transform.localPosition;
		start_rotation = transform.localRotation;
		start_scale = transform.localScale;
		photonView = photonView_;
		// Setting transform.parent keeps the world pose, so the piece stays where it is but stops
		// following the car.
		if (transform.root.GetComponent<PhotonView> ().isMine) {
            transform.parent = transform.root.GetComponent<Quest_Gruz_Controller>().goParent.transform;
        }
		if (photonView.isMine) {
			Invoke ("setRigid", 1);
		}
	}

	private void setRigid () {
		CancelInvoke ("setRigid");
		if (gameObject.GetComponent<MeshCollider> ()) {
			gameObject.GetComponent<MeshCollider> ().enabled = true;
		}
		if (gameObject.GetComponent<BoxCollider> ()) {
			gameObject.GetComponent<BoxCollider> ().enabled = true;
		}
		gameObject.AddComponent<Rigidbody> ();
		rigid = gameObject.GetComponent<Rigidbody> ();
		rigid.isKinematic = true;
		rigid.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		rigid.interpolation = RigidbodyInterpolation.Interpolate;
		Invoke ("setKin", 1);
	}

	private void setKin () {
		CancelInvoke ("setKin");
		rigid.isKinematic = false;
    }

    /// <summary>
    /// The body is kinematic while its pose is restored and is released afterwards, so physics does
    /// not act on it mid-move. With isRoot set, the owner's piece is then detached again at its
    /// restored spot.
    /// </summary>
    public void reset(bool isRoot) {
        if (rigid != null) {
            rigid.isKinematic = true;
        }
        transform.SetParent (start_parent);
		transform.localPosition = start_position;
		transform.localRotation = start_rotation;
		transform.localScale = start_scale;
        if (isRoot)
        {
            if (transform.root.GetComponent<PhotonView>().isMine)
            {
                transform.parent = transform.root.GetComponent<Quest_Gruz_Controller>().goParent.transform;
            }
        }
		if (rigid != null) {
			rigid.isKinematic = false;
		}
	}

}
