using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Holding the pointer sounds the horn until release: in the Garage locally, elsewhere on the
/// player's own car for everyone (it fades out on release).
/// </summary>
public class UI_SoundPlay : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
    public UI_Sound soundPlayer;

    public void OnPointerDown(PointerEventData eventData) {
        if (SceneManager.GetActiveScene().name != "Garage") {
            HornsAndPhrases_UI.instance.sync("playHorn", PlayerData.horn_current);
            return;
        }
        soundPlayer.playHorn();
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (SceneManager.GetActiveScene().name != "Garage") {
            HornsAndPhrases_UI.instance.sync("stopHorn", PlayerData.horn_current);
            return;
        }
        soundPlayer.stopSound();
    }
}
