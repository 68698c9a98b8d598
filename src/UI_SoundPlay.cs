using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holding the pointer sounds the horn until release.
/// </summary>
public class UI_SoundPlay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public UI_Sound soundPlayer;

    public void OnPointerDown(PointerEventData eventData) {
        soundPlayer.playHorn();
    }

    public void OnPointerUp(PointerEventData eventData) {
        soundPlayer.stopSound();
    }
}
