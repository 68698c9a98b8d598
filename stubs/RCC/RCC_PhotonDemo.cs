// Stand-in for the Realistic Car Controller asset's RCC_PhotonDemo scene object: the spawn points
// and the chat notice objects the game uses.
using UnityEngine;
using UnityEngine.UI;

public class RCC_PhotonDemo : MonoBehaviour
{
    public static RCC_PhotonDemo instance;

    public Transform spawnPoint;
    public Text chatMsg;
    public GameObject chatMsgGO;
    public GameObject chatNewMsgGO;
    public GameObject chatNewMsgGO_Phone;

    static RCC_PhotonDemo()
    {
        EngineHost.Resetting += () => instance = null;
    }

    void Awake()
    {
        instance = this;
    }
}
