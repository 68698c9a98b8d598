// Stand-in for the HUD-marker asset's bl_HudInfo: one marker's data (target, icon, text, arrow).
using System;
using UnityEngine;

[Serializable]
public class bl_HudInfo
{
    public int iconType;
    public Transform m_Target;
    public string m_Text;
    public Texture2D m_Icon;
    public bool Hide;
    public m_Arrow Arrow = new m_Arrow();

    [Serializable]
    public class m_Arrow
    {
        public Texture2D ArrowIcon;
        public bool ShowArrow;
    }
}
