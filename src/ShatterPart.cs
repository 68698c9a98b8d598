using UnityEngine;

/// <summary>
/// A glass part that shatters on a hit and comes back whole on repair.
/// </summary>
public class ShatterPart : MonoBehaviour
{
    public Renderer rend;
    public bool shattered;

    /// <summary>
    /// Finds the renderer of the whole glass when none is set.
    /// </summary>
    public void SetShatterPart()
    {
        rend = GetComponent<Renderer>();
    }

    public void Shatter()
    {
        if (!rend)
        {
            SetShatterPart();
        }
        shattered = true;
        rend.enabled = false;
    }

    public void Repair()
    {
        if (!rend)
        {
            SetShatterPart();
        }
        shattered = false;
        rend.enabled = true;
    }
}
