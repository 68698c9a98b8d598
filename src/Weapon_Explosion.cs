/*
 * Removes the explosion object once timer seconds have run down, 0.1 by default.
 */
using UnityEngine;

public class Weapon_Explosion : MonoBehaviour {

    public float timer = 0.1f;

	void Start () 
	{
		
	}
	
	void Update () 
	{
        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
