using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// This is a plain data class, not a MonoBehaviour. Its state uses the same 1 to 4 codes as
/// MenuAvto_Item.setup.
/// </summary>
public class Sticker {
	public string id;
	public Sprite img;

	public string VC;
	public int price;

	public int state;//1 не куплено 2 куплено 3 установлено 4 недоступен
}
