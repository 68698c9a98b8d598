// Stand-in for the Realistic Car Controller asset's RCC_Settings: the shared steering settings,
// created on first use (the asset loads them from Resources).
using UnityEngine;

public class RCC_Settings
{
    private static RCC_Settings instance;

    public bool useAccelerometerForSteering;
    public bool useSteeringWheelForSteering;

    static RCC_Settings()
    {
        EngineHost.Resetting += () => instance = null;
    }

    public static RCC_Settings Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new RCC_Settings();
            }
            return instance;
        }
    }
}
