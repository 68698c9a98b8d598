/*
 * Shows a sticker slot as an add placeholder, or as the sprite of the catalog item whose id
 * matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAvto_ItemSticker : MonoBehaviour {

	public Image img;
	public GameObject img_add_go;
	public GameObject img_go;

	// Use this for initialization
	void Start () {		
	}
	
	// Update is called once per frame
	void Update () {		
	}

	public void setup(string id)
	{
		img_add_go.SetActive(true);
		img_go.SetActive(false);

		// The loop never breaks, so with duplicate ids the last match's sprite wins.
		for(int b = 0; b < PlayerData.catalogItems.Count; b++)
		{
			if(PlayerData.catalogItems[b].ItemId == id)
			{
				img_add_go.SetActive(false);
				img_go.SetActive(true);

				img.sprite = PlayerData.catalogItems[b].img;
			}
		}

	}
}
