using UnityEngine;

public class UI_Disconnected : MonoBehaviour
{

    public static UI_Disconnected instance;
    // Use this for initialization

    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// A logged-in player reconnects to Photon; otherwise this panel hides and the login flow
    /// starts again.
    /// </summary>
    public void restartGame()
    {
        if (PlayerData.isLogin)
        {
            PhotonNetwork.Reconnect();
        }
        else
        {
            gameObject.SetActive(false);
            LoginPlayFabGPSCustom.instance.startInit();
        }
    }
}
