// Stand-in for the Realistic Car Controller asset's RCC_Camera: follows the player car from behind
// at `distance` and `height`, looking at it.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public static RCC_Camera instance;

    public Transform playerCar;
    public float distance = 6f;
    public float height = 2f;

    static RCC_Camera()
    {
        EngineHost.Resetting += () => instance = null;
    }

    void Awake()
    {
        instance = this;
    }

    public void SetPlayerCar(GameObject player)
    {
        playerCar = player != null ? player.transform : null;
    }

    void LateUpdate()
    {
        if (playerCar == null)
        {
            return;
        }
        transform.position = playerCar.position - playerCar.forward * distance + Vector3.up * height;
        transform.LookAt(playerCar);
    }
}
