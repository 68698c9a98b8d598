/*
 * Lets the player step through the garage cars held in InitMainMenu's list, showing one car at a
 * time and choosing which of the set and buy buttons appear for it. The shown car is kept in
 * currentCar. OnEnable and OnDisable reset it to the selected car through GetCurrentCar, and
 * ChangeCar moves it on. The buy handlers that Start registers read currentCar only when pressed.
 * A purchase takes Gold or Bucks from GameManager, stores ownership under "BuyCar_" plus the car
 * name, and makes that car the current one.
 */
using UnityEngine;

public class ChangerCarMenu : MonoBehaviour
{
    /// <summary>
    /// Same spot PlaceCars uses for the selected car, so a car shown here sits where the selected
    /// car stands.
    /// </summary>
    Vector3 posInGarage = new Vector3(0, 2, 0);
    Vector3 posInOff = new Vector3(0, 500, 0);

    GameObject currentCar;
    public BuyButton buyCarForGoldButton;
    public BuyButton buyCarForBucksButton;
    public GameObject setCarButton;

    public InitMainMenu initMainMenu;

    void Start()
    {
        InitBuyButton();
    }

    /// <summary>
    /// On each open, the shown car is set back to the selected one (in the garage spot, the others
    /// parked) and the buttons are hidden until the player moves through the list.
    /// </summary>
    void OnEnable()
    {
        initMainMenu.PlaceCars();
        GetCurrentCar();
        setCarButton.SetActive(false);
        DisableBuyButton();
    }

    /// <summary>
    /// An indexMove of 1 steps forward and any other value steps back, wrapping at both ends; with
    /// 3 cars, index 2 forward goes to 0 and index 0 back goes to 2.
    /// </summary>
    public void ChangeCar(int indexMove)
    {
        
        

        int indexArray = initMainMenu.cars.IndexOf(currentCar);
        if (indexMove == 1)
        {
            if (indexArray + 1 > initMainMenu.cars.Count - 1)
                indexArray = 0;
            else
                indexArray++;
        }
        else
        {
            if (indexArray - 1 < 0)
                indexArray = initMainMenu.cars.Count - 1;
            else
                indexArray--;
        }

        // The selected car gets no buttons, an owned car gets only the set button, and any other
        // car gets only the buy buttons.
        if (GameManager.instance.CurrentCar == initMainMenu.cars[indexArray].GetComponent<CarSpecifications>().carName)
        {
            DisableBuyButton();
            setCarButton.SetActive(false);
        }
        else
        {
            if (FPlayerPrefs.GetInt("BuyCar_" + initMainMenu.cars[indexArray].GetComponent<CarSpecifications>().carName, 0) == 1)
            {
                DisableBuyButton();
                setCarButton.SetActive(true);
            }
            else
            {
                DisableBuyButton(false);
                setCarButton.SetActive(false);
            }
        }

        //откладываем за карту старую машину
        initMainMenu.cars[initMainMenu.cars.IndexOf(currentCar)].GetComponent<Rigidbody>().isKinematic = true;
        // Same height PlaceCars gives that index, so index 1 goes to y = 2000; kinematic is turned
        // on first so the parked car stays where it is put.
        initMainMenu.cars[initMainMenu.cars.IndexOf(currentCar)].transform.position = new Vector3(0, 1000 * (initMainMenu.cars.IndexOf(currentCar) + 1), 0);
        // The "Player" tag moves from the old car to the new one, so only the shown car carries
        // it.
        currentCar.tag = "Untagged";

        currentCar = initMainMenu.cars[indexArray];
        currentCar.name = currentCar.GetComponent<CarSpecifications>().carName;
        initMainMenu.cars[indexArray] = currentCar;
        currentCar.transform.position = posInGarage;
        currentCar.tag = "Player";
        // Physics is turned back on only after the car is placed in the garage spot.
        currentCar.GetComponent<Rigidbody>().isKinematic = false;
        // Runs after currentCar is replaced, so the labels show the new car's prices.
        SetCarPrice();
        Camera.main.GetComponent<GarageCamera>().target = currentCar.transform;
        Camera.main.GetComponent<GarageCamera>().ChangeCameraProfile();
    }
    
    /// <summary>
    /// If several cars match, the last one wins; if none matches, currentCar and the camera target
    /// keep their previous values.
    /// </summary>
    void GetCurrentCar()
    {
        foreach (GameObject car in initMainMenu.cars)
        {
            if(car.GetComponent<CarSpecifications>().carName == GameManager.instance.CurrentCar)
            {
                currentCar = car;
                Camera.main.GetComponent<GarageCamera>().target = car.transform;
            }
        }
    }

    /// <summary>
    /// Commits the shown car. GameManager.CurrentCar is the name that PlaceCars and GetCurrentCar
    /// match against.
    /// </summary>
    public void SetCurrentCar()
    {
        setCarButton.SetActive(false);
        GameManager.instance.CurrentCar = currentCar.GetComponent<CarSpecifications>().carName;
    }

    /// <summary>
    /// Handlers are added with +=, so each call adds one more pair and a single tap would then run
    /// every pair; Start calls this once.
    /// </summary>
    public void InitBuyButton()
    {
        buyCarForGoldButton.buy += delegate ()
        {
            // With too little Gold nothing happens and the buttons stay as they are. A purchase
            // also makes the car current, so the set button stays hidden.
            if (GameManager.instance.Gold >= currentCar.GetComponent<CarSpecifications>().priceForGold)
            {
                GameManager.instance.Gold -= currentCar.GetComponent<CarSpecifications>().priceForGold;
                initMainMenu.UpdateMoneyUI();
                DisableBuyButton();
                FPlayerPrefs.SetInt("BuyCar_" + currentCar.GetComponent<CarSpecifications>().carName, 1);
                GameManager.instance.CurrentCar = currentCar.GetComponent<CarSpecifications>().carName;
            }
        };

        buyCarForBucksButton.buy += delegate ()
        {
            if (GameManager.instance.Bucks >= currentCar.GetComponent<CarSpecifications>().priceForBucks)
            {
                GameManager.instance.Bucks -= currentCar.GetComponent<CarSpecifications>().priceForBucks;
                initMainMenu.UpdateMoneyUI();
                DisableBuyButton();
                FPlayerPrefs.SetInt("BuyCar_" + currentCar.GetComponent<CarSpecifications>().carName, 1);
                GameManager.instance.CurrentCar = currentCar.GetComponent<CarSpecifications>().carName;
            }
        };
    }

    /// <summary>
    /// True hides both buy buttons and false shows both.
    /// </summary>
    void DisableBuyButton(bool disable = true)
    {
        if(disable)
        {
            buyCarForGoldButton.gameObject.SetActive(false);
            buyCarForBucksButton.gameObject.SetActive(false);
        }
        else{
            buyCarForGoldButton.gameObject.SetActive(true);
            buyCarForBucksButton.gameObject.SetActive(true);
        }
    }

    void SetCarPrice()
    {
        buyCarForGoldButton.goldPrice.text = currentCar.GetComponent<CarSpecifications>().priceForGold.ToString();
        buyCarForBucksButton.bucksPrice.text = currentCar.GetComponent<CarSpecifications>().priceForBucks.ToString();
    }

    /// <summary>
    /// On leaving the list, the selected car goes back to the garage spot with the tag and the
    /// camera, whatever car was shown. While the scene is torn down, the menu, a car or the camera
    /// may already be gone, and nothing is moved.
    /// </summary>
    void OnDisable()
    {
        if (initMainMenu && initMainMenu.cars.TrueForAll(car => car) && Camera.main)
        {
            initMainMenu.PlaceCars();
            GetCurrentCar();
        }
    }
}
