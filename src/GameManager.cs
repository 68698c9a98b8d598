/*
 * Holds the persistent game state: the current car and the Gold and Bucks balances, all stored
 * through FPlayerPrefs. It also gives access to the components on the object tagged Player and
 * loads scenes by name. One instance is kept across scene loads and is created on demand.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour { 
	
	/// <summary>
	/// Every read also sets BuyCar_UAZ_Hunter to 1, so UAZ_Hunter is always marked as bought. It is
	/// also the default car.
	/// </summary>
	public string CurrentCar { get{ FPlayerPrefs.SetInt("BuyCar_UAZ_Hunter", 1);  return FPlayerPrefs.GetString("CurrentCar", "UAZ_Hunter");} set{ FPlayerPrefs.SetString("CurrentCar", value); } }
	 
	public int Gold { get{ return FPlayerPrefs.GetInt("Gold", 9000);} set{ FPlayerPrefs.SetInt("Gold", value); } } 

	public int Bucks { get{ return FPlayerPrefs.GetInt("Bucks", 9000);} set{ FPlayerPrefs.SetInt("Bucks", value); } }

	public int carSelectedType;

	private static GameManager _instance;
	
	/// <summary>
	/// If no instance exists yet, a new GameObject named GameManager is created, and that instance
	/// survives scene loads.
	/// </summary>
	public static GameManager instance {
		get {
			if (_instance == null) {
				
				if (!_instance) {
					GameObject managerObject = new GameObject();
					managerObject.name = "GameManager";
					_instance = managerObject.AddComponent<GameManager>();
				}
				
				DontDestroyOnLoad(_instance.gameObject);
			}
			
			return _instance;
		}
	}


	/// <summary>
	/// Returns null when no object is tagged Player. It calls FindGameObjectWithTag on every read.
	/// </summary>
	public CarSpecifications carSpecifications{

		get{ 

			if(GameObject.FindGameObjectWithTag("Player"))
				return GameObject.FindGameObjectWithTag("Player").GetComponent<CarSpecifications>();
			else return null; 

		}

	}

	public CarInnerCharacteristics carInnerCharacteristics{
		
		get{ 
			
			if(GameObject.FindGameObjectWithTag("Player"))
				return GameObject.FindGameObjectWithTag("Player").GetComponent<CarInnerCharacteristics>();
			else return null; 
			
		}
		
	}

	public VehicleDamage vehicleDamage{

		get{ 
			
			// Unlike the two properties above, this one has no check for a missing Player.
			return GameObject.FindGameObjectWithTag("Player").GetComponent<VehicleDamage>();
			
		}

	}

	public bool isMainMenu = true;

	
	// Use this for initialization
	void Start () { 

		// A scene-placed GameManager takes the role only if no instance was created earlier. It is
		// not marked DontDestroyOnLoad here.
		if(_instance == null){

			Debug.Log (name);

			_instance = this;

		}
 
	}   
	
	public void LoadMainMenu(){
		
		Application.LoadLevel("Main Menu");
		
	}
	
	public void LoadGameLevel(string LevelName){
		
		Application.LoadLevel(LevelName);
		       
	}  
	
}
