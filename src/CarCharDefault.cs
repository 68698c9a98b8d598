/*
 * Stores per-car default stats in a serialized list, with each value paired with a maximum. The
 * component is published through a static instance that Start sets, so lookups by car name work
 * only after that Start has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[SerializeField]
public class CarCharDefault : MonoBehaviour {
    [Serializable]
    public class CarCharDefault_Item
    {
        public string carName;
        public float power;
        public float power_max;
        public float speed;
        public float speed_max;
        public float fuel;
        public float fuel_max;
        public float fuelConsum;
        public float fuelConsum_max;
        public float strength;
        public float strength_max;
        public float carry;
        public float carry_max;
        public float winch;
        public float winch_max;
    }
    
    public static CarCharDefault instance;
    public List<CarCharDefault_Item> items = new List<CarCharDefault_Item>(1);

	// Use this for initialization
	void Start () {
        instance = this;
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Linear scan that returns the first exact name match, so later duplicates can never be
    /// reached; null comes back for an empty list or no match.
    /// </summary>
    public CarCharDefault_Item getCarDataDefault(string carName)
    {
        
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i].carName == carName)
                {
                    return items[i];
                }
            }
        

        return null;
    }

}
