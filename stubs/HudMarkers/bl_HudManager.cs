// Stand-in for the HUD-marker asset's bl_HudManager: the list of on-screen markers and the switch
// that shows or hides them all (nothing is drawn).
using System.Collections.Generic;
using UnityEngine;

public class bl_HudManager : MonoBehaviour
{
    public static bl_HudManager instance;

    public List<bl_HudInfo> Huds = new List<bl_HudInfo>();
    public Transform LocalPlayer;
    // False while a menu window covers the world: no marker shows, whatever its own Hide says.
    public bool isViewAll = true;

    static bl_HudManager()
    {
        EngineHost.Resetting += () => instance = null;
    }

    void Awake()
    {
        instance = this;
    }

    public void viewAllHud(bool view)
    {
        isViewAll = view;
    }

    public void RemoveHud(int index)
    {
        if (index >= 0 && index < Huds.Count)
        {
            Huds.RemoveAt(index);
        }
    }
}
