/*
 * Moves a fired projectile along its forward axis and, on striking another car, reports damage
 * from the shooting client and spawns an explosion.
 */
using UnityEngine;
using Photon;

public class Weapon_Bullet : UnityEngine.MonoBehaviour {

    public GameObject explosionPrefab;
    public Transform myParent;

    public float speed = 10;
    public int damage = 10;
    
    void Start () 
	{
		// A bullet that hits no car is gone after 10 seconds.
		Destroy(gameObject, 10f);
	}
	
	void Update () 
	{
        transform.position += transform.forward * Time.deltaTime * speed;

    }

    private void OnTriggerEnter(Collider other)
    {
        // Only a solid box collider on a CarInnerCharacteristics object outside the shooter's own
        // hierarchy counts as a hit; anything else lets the bullet fly on.
        if(other.gameObject.GetComponent<BoxCollider>())
        if(!other.gameObject.GetComponent<BoxCollider>().isTrigger && other.transform.root != myParent)
        if (other.gameObject.GetComponent<CarInnerCharacteristics>())
        {
                Debug.LogError("OnTriggerEnter: " + other.gameObject.name);

                // Only the owning client sends the hit, so the damage is not reported by every
                // client.
                if (myParent.GetComponent<PhotonView>().isMine)
                {
                    if (other.transform.root.GetComponent<VehicleDamage>())
                        Mode_Derbi_Controller.instance.hitPlayerSend(PlayerData.PlayFabId, other.gameObject.GetComponent<CarInnerCharacteristics>().playfabID, damage);
                }

                Instantiate(explosionPrefab, transform.position, Quaternion.identity);

            Destroy(this.gameObject);

        }
        
    }
}
