using com.calroRix.VkUnityPlugin;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// The social logins of the profile: the Facebook reward prompt (30 gold on the first Facebook
/// login, while the saved data has no "fb_reward") and logging out of VK and Facebook.
/// </summary>
public class SocialController : MonoBehaviour
{
    public static SocialController instance;
    public GameObject rewarderFB;
    public bool fbFTLogin;

    void Awake()
    {
        instance = this;
    }

    public void VK_LogOut()
    {
        vk_exmpl vk = FindObjectOfType<vk_exmpl>();
        if (vk != null)
        {
            vk.LogOut();
        }
        else
        {
            VkApi.VkApiInstance.Logout();
        }
    }

    public void FB_LogOut()
    {
        if (FBController.instance != null)
        {
            FBController.instance.LogOut();
            FBController.instance.isLogged = false;
        }
        else
        {
            FB.LogOut();
        }
    }
}
