/*
 * Clones the prefab under the content rect and returns the clone's itemScroll component. SetParent
 * is passed false so the clone keeps its local layout.
 */
using com.calroRix.VkUnityPlugin;
using UnityEngine;
using UnityEngine.UI;

public class scrollViewAdapter : MonoBehaviour
{
    public RectTransform prefab;  
    public RectTransform conternt;
    public Text countText;
    public ScrollRect scroll;


    public itemScroll CreateItem()
    {
        GameObject item = Instantiate(prefab.gameObject);
        item.transform.SetParent(conternt, false);
        return item.GetComponent<itemScroll>();
    }
}
