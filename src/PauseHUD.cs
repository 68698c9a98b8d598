using UnityEngine;

public class PauseHUD : MonoBehaviour {
    public void OpenPause ()
    {
        // The UI_Controller window must be named exactly "Pause"; with no match g stays null.
        UI_Controller pause = FindObjectOfType<UI_Controller>();
        GameObject g = null;
        foreach (var item in pause.windows)
        {
            if (item.name == "Pause")
            {
                g = item;
            }
        }

        g.SetActive(true);
    }
}
