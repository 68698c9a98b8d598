/*
 * Drives an automatic turret: each frame it chooses a target from targets, turns the tower toward
 * it, clamps the yaw, and fires a Weapon_Bullet when the target is within distFire. Two countdowns
 * set in shoot() and run down in Update gate the reload (isShoot) and hide the muzzle flash.
 * Nothing runs until Mode_Derbi_Controller.instance exists.
 */
using UnityEngine;
using Photon;

public class Weapon_Controller : UnityEngine.MonoBehaviour {

    public GameObject bulletPrefab,bullet;

    public Transform tower, barrel, mouth;
    public GameObject flash;

    public CarInnerCharacteristics[] targets;
    public Transform target;
    public bool isCheck;
    public bool isShoot;
    public bool isCanShoot = true;
    public bool isFlash;
    public float timer_Shoot;
    public float timer_Flash;
    public float distToTarget;

    public float rateFire = 1;
    public float distFire = 30;

    // Use this for initialization
    void Start () 
	{
        // With this large start value, on the first frame any car within 10000 units can replace
        // the fallback target.
        distToTarget = 10000;
    }
	
	// Update is called once per frame
	void Update () 
	{
        if(!Mode_Derbi_Controller.instance)
        {
            return;
        }

        if (target == null)
            target = targets[0].transform;

        // Index 0 only serves as the fallback. Each later car is compared against last frame's
        // target distance, which the loop does not update, so the last qualifying car wins; cars
        // on this turret's own root are skipped.
        for (int i = 1; i < targets.Length; i++)
        {
            if(targets[i] != null)

                if (Vector3.Distance(transform.position, targets[i].transform.position) < distToTarget)
                if (targets[i].transform.root != transform.root)
                {
                    target = targets[i].transform;
                }
        }

        distToTarget = Vector3.Distance(transform.position, target.position);

        // With distFire 30, a target at 25 units is fired on, but only once the 1 s reload set in
        // shoot() has ended.
        if (distToTarget < distFire && !isShoot && isCanShoot)
            shoot();
        
        if (isFlash)
        {
            if (timer_Flash > 0)
            {
                timer_Flash -= Time.deltaTime;
            }
            else
            {
                isFlash = false;
                flash.SetActive(false);
            }
        }

        if(isShoot)
        {
            if (timer_Shoot > 0)
            {
                timer_Shoot -= Time.deltaTime;
            }
            else
            {
                isShoot = false;
            }
        }

        if (target)
        {
            if(target != Mode_Derbi_Controller.instance.transform)        
                tower.LookAt(target);

            // Yaw reads 0 to 360: 100 snaps to 90, 200 snaps to -90 (read back as 270), and
            // exactly 120 is left unchanged.
            if (tower.transform.localEulerAngles.y >= 90)
            {
                if (tower.transform.localEulerAngles.y < 120)
                    tower.transform.localEulerAngles = new Vector3(0, 90, 0);
            }

            if (tower.transform.localEulerAngles.y < 250)
            {
                if (tower.transform.localEulerAngles.y > 120)
                    tower.transform.localEulerAngles = new Vector3(0, -90, 0);
            }

            if ((tower.transform.localEulerAngles.y >= 90 && tower.transform.localEulerAngles.y < 120) ||
                (tower.transform.localEulerAngles.y < 250 && tower.transform.localEulerAngles.y > 120) ||
                target == Mode_Derbi_Controller.instance.transform)
            {
                isCheck = false;
            }
            else
            {
                isCheck = true;
            }
        }
    }

    void shoot()
    {
        if (target == Mode_Derbi_Controller.instance.transform)
            return;

        timer_Shoot = 1f;
        timer_Flash = 0.1f;
        flash.SetActive(true);
        isFlash = true;
        isShoot = true;

        bullet = Instantiate(bulletPrefab, mouth);

        // myParent lets the bullet ignore this car's own colliders; after placement at the muzzle
        // it is unparented so it flies independently of the turret.
        bullet.GetComponent<Weapon_Bullet>().myParent = transform.root;

        bullet.transform.localPosition = Vector3.zero;
        bullet.transform.localRotation = Quaternion.identity;

        bullet.transform.parent = null;
        bullet.transform.LookAt(target);
    }
}
