/*
 * Runs the tutorial as a step counter. Each call to nextStep increments the counter and runs that
 * step's case: it opens a window or target point, toggles controls, moves the camera, damages or
 * repairs the car, or moves the car. Steps advance through Invoke timers, through nextStepIF from
 * outside triggers and through returnToBase. During steps 3 and 5, Update sends the car back when
 * it moves too far from the active point. Windows and points are children of ScreensParent and
 * PointsParent, collected in Start, and their ids are their child order. Step 24 saves that the
 * tutorial is finished, and step 25 loads "LoadGame".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Tutorial : MonoBehaviour {
    public static UI_Tutorial instance;

    /// <summary>
    /// Start deactivates each of these objects and skips null entries.
    /// </summary>
    public GameObject[] forDisableIfTutorial;

    public GameObject myCar;
    public GameObject myCar_Kuzov;
    public GameObject myCar_Gruz;
    public GameObject myCar_Arrow;

    public Transform respawnPoint;

    public Transform ScreensParent;
    public Transform PointsParent;

    public Transform spawnPoint_Winch;

    public GameObject controlBtns;
    public GameObject btns;

    /// <summary>
    /// The index of each window is its child order under ScreensParent, and openWindow ids refer to
    /// that order.
    /// </summary>
    List<GameObject> windows;
    List<GameObject> points;

    GameObject canvas;

    public GameObject hud;
    public GameObject loading;

    public GameObject Cam;

    float timer = 0;

    /// <summary>
    /// Starts at -1, so the call Invoke makes 0.5 s after Start sets step 0, which does nothing.
    /// Step 1 needs another nextStep call.
    /// </summary>
    public int step = -1;
    /// <summary>
    /// The distance allowed from the active target point during steps 3 and 5 before the car is
    /// sent back.
    /// </summary>
    public float maxDist = 300f;

    // Use this for initialization
    void Start() {
        instance = this;

        myCar.SetActive(true);
        myCar.GetComponent<Rigidbody>().isKinematic = false;
        myCar.GetComponent<RCC_CarControllerV3>().canControl = true;


        for (int i = 0; i < forDisableIfTutorial.Length; i++) {
            if (forDisableIfTutorial[i]) {
                if (forDisableIfTutorial[i].gameObject) {
                    forDisableIfTutorial[i].gameObject.SetActive(false);
                }
            }
        }

        windows = new List<GameObject>();
        for (int i = 0; i < ScreensParent.childCount; i++) {
            windows.Add(ScreensParent.GetChild(i).gameObject);
        }

        points = new List<GameObject>();
        for (int i = 0; i < PointsParent.childCount; i++) {
            points.Add(PointsParent.GetChild(i).gameObject);
        }


        // An id of -1 matches no index, so every point is hidden.
        openPoints(-1);
        closeWindows();
        Invoke("nextStep", 0.5f);
    }

    void init() {
    }

    void StartContinue() {
        nextStep();
    }

    void Update() {
        timer += Time.deltaTime;

        if (step == 3) {
            // Leaving maxDist around point 0 sends the car back to the respawn point and replays
            // the previous step.
            if (!trackPosition(points[0].transform.position)) {
                returnToBase();
            }
        }

        if (step == 5) {
            if (!trackPosition(points[1].transform.position)) {
                returnToBase();
            }
        }


        if (step == 11 || step == 12) {
            // openWindow lowers the height to 1. In steps 11 and 12 it is raised back to 2, so
            // windows shown here keep the higher camera.
            if (RCC_Camera.instance.height == 1f) {
                RCC_Camera.instance.height = 2f;
            }
        }
    }

    GameObject cameraTarget;
    public void nextStep() {
        step++;
        switch (step) {
            case 0:
                break;
            case 1:
                openWindow(0);
                // The first window hides both button groups. Step 2 brings back only the driving
                // controls.
                controlBtns.SetActive(false);
                btns.SetActive(false);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 2:
                openWindow(1);
                controlBtns.SetActive(true);
                break;
            case 3:
                closeWindows();
                openPoints(0);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 4:
                openWindow(2);
                controlBtns.SetActive(false);
                break;
            case 5:
                openPoints(1);
                closeWindows();
                controlBtns.SetActive(true);
                break;
            case 6:
                openWindow(3);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 7:
                openWindow(4);
                break;
            case 8:
                closeWindows();
                openPoints(2);
                viewCargo(true);
                controlBtns.SetActive(true);
                break;
            case 9:
                openWindow(5);
                viewCargo(false);
                openPoints(-1);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 10:
                myCar.GetComponent<Rigidbody>().isKinematic = false;
                damageCar();
                openWindow(6);
                myCar.GetComponent<Rigidbody>().isKinematic = false;
                RCC_Camera.instance.distance = 6f;
                RCC_Camera.instance.height = 3f;
                RCC_Camera.instance.transform.rotation = Quaternion.Euler(new Vector3(14f, 113f, 0f));
                // A helper child placed 1.2 units below the car becomes the camera target, so the
                // damage step is framed from that point.
                cameraTarget = new GameObject();
                cameraTarget.transform.parent = myCar.transform;
                cameraTarget.transform.localPosition = new Vector3(0f, -1.2f, 0f);
                RCC_Camera.instance.playerCar = cameraTarget.transform;
                controlBtns.SetActive(false);
                break;
            case 11:
                closeWindows();
                repairCar();
                controlBtns.SetActive(false);
                if (cameraTarget != null) {
                    cameraTarget.transform.localPosition = new Vector3(0.5f, -0.5f, 1f);
                } else {
                    Debug.LogError("cameraTarget is null");
                }
                RCC_Camera.instance.height = 2f;
                // Step 12 runs 0.1 s later. The rest of this case runs first, handing the camera
                // back to the car at height 4 and capping its max speed at 60.
                Invoke("nextStep", 0.1f);
                RCC_Camera.instance.playerCar = myCar.transform;
                RCC_Camera.instance.height = 4f;
                controlBtns.SetActive(true);
                myCar.GetComponent<RCC_CarControllerV3>().maxspeed = 60f;
                break;
            case 12:
                btns.SetActive(true);
                openWindow(7);
                break;
            case 13:
                openWindow(8);
                break;
            case 14:
                openWindow(9);
                break;
            case 15:
                openWindow(10);
                break;
            case 16:
                closeWindows();
                myCar_Arrow.SetActive(true);
                openPoints(3);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 17:
                openPoints(-1);
                myCar_Arrow.SetActive(false);
                openWindow(11);
                break;
            case 18:
                closeWindows();
                Invoke("nextStep", 0.1f);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 19:
                openWindow(12);
                myCar.GetComponent<Rigidbody>().isKinematic = true;
                myCar.transform.position = spawnPoint_Winch.position;
                myCar.transform.rotation = spawnPoint_Winch.rotation;
                myCar.GetComponent<Rigidbody>().isKinematic = false;
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 20:
                openWindow(13);
                break;
            case 21:
                closeWindows();
                // Waits 5 seconds with no window open before the next step.
                Invoke("nextStep", 5f);
                break;
            case 22:
                openWindow(14);
                break;
            case 23:
                closeWindows();
                Invoke("nextStep", 0.1f);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                break;
            case 24:
                openWindow(15);

                // The completion flag is saved to PlayerPrefs and to PlayerData before the final
                // window is shown.
                PlayerData.isTutorial = false;
                PlayerData.isTutorialPrev = true;
                PlayerPrefs.SetString("isTutorial", "false");
                PlayerPrefs.Save();
                break;
            case 25:
                // Restores full-screen resolution from AQC's w and h before loading the next
                // scene.
                Screen.SetResolution(FindObjectOfType<AQC>().w, FindObjectOfType<AQC>().h, true);
                if (GoogleAnalyticsV3.instance) {
                    GoogleAnalyticsV3.instance.LogEvent("tutorial", "step", "step" + step, 1);
                }
                SceneManager.LoadScene("LoadGame");
                break;
        }
    }

    void closeWindows() {
        if (RCC_Camera.instance) {
            RCC_Camera.instance.height = 2f;
        }
        // Closing windows unfreezes the car, undoing openWindow.
        myCar.GetComponent<Rigidbody>().isKinematic = false;
        for (int i = 0; i < windows.Count; i++) {
            windows[i].SetActive(false);
        }
    }

    void openWindow(int id) {
        RCC_Camera.instance.height = 1f;
        // The car is frozen with isKinematic while a window is open.
        myCar.GetComponent<Rigidbody>().isKinematic = true;
        for (int i = 0; i < windows.Count; i++) {
            windows[i].SetActive(id == i);
        }
    }

    void openPoints(int id) {
        for (int i = 0; i < points.Count; i++) {
            points[i].SetActive(id == i);
        }
    }

    bool trackPosition(Vector3 pos) {
        // Uses a strict comparison, so a distance exactly equal to maxDist counts as too far.
        return Vector3.Distance(myCar.transform.position, pos) < maxDist;
    }

    void returnToBase() {

        myCar.GetComponent<Rigidbody>().isKinematic = true;
        // The car is made kinematic around the teleport and then made dynamic again.
        myCar.transform.position = respawnPoint.position;
        myCar.transform.rotation = respawnPoint.rotation;
        myCar.GetComponent<Rigidbody>().isKinematic = false;
        // Lowering the step by 2 before nextStep adds 1 leaves the counter one step back. For
        // example, from step 5 it becomes 3 and then nextStep runs step 4, which shows window 2
        // again.
        step -= 2;
        nextStep();
    }

    void viewCargo(bool isView) {
        myCar_Kuzov.SetActive(isView);
        myCar_Gruz.SetActive(isView);
    }

    void damageCar() {
        // Applies 100000 damage through VehicleDamage for the damage step.
        myCar.GetComponent<VehicleDamage>().VehicleDamagedAll(100000);
    }

    void repairCar() {
        myCar.GetComponent<VehicleDamage>().Repair("");
    }

    /// <summary>
    /// Advances only when the current step equals needState, so a repeated or early trigger does
    /// nothing.
    /// </summary>
    public void nextStepIF(int needState) {
        if (step == needState) {
            nextStep();
        }
    }
}
