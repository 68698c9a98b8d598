/*
 * Shows the player's statistics from PlayerData as text with unit labels. updateWindow asks
 * AccountManager for user data and then fills the fields with whatever PlayerData holds at that
 * moment.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Statistics : MonoBehaviour {
    public static UI_Statistics instance;

    public Text stat_time;
    public Text stat_MoneyEarn;
    public Text stat_MoneySpend;
    public Text stat_Distance;
    public Text stat_Wins;
    public Text stat_Defeats;
    public Text stat_PlayersFuel;
    public Text stat_PlayerRepair;

    void Start () {
        // The instance is assigned in Start, so it is null before this object has started.
        instance = this;
    }

    public void updateWindow() {
        Debug.Log("UI_Statistics updateWindow");
        AccountManager.instance.getUserData();
        setupWindow();
    }

    public void setupWindow() {
        // Divides the stored time by 60 before adding the minute label.
        stat_time.text = "" + (PlayerData.stat_Time / 60) + " мин.";
        stat_MoneyEarn.text = "" + PlayerData.stat_MoneyEarn + " ед.";
        stat_MoneySpend.text = "" + PlayerData.stat_MoneySpend + " ед.";
        stat_Distance.text = "" + PlayerData.stat_Distance + " м.";
        stat_Wins.text = "" + PlayerData.stat_Wins;
        stat_Defeats.text = "" + PlayerData.stat_Defeats;
        stat_PlayersFuel.text = "" + PlayerData.stat_PlayersFuel;
        stat_PlayerRepair.text = "" + PlayerData.stat_PlayerRepair;
    }
}
