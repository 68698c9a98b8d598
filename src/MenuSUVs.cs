/*
 * Base class that turns a pointer press into a call of the OnMouseDown delegate a subclass
 * assigns.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class MenuSUVs : MonoBehaviour, IPointerDownHandler {

    protected delegate void Method();
    protected Method OnMouseDown;

    public void OnPointerDown(PointerEventData e)
    {
        OnMouseDown();
    }
}
