/*
 * Culls a distant car. Each frame it measures the distance from the main camera; past
 * distanceRenderOff it disables every child Renderer, and past distancePhysicsOff it turns off
 * activatePhysics on the RCC_CarControllerV3. The two flags make each switch happen only when a
 * threshold is crossed, not every frame.
 */
using UnityEngine;

public class Optimizer : MonoBehaviour {

	private bool disableRenderCar;
    private bool disablePhysicsCar;
    public float distancePhysicsOff;
    public  float distanceRenderOff;


    void Update () {
        // Needs a camera tagged MainCamera, since Camera.main is null otherwise.
        float distance = Vector3.Distance(Camera.main.transform.position, gameObject.transform.position);

        if (distance > distanceRenderOff)
        {
            if (!disableRenderCar)
            {
                disableRenderCar = true;
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                foreach (var item in renderers)
                {
                    item.enabled = false;
                }
            }
        }
        else
        {
            if(disableRenderCar)
            {
                disableRenderCar = false;
                // Renderers are fetched again here, so children added while hidden are turned back
                // on too.
                foreach (Renderer item in GetComponentsInChildren<Renderer>())
                {
                    item.enabled = true;
                }
            }
        }

        if(distance > distancePhysicsOff)
        {
            if(!disablePhysicsCar)
            {
                // The controller must be on this same object.
                GetComponent<RCC_CarControllerV3>().activatePhysics = false;
                disablePhysicsCar = true;
            }
        }else
        {
            if(disablePhysicsCar)
            {
                GetComponent<RCC_CarControllerV3>().activatePhysics = true;
                disablePhysicsCar = false;
            }
        }
    }
}
