using UnityEngine;

public class PauseHUD : MonoBehaviour {
    public void OpenPause ()
    {
        // The UI_Controller window must be named exactly "Pause"; with no match pauseWindow stays null.
        UI_Controller controller = FindObjectOfType<UI_Controller>();
        GameObject pauseWindow = null;
        foreach (var item in controller.windows)
        {
            if (item.name == "Pause")
            {
                pauseWindow = item;
            }
        }

        pauseWindow.SetActive(true);
    }
}
