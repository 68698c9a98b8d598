/*
 * Picks a quality level at run time by starting from the last entry of ql and stepping down while
 * the measured framerate stays low. BeginChooseQL applies that entry and subscribes
 * OnFramerateUpdated to the FPSCounter on the same object, which calls it once per measured
 * interval. Enough low intervals in a row call DecreaseQuality. Update counts timerConfigurate
 * down; when it drops below zero, tuning ends and the reached index is saved under QualityLevel.
 * SetCustomSettings applies an entry: resolution, LOD bias, terrain distances, stored preferences
 * and Settings fields.
 */
using UnityEngine;

public class AQC : MonoBehaviour {
    private FPSCounter framerateCounter;

    /// <summary>
    /// The last index is applied first and lower indices are the fallbacks; at least one entry is
    /// needed or reading ql[0] fails.
    /// </summary>
    public QualityLevels[] ql;
    /// <summary>
    /// Counted in framerate intervals, not wall seconds; FPSCounter reports once per second at its
    /// fixed rate, so the two match.
    /// </summary>
    public int secondsBeforeDecreasingQualityBase = 5;
    public int minAcceptableFramerate = 200;
    /// <summary>
    /// Seconds of tuning before the level is saved; Update counts it down only while
    /// beConfigurateNow is set.
    /// </summary>
    public float timerConfigurate = 15;

    /// <summary>
    /// Screen size is captured once in Start, so each SetCustomSettings call scales from the
    /// original size instead of an already reduced one.
    /// </summary>
    public int h;
    public int w;

    private int secondsBeforeDecreasingQuality = 5;

    public int currenQualityLevel;
    public bool beConfigurateNow;
    private bool beConfigurated;

    public GameObject btn;
    private bool isMax;
    private bool isMin;

    void Start()
    {
      
        h = Screen.height;
        w = Screen.width;

        PlayerPrefs.DeleteKey("QualityLevel");
        if (PlayerPrefs.HasKey("QualityLevel") == false)
        {
            currenQualityLevel = ql.Length - 1;

            beConfigurated = false;
        }
        else
        {
            beConfigurated = true;
        }
        
       

        if (!beConfigurated)
        {
            BeginChooseQL();
        }

    }
    
    public void BeginChooseQL()
    {
        beConfigurateNow = true;
        currenQualityLevel = ql.Length - 1;

        SetCustomSettings(currenQualityLevel);
        framerateCounter = GetComponent<FPSCounter>();
        framerateCounter.ResetTimeLeft();

        framerateCounter.onFramerateCalculated.AddListener(OnFramerateUpdated);
    }

    private Camera[] cams;

    void OnFramerateUpdated()
    {
        if (!enabled || !beConfigurateNow) return;

        if (IsFramerateTooLow() && beConfigurateNow)
        {
            // Example: with the counter at 5, six low intervals in a row take it to -1 and trigger
            // one downgrade; any acceptable interval in between restores it to the base.
            secondsBeforeDecreasingQuality--;
        }
        else
        {
            ResetQualityDowngradeTimer();
        }

        if (secondsBeforeDecreasingQuality < 0)
        {
            DecreaseQuality();
        }
    }

    bool IsFramerateTooLow()
    {
        Debug.Log("Низкий фпс");
        return framerateCounter.currentFrameRate < minAcceptableFramerate;
    }

    void ResetQualityDowngradeTimer()
    {
        Debug.Log("Высокий фпс");
        secondsBeforeDecreasingQuality = secondsBeforeDecreasingQualityBase;
    }

    void DecreaseQuality()
    {
        LowerQualityLevel();               
        ResetQualityDowngradeTimer();
    }

    void LowerQualityLevel()
    {

        if (!isMin)
        {
            isMin = true;
        }
        // At index 0 nothing changes, so tuning stays on the lowest entry until the timer ends.
        if(currenQualityLevel > 0)
        {
        currenQualityLevel--;

            if(currenQualityLevel < 0)
            {
                currenQualityLevel = 0;
            }

            SetCustomSettings(currenQualityLevel);
        }
    }

    

    void SetCustomSettings(int q)
    {
        

        cams = FindObjectsOfType<Camera>();

        // Clamps q into the valid index range before any ql access.
        if(q > ql.Length - 1)
        {
            q = ql.Length - 1;
        }

        if(q < 0)
        {
            q = 0;
        }
        
        int resolution = ql[q].Resolution  ;
        QualitySettings.lodBias = ql[q].LOD;               
        // Resolution is a percentage: 50 on a 1920x1080 screen gives 960x540, fullscreen.
        Screen.SetResolution((int)(0.01f * resolution * w),  (int)(0.01f * resolution * h), true);
                             
        Terrain[] terrains = FindObjectsOfType<Terrain>();

        foreach (Terrain item in terrains)
        {
            item.treeDistance = ql[q].CamDist ;
            // Integer division, so CamDist 61 gives a base map distance of 30.
            item.basemapDistance = ql[q].CamDist / 2;
        }
        
      
        PlayerPrefs.SetString("Texture", 1 + "");

        // Stores a three-way code: above 60 percent is 1, below is 0, exactly 60 is 2.
        if (resolution > 60)
        {
            PlayerPrefs.SetString("Resolution", 1 + "");
        }
        else if (resolution < 60)
        {
            PlayerPrefs.SetString("Resolution", 0 + "");
        }
        else
        {
            PlayerPrefs.SetString("Resolution", 2 + "");
        }
        
        // The stored camera distance never goes below 50, but Settings.dist_cam below still gets
        // the raw entry value.
        if (ql[q].CamDist > 50)
        {
            PlayerPrefs.SetString("Camera", "" + ql[q].CamDist);
        }
        else
        {
            PlayerPrefs.SetString("Camera", "" + 50);
        }

        PlayerPrefs.SetString("Terrain", 1 + "");
        PlayerPrefs.SetString("Grass", 0.5f.ToString());
        PlayerPrefs.SetString("Trees", 0.5f.ToString());
        PlayerPrefs.SetString("FPS", "false");
        PlayerPrefs.SetString("Sound", 1 + "");

        AudioListener.volume = 1;

        PlayerPrefs.Save();

        Debug.Log("НЕВЕРНОЕ");

        Settings.dist_cam = ql[q].CamDist;
        Settings.vol_Sound = 1;

    }

    float t;
    private bool flag;

    void Update()
    {
        
        if(beConfigurateNow)
        {

            if (beConfigurateNow && timerConfigurate > 0)
            {
                timerConfigurate -= Time.deltaTime;
            }

            if (timerConfigurate < 0)
            {
                beConfigurateNow = false;
                // The level is saved only here, at the end of tuning, and not on each downgrade.
                PlayerPrefs.SetInt("QualityLevel", currenQualityLevel);
                PlayerPrefs.Save();
            }

            if (currenQualityLevel > ql.Length - 1)
            {
                currenQualityLevel = ql.Length - 1;
            }

            // With deltaTime as the blend factor, fog end moves a fraction of the remaining gap
            // each frame, about 1.7 percent at 60 fps, toward 10 units short of the camera
            // distance.
            RenderSettings.fogEndDistance = Mathf.Lerp(RenderSettings.fogEndDistance, ql[currenQualityLevel].CamDist - 10, Time.deltaTime);
        }
    }
}

/// <summary>
/// One tunable level: CamDist drives tree, fog and camera distance, Resolution is a percentage of
/// the captured screen size, and LOD becomes QualitySettings.lodBias.
/// </summary>
[System.Serializable]
public class QualityLevels
{
    public string name;
    public int CamDist;
    public int Resolution;
    public float LOD;
}
