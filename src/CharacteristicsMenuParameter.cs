/*
 * One stat row: a name label, a value label, and two bars whose widths are drawn as a fraction of
 * 350 units.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacteristicsMenuParameter : MonoBehaviour
{
    public Text name;
    public Text value;
    public Image yellowLine;
    public Image greenLine;

    /// <summary>
    /// Width is 350 × current / max; for example, 30 of 120 gives 87.5. A max of 0 gives a
    /// non-finite width.
    /// </summary>
    public void SetGreenLine(float currentValue, float maxValue)
    {
        greenLine.GetComponent<RectTransform>().sizeDelta = new Vector2(350 * (currentValue / maxValue), greenLine.GetComponent<RectTransform>().sizeDelta.y);
    }

    public void SetYellowLine(float currentValue, float maxValue)
    {
        yellowLine.GetComponent<RectTransform>().sizeDelta = new Vector2(350 * (currentValue / maxValue), yellowLine.GetComponent<RectTransform>().sizeDelta.y);
    }

    public void SetColorValue(Color color)
    {
        value.color = color;
    }

    public void SetValue(string _value)
    {
        value.text = _value;
    }

    /// <summary>
    /// Only the green bar and the value colour are reset; the yellow bar and both texts keep their
    /// values.
    /// </summary>
    public void Reset()
    {
        SetGreenLine(0, 1);
        SetColorValue(Color.white);
    }
}
