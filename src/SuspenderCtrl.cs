/*
 * Keeps a suspension rig's visible parts in line with the moving wheels every frame. Each absorber
 * is stretched vertically to the height gap between it and its wheel. Each pivot is turned to face
 * along the line between its two wheels and placed midway between them. Each axle is then aimed at
 * its pivot. Axles read pivot transforms set earlier in the same Update, so the pivot loop has to
 * run before the axle loop.
 */
using UnityEngine;
using UnityEngine.UI;

public class SuspenderCtrl : MonoBehaviour
{
    // Структура колес точки подвеса
    [System.Serializable]
    public class WheelPivot
    {
        public Transform Wheel1;          
        public Transform Wheel2;         
        public Transform Pivot;         
    }
    public WheelPivot[] Wheels;         

    /******************************************************************************/    
    // Структура абсорбера
    [System.Serializable]
    public class AbsorberData
    {
        public Transform Wheel;           
        public Transform Absorber;       
        [HideInInspector] public float DistWheel;         
    }
    public AbsorberData[] Absorbers;

    [SerializeField] private float m_AbsorberXDist;

    /******************************************************************************/    
    // Структура оси
    [System.Serializable]    
    public class AxleData
    {
        public Transform Pivot;          
        public Transform Axle;          
    }
    public AxleData[] Axles;


    public HubsData[] Hubs;             

    /******************************************************************************/    
    // Структура ступицы
    [System.Serializable]
    public class HubsData
    {
        public Transform Pivot;         
        public Transform Hubs;           
    }


    private void Start()
    {
        foreach (var e in Absorbers)
        {
            if (e.Absorber.localPosition.x > e.Wheel.localPosition.x)
            {
            }
            else
            {
            }
        }
    }

    private void Update()
    {
        // Корректировка размера абсорбера,
        // согласно смещению колеса

        foreach (var e in Absorbers)
        {
            // Absorbers are sized before the pivots move, since they depend only on their wheel's
            // local height.
            ScaleAbsorber(e.Absorber, e.Wheel.localPosition);
        }
        // Angle Calculation

        for (int i = 0; i < Wheels.Length; i++)
        {            

            // Расчитываем трансформ,
            // для точки вращения подвеса

            var wheelsDirection = Wheels[i].Wheel1.transform.position - Wheels[i].Wheel2.transform.position;
            // LookRotation points the pivot's forward axis along the world direction from Wheel2
            // to Wheel1.
            Wheels[i].Pivot.transform.rotation = Quaternion.LookRotation(wheelsDirection);
           
            // Определяем локальное смещение,
            // для точки вращения подвеса

            Wheels[i].Pivot.localPosition = new Vector3(
                0, 
                 (Wheels[i].Wheel1.localPosition.y + Wheels[i].Wheel2.localPosition.y) / 2,
                 (Wheels[i].Wheel1.localPosition.z + Wheels[i].Wheel2.localPosition.z) / 2);
        }
                      
        // каждый элемент оси,
        // глядит на точку вращения подвеса

        foreach (var e in Axles)
        {            
            // LookAt turns the axle's forward axis toward the pivot's current world position.
            e.Axle.LookAt(e.Pivot);
        }
    }


    // Задает размер абсорбера,
    void ScaleAbsorber(Transform absorber, Vector3 wheelPos)
    {
        // The y scale is eight times the absolute height gap, so a wheel 0.25 below the absorber
        // gives a y scale of 2; x and z scales are kept.
        float currentDist = Mathf.Abs(absorber.localPosition.y - wheelPos.y);
        absorber.localScale = new Vector3(absorber.localScale.x, currentDist * 8, absorber.localScale.z);
    }
}
