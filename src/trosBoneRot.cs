/*
 * On each physics step, aims bone1 at bone2, turns it by -90 degrees about x and +90 about z, and
 * copies that rotation to bone2.
 */
using UnityEngine;

public class trosBoneRot : MonoBehaviour {

    public Transform bone1;
    public Transform bone2;

	void FixedUpdate () {
        if (bone1 && bone2)
        {
            bone1.LookAt(bone2);
            bone1.localEulerAngles = new Vector3(bone1.localEulerAngles.x - 90, bone1.localEulerAngles.y, bone1.localEulerAngles.z + 90);
            bone2.rotation = bone1.rotation;
        }
    }
}
