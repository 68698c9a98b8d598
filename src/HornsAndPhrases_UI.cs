using UnityEngine;

/// <summary>
/// Sends a horn or phrase of the local player to everyone through the HornsAndPhrases RPC on the
/// player's own car.
/// </summary>
public class HornsAndPhrases_UI : MonoBehaviour
{
    public static HornsAndPhrases_UI instance;

    void Awake()
    {
        instance = this;
    }

    public void sync(string method, string id)
    {
        foreach (HornsAndPhrases hp in FindObjectsOfType<HornsAndPhrases>())
        {
            if (hp.photonView.isMine)
            {
                hp.photonView.RPC(method, PhotonTargets.All, id);
                return;
            }
        }
    }
}
