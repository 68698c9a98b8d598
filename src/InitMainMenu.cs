using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InitMainMenu : MonoBehaviour
{
    public Text gold;
    public Text bucks;

    public GarageRepair garageRepair;

    public List<GameObject> cars = new List<GameObject>();

    void Awake()
    {
        // Runs in Awake, so GameManager.instance must already exist.
        GameManager.instance.isMainMenu = true;
        UpdateMoneyUI();
        PlaceCars();
    }

    /// <summary>
    /// The selected car stands in the garage spot and alone carries the tag "Player", by which
    /// GameManager finds the car the menus act on; the others are parked. Also run on each open of
    /// the car list.
    /// </summary>
    public void PlaceCars()
    {
        for(int i = 0; i < cars.Count; i++)
        {
            Debug.Log("cars[i].GetComponent<CarSpecifications>().carName: " + cars[i].GetComponent<CarSpecifications>().carName + " and GameManager.instance.CurrentCar: " + GameManager.instance.CurrentCar);
            if(cars[i].GetComponent<CarSpecifications>().carName == GameManager.instance.CurrentCar)
            {
                cars.ForEach(car => car.tag = "Untagged");
                cars[i].tag = "Player";
                cars[i].GetComponent<CarSpecifications>().SetCarSpecifications();
                cars[i].GetComponent<Rigidbody>().isKinematic = false;
                cars[i].transform.position = new Vector3(0, 2, 0);
            }
            else
            {
                cars[i].GetComponent<Rigidbody>().isKinematic = true;
                // Unselected cars are parked at 1000 × (index+1) in height, the spacing ChangerCarMenu
                // uses, so parked cars never overlap each other.
                cars[i].transform.position = new Vector3(0, 1000 * (i + 1), 0);
            }
        }
    }

    public void UpdateMoneyUI()
    {
        gold.text = GameManager.instance.Gold.ToString();
        bucks.text = GameManager.instance.Bucks.ToString();
    }
}
