/*
 * Handles a press on the back control: it leaves the root menu or steps back one level, then
 * reapplies the current car's specifications.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BackButton : MonoBehaviour, IPointerDownHandler
{
    [HideInInspector]
    public NavigationMenu navigationMenu;

    [HideInInspector]
    public NodeNavigationMenu rootNode;

    void IPointerDownHandler.OnPointerDown(PointerEventData e)
    {
        if (rootNode.isRootNode)
            rootNode.GoToOtherMenu();
        if(navigationMenu)
            navigationMenu.Back();
        GameManager.instance.carSpecifications.SetCarSpecifications();
    }
}
