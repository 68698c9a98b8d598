// Stand-in for the Realistic Car Controller asset's RCC_UIController: an on-screen pedal button
// that is `pressing` between pointer down and pointer up.
using UnityEngine;
using UnityEngine.EventSystems;

public class RCC_UIController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public bool pressing;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressing = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressing = false;
    }

    void OnDisable()
    {
        pressing = false;
    }
}
