/*
 * Applies the carcass with the configured index as soon as the pointer presses this element, with
 * no price check or save.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ProtectiveCarcassMenu : MonoBehaviour, IPointerDownHandler
{
    public int protectiveCarcassIndex;

    #region IPointerDownHandler implementation

    void IPointerDownHandler.OnPointerDown(PointerEventData e)
    {
        GameManager.instance.carSpecifications.SetProtectiveCarcass(protectiveCarcassIndex);
    }

    #endregion
}
