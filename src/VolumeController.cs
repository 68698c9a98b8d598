using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;
#if UNITY_EDITOR
using UnityEditor;
#endif
public class VolumeController : MonoBehaviour
{
	public static VolumeController instance;
	public bool isInUpdate = true;
	public bool isMusic = false;
	public bool isTerrain = false;
	public bool isFPS = false;
	public bool isResoluton = false;
	public bool isOption = false;
	public bool isCamera = false;
	public AudioSource audioSource;
	private float defTerrain;
	public Terrain terrain;
	public Text textFPS;
	public Camera cam;
	private string nameOption;
	private bool AQLReady;

	void OnEnable ()
	{
		instance = this;
		if (Application.loadedLevelName != "tutorial")
		{
			PlayerPrefs.SetInt ("QualityLevel", 1);	
		}
		PlayerPrefs.Save ();
		if (PlayerPrefs.HasKey ("QualityLevel"))
        {
			#region Option
			if (isOption) {
				nameOption = transform.parent.name;
			}
			#endregion
			#region Terrain
			if (isTerrain) {
				defTerrain = terrain.heightmapPixelError;
			}
			#endregion
			applySettings ();
			AQLReady = true;
            
        }
		else
		{
		AudioListener.volume =  1;
		}
    }

	void Update () {
		if (isInUpdate && AQLReady) {
			applySettings ();
		}
	}



	void applySettings ()
    {
		#region Music Sound
		if (audioSource && isMusic) {

			audioSource.volume = Settings.vol_Music;

		}
		#endregion
		#region Terrain
		if (isTerrain && terrain) {

			terrain.heightmapPixelError = 200f;
	
			terrain.treeDistance= Mathf.Clamp(1000 * Settings.vol_Trees,100, 1000);
			terrain.detailObjectDistance = (50 * Settings.vol_Grass);

			RenderSettings.fogEndDistance = Settings.dist_cam-10;
		}
		#endregion
		#region FPS
		if (isFPS) {
			this.textFPS.enabled = Settings.isFPS;
			if (!Settings.isFPS) {
				textFPS.text = string.Empty;
			}
		
		}
		#endregion
		#region Camera
		if (isCamera) {
			Application.targetFrameRate = 30;
			Debug.LogError ("CamDist " + Settings.dist_cam);
			if (Settings.dist_cam<70) {
				Settings.dist_cam = 70;
			}
			RenderSettings.fogEndDistance = Settings.dist_cam-10;
			Camera.main.farClipPlane = Settings.dist_cam;

			if (Settings.dist_cam>0) {
				QualitySettings.lodBias = 2;
			}	
			if (Settings.dist_cam>120) {
				QualitySettings.lodBias = 2.5f;
			}
			if (Settings.dist_cam>190) {
				QualitySettings.lodBias = 2.7f;
			}
			if (Settings.dist_cam>250) {
				QualitySettings.lodBias = 3;
			}
			if (Settings.dist_cam>350) {
				QualitySettings.lodBias = 3.5f;
			}
			if (Settings.dist_cam>450) {
				QualitySettings.lodBias = 4;
			}
			if (transform.gameObject.GetComponent<Slider> ()) {
				Debug.LogError("CamDist "+Settings.dist_cam);
				if (transform.gameObject.GetComponent<Slider> ()) {
					transform.gameObject.GetComponent<Slider> ().value= Settings.dist_cam;
				}
			
			}
		}

		#endregion
		#region Resoluton
		if (isResoluton) {
			string currentSettings = PlayerPrefs.GetString("Resolution", "1");
			if (currentSettings=="0") {
				Screen.SetResolution(Mathf.RoundToInt (UI_Settings.instance.defRes.x * 0.5f), Mathf.RoundToInt (UI_Settings.instance.defRes.y * 0.5f), true);
			}
			if (currentSettings=="1") {
				Screen.SetResolution(Mathf.RoundToInt (UI_Settings.instance.defRes.x * 0.75f), Mathf.RoundToInt (UI_Settings.instance.defRes.y * 0.75f), true);
			}
			if (currentSettings=="2") {
				Screen.SetResolution(Mathf.RoundToInt (UI_Settings.instance.defRes.x), Mathf.RoundToInt (UI_Settings.instance.defRes.y), true);
			}
		}
		#endregion
    }

    public void applyOption(string nameSetting, string newValue)
	{
		nameOption = transform.parent.name;
		if (isOption && nameOption == nameSetting) {
			switch (nameOption) {
			case "Texture":
				gameObject.GetComponent<Dropdown>().value= int.Parse(newValue);
				break;
			case "Resolution":
				gameObject.GetComponent<Dropdown>().value= int.Parse(newValue);
				break;
			case "Terrain":
				gameObject.GetComponent<Dropdown>().value= int.Parse(newValue);
				break;
			case "Grass":
				gameObject.GetComponent<Scrollbar>().value= float.Parse(newValue);
				break;
			case "Trees":
				gameObject.GetComponent<Scrollbar>().value= float.Parse(newValue);
				break;
			case "FPS":
				gameObject.GetComponent<Toggle>().isOn= bool.Parse(newValue);
				break;
			case "Control":
				gameObject.GetComponent<Dropdown>().value= int.Parse(newValue);
				break;
			case "Language":
				gameObject.GetComponent<Dropdown>().value= int.Parse(newValue);
				break;
			case "Music":
				gameObject.GetComponent<Scrollbar>().value= float.Parse(newValue);
				break;
			case "Sound":
				gameObject.GetComponent<Scrollbar>().value= float.Parse(newValue);
				break;
			case "Camera":
				gameObject.GetComponent<Slider>().value= float.Parse(newValue);
				break;
			case "Notification":
				gameObject.GetComponent<Toggle>().isOn= bool.Parse(newValue);
				break;
			default:
				break;
			}
		}
	}
}
