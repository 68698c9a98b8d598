/*
 * Plain avatar record: id, sprite, price, VC code and display state.
 */
using UnityEngine;

public class Avatar{

	public string id;
	public Sprite img;
    public string VC;
    public int price;
    public int state;// 0-NONE,1-forBuy,2-forInstall,3- installed


}
