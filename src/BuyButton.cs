/*
 * Forwards a pointer press to the assigned buy delegate; InnerImprovementsNode fills the price
 * texts before showing it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BuyButton : MonoBehaviour, IPointerDownHandler
{
    public delegate void Buy();
    public Text goldPrice;
    public Text bucksPrice;
    public Buy buy;

    public void OnPointerDown(PointerEventData e)
    {
        buy();
    }
}
