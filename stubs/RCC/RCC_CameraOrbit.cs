// Stand-in for the Realistic Car Controller asset's RCC_CameraOrbit: the game only holds a
// reference to it (orbiting follows touch input, which there is none of).
using UnityEngine;

public class RCC_CameraOrbit : MonoBehaviour
{
}
