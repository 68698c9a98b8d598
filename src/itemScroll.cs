using com.calroRix.VkUnityPlugin;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the VK friends list: the friend and the avatar downloaded for the row.
/// </summary>
public class itemScroll : MonoBehaviour
{
    public VKUser friend;
    public RawImage image;

    public void setUpImage(Texture2D texture)
    {
        image.texture = texture;
    }
}
