/*
 * Applies, stores and restores graphics, control, language and audio settings. UI controls call
 * changeSetting, which reads the control's value as a string and passes it, together with the
 * parent object's name, to applySetting. applySetting sets engine or static Settings values,
 * writes the string to PlayerPrefs under that name and tells every VolumeController in options to
 * show it. Start reloads each stored value through the same path, so static fields and option
 * controls follow the stored strings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class UI_Settings : MonoBehaviour {

    public static UI_Settings instance;
    public VolumeController[] options;

    [HideInInspector]
    public Vector2 defRes;
    public bool resAlreadyChanged;
    
    static Dictionary<string, int> abx;
    // Use this for initialization
    void Start () {

        instance = this;

        // The display's native size is the 100% base for the resolution steps. The screen size
        // already holds the step applied at an earlier launch or load, so it would shrink each time.
        defRes = new Vector2(Display.main.systemWidth, Display.main.systemHeight);
        // Stored settings are reloaded only when a QualityLevel key exists; otherwise only the 75%
        // resolution step is applied.
        if (PlayerPrefs.HasKey("QualityLevel"))
        {
            loadSettings();
        }
        else
        {
            Screen.SetResolution(Mathf.RoundToInt(defRes.x * 0.75f), Mathf.RoundToInt(defRes.y * 0.75f), true);
        }      
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    void loadSettings ()
    {
        // Each key falls back to a default when missing. The float defaults are formatted with the
        // current culture, the same one float.Parse reads with, and loading writes every key back
        // to PlayerPrefs.
        applySetting("Texture", PlayerPrefs.GetString("Texture", "1"));
        applySetting("Resolution", PlayerPrefs.GetString("Resolution", "1"));
        applySetting("Terrain", PlayerPrefs.GetString("Terrain", "1"));
        applySetting("Grass", PlayerPrefs.GetString("Grass", 0.5f.ToString()));
        applySetting("Trees", PlayerPrefs.GetString("Trees", 0.5f.ToString()));
        applySetting("FPS", PlayerPrefs.GetString("FPS", "false"));
        applySetting("Control", PlayerPrefs.GetString("Control", "0"));
        applySetting("Language", PlayerPrefs.GetString("Language", "0"));
        applySetting("Music", PlayerPrefs.GetString("Music", 0.5f.ToString()));
        applySetting("Sound", PlayerPrefs.GetString("Sound", 0.5f.ToString()));
        applySetting("Notification", PlayerPrefs.GetString("Notification", "true"));
        applySetting("Camera", PlayerPrefs.GetString("Camera", "400"));
    }

    public void ChangeLang()
    {
        Localisation.instanceLocalisation.ChoseLang();
    }

    public void applySetting_Min ()
    {

    }

    public void applySetting_Max()
    {
        
    }

    /// <summary>
    /// Values are the strings produced by changeSetting or loadSettings: dropdown indices for
    /// Texture, Resolution, Terrain, Control and Language, numbers for sliders, and "True"/"False"
    /// for toggles. An unknown name or index changes nothing in the switch but is still saved and
    /// passed on to the options.
    /// </summary>
    void applySetting (string nameSetting, string newValue, bool isSave = true)
    {
        Debug.LogError("Настройка: " + nameSetting + ", новое значение: " + newValue + " isSave: " + isSave);

        switch (nameSetting) {

            case "Texture":
                // A higher index means sharper textures. masterTextureLimit drops that many mipmap
                // levels, so a limit of 2 gives quarter-size textures.
                if (newValue == "0"){
                    QualitySettings.masterTextureLimit = 2;
                }
                if (newValue == "1") {
                    QualitySettings.masterTextureLimit = 1;
                }
                if (newValue == "2"){
                    QualitySettings.masterTextureLimit = 0;
                }
                break;

            case "Resolution":
                // Steps are taken from the native size in defRes, always fullscreen. Example: a
                // 1920x1080 display gives 960x540 for 0, 1440x810 for 1 and 1920x1080 for 2.
                if (newValue == "0") {
                    Screen.SetResolution(Mathf.RoundToInt(defRes.x * 0.5f), Mathf.RoundToInt(defRes.y * 0.5f), true);
                }
                if (newValue == "1") {
                    Screen.SetResolution(Mathf.RoundToInt(defRes.x * 0.75f), Mathf.RoundToInt(defRes.y * 0.75f), true);
                }
                if (newValue == "2") {
                    Screen.SetResolution(Mathf.RoundToInt(defRes.x), Mathf.RoundToInt(defRes.y), true);
                }
                break;

            case "Terrain":
                // The scale runs the other way from the index: 0 gives 1.5 and 2 gives 0.5.
                if (newValue == "0") {
                    Settings.vol_Terrain = 1.5f;
                }
                if (newValue == "1") {
                    Settings.vol_Terrain = 1;
                }
                if (newValue == "2") {
                    Settings.vol_Terrain = 0.5f;
                }
                break;

            case "Camera":
                Debug.Log("НЕВЕРНОЕ 2");
                // float.Parse and bool.Parse throw on text they cannot read, so stored strings
                // must come from these same controls.
                Settings.dist_cam = float.Parse(newValue);
                break;

            case "Grass":
                Settings.vol_Grass = float.Parse(newValue);
                break;

            case "Trees":
                Settings.vol_Trees = float.Parse(newValue);
                break;

            case "FPS":
                Settings.isFPS = bool.Parse(newValue);
                break;

            case "Control":
                // Index 0 uses neither the accelerometer nor the steering wheel, 1 uses the
                // accelerometer and 2 uses the steering wheel.
                if (newValue == "0" ){
                    RCC_Settings.Instance.useAccelerometerForSteering = false;
                    RCC_Settings.Instance.useSteeringWheelForSteering = false;
                }
                if (newValue == "1" ){
                    RCC_Settings.Instance.useAccelerometerForSteering = true;
                    RCC_Settings.Instance.useSteeringWheelForSteering = false;
                }
                if (newValue == "2"){
                    RCC_Settings.Instance.useAccelerometerForSteering = false;
                    RCC_Settings.Instance.useSteeringWheelForSteering = true;
                }
                break;

            case "Language":
                if (newValue == "0") {
                    Localisation.instanceLocalisation.lang = "ru";
                }
                if (newValue == "1") {
                    Localisation.instanceLocalisation.lang = "en";
                }
                // Init runs for any value, so an unknown index reloads the current language.
                Localisation.instanceLocalisation.Init();
                break;

            case "Music":
                Settings.vol_Music = float.Parse(newValue);
                break;

            case "Sound":
            Settings.vol_Sound = float.Parse(newValue);
            // Sound sets the global AudioListener volume at once, while Music is only stored in
            // Settings.
            AudioListener.volume = float.Parse(newValue);
            break;

            case "Notification":
                Settings.isNotification = bool.Parse(newValue);
                break;

        }

        if (isSave)
        {
            Debug.Log("Сохранили " + nameSetting + " " + newValue);
            PlayerPrefs.SetString(nameSetting, newValue);
        }

        // Runs even when isSave is false, keeping the option controls in step with the applied
        // value. PlayerPrefs.Save then writes to disk on every call.
        for (int i = 0; i < options.Length; i++)
        {
            options[i].applyOption(nameSetting, newValue);
        }
        PlayerPrefs.Save();
    }

    public void changeSetting(GameObject go)
    {
        string value = string.Empty;

        // If the object holds several of these components, the last matching check wins, and
        // Slider is checked last.
        if (go.GetComponent<Dropdown>()){
            value = go.GetComponent<Dropdown>().value.ToString();
        }
        if (go.GetComponent<Scrollbar>()){
            value = go.GetComponent<Scrollbar>().value.ToString();
        }
        if (go.GetComponent<Toggle>()){
            value = go.GetComponent<Toggle>().isOn.ToString();
        }
        if (go.GetComponent<Slider>()){
            value = go.GetComponent<Slider>().value.ToString();
        }
        Debug.Log("Настройка: " + go.transform.parent.name + ", новое значение: " + value);

        // The parent's name must equal a case in applySetting, such as Resolution, for the value
        // to take effect.
        applySetting(go.transform.parent.name, value);

    }

    public void connectToGoogle ()
    {
        Debug.Log("connectToGoogle");
    }

    public void connectToCloudGPS ()
    {
        Debug.Log("connectToCloudGPS");
    }

    public void connectToVK()
    {
        Debug.Log("connectToVK");
    }


}

/// <summary>
/// Process-wide values filled in by applySetting; they stay at 0 and false until a setting is
/// applied.
/// </summary>
public class Settings {

    public static float vol_Sound;
    public static float vol_Music;
    public static float vol_Terrain;
    public static float vol_Grass;
    public static float vol_Trees;
    public static bool isNotification;
    public static bool isFPS;
    public static float dist_cam;
}
