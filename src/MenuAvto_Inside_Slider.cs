using UnityEngine;
using UnityEngine.UI;

public class MenuAvto_Inside_Slider : MonoBehaviour {

	public Slider slider_curr;
	public Slider slider_mod;
	public Text txt_value;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	/// <summary>
	/// percent is a percentage change applied to val_installed. The smaller of the two values always
	/// goes to slider_curr, so the modified bar shows the gap. For example, val 100 and percent 20
	/// give curr 100 and mod 120. With percent -20 they give curr 80 and mod 100.
	/// </summary>
	public void setup(float val_installed, float percent, bool isInvert)
	{
		if(percent > 0)
		{
			if(!isInvert)
			{				
				slider_curr.value = val_installed;
				slider_mod.value = val_installed + (val_installed * (percent/100));
				slider_mod.fillRect.GetComponent<Image>().color = Color.green;
			}
			else
			{
				slider_curr.value = val_installed - (val_installed * (percent/100));
				slider_mod.value = val_installed;
				slider_mod.fillRect.GetComponent<Image>().color = Color.red;
			}
		}
		else
		{
			if(!isInvert)
			{				
				slider_curr.value = val_installed + (val_installed * (percent/100));
				slider_mod.value = val_installed;
				slider_mod.fillRect.GetComponent<Image>().color = Color.red;
			}
			else
			{
				slider_curr.value = val_installed + (val_installed * (percent/100));
				slider_mod.value = val_installed;
				slider_mod.fillRect.GetComponent<Image>().color = Color.green;
			}
		}
	}
}
