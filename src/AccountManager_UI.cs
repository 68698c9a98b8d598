/*
 * Drives the login screen's dialogs. It shows a loading dialog while AccountManager signs in, then
 * either loads the tutorial scene or connects to Photon, and shows timed messages that close
 * themselves through delayed Invoke calls. Start publishes the static instance and closes every
 * dialog, retrying once after one second if UI_Controller is not up yet.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AccountManager_UI : MonoBehaviour
{
    public static AccountManager_UI instance;
    public InputField text_log_Login;
    public InputField text_log_Pass;
    // Use this for initialization
    void Start()
    {

        Application.targetFrameRate = 30;
        instance = this;
        if (UI_Controller.instance == null) {
            // Invoke finds the method by its string name, so renaming initInvoke, loginAgain or
            // closeAll breaks these delayed calls without any compile error.
            Invoke("initInvoke", 1);
            return;
        }

        UI_Controller.instance.openDialog("CloseAll");

    }

    void initInvoke() {
        UI_Controller.instance.openDialog("CloseAll");

    }

    void Update()
    {

    }

    public void login() {
        UI_Controller.instance.openDialog("Loading", "Подождите...");
        AccountManager.instance.login(text_log_Login.text, text_log_Pass.text);
    }

    public void loginContinue() {
        Debug.Log("loginContinue() " + PlayerData.isTutorial);
        MenuAvto_UI.instance.select();
        // Tutorial players go straight to scene_1; everyone else continues with the Photon
        // connection.
        if (PlayerData.isTutorial) {

            UI_Controller.instance.openDialog("Loading", "Подождите...");
            SceneManager.LoadScene("scene_1");
        } else {
            AccountManager.instance.connectToPhoton();
        }
    }

    public void viewAlert(string err) {
        UI_Controller.instance.openDialog("Message", err);
        Invoke("closeAll", 2);
    }

    public void loginError(string err) {
        UI_Controller.instance.openDialog("Message", err);

        // The message closes itself after two seconds, so the login can be tried again.
        Invoke("loginAgain", 2);
    }
    void loginAgain() {
        UI_Controller.instance.openDialog("CloseAll");
    }
    public void purchaseOK(string item) {
        UI_Controller.instance.openDialog("Message", FindObjectOfType<Localisation>().GetText("t_purchseComplited"));
        Invoke("closeAll", 2);
    }

    void closeAll() {
        UI_Controller.instance.openDialog("CloseAll");
    }
}
