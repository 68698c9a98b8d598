/*
 * Copies two quest HUDs, a main quest and a ranked quest, into a map panel every frame while the
 * component is enabled. Each section shows its details when its source HUD has quest info.
 * Otherwise it hides its detail object and shows a localized no-tasks title.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Map_Tasks: MonoBehaviour
{
	public Quest_HUD main_Quest;
	public Quest_HUD bg_Quest;
	public GameObject main_forHide;
	public GameObject bg_forHide;
	public Text main_title;
	public Text main_desc;
	public Text main_reward;
	public Text main_reward_Money;
	public Text main_reward_Exp;
	public Text bg_title;
	public Text bg_desc;
	public Text bg_place_1;
	public Text bg_place_2;
	public Text bg_place_3;
	/// <summary>
	/// Set by OnEnable and cleared by OnDisable; Update copies nothing while it is false.
	/// </summary>
	public bool isCanUpdate;

	void Start()
	{

	}

	void OnEnable()
	{
		isCanUpdate = true;
	}

	void OnDisable()
	{
		isCanUpdate = false;
	}

	void Update()
	{
		if (isCanUpdate) {
			if (main_Quest != null && main_Quest.questInfo != null) {
				main_forHide.SetActive (true);
				main_title.text = main_Quest.title.text;
				main_desc.text = main_Quest.desc.text;
				// The reward label comes from the localization key, not from the HUD.
				main_reward.text = SmartLocalization.Localisation.instanceLocalisation.GetText ("t_reward");
				main_reward_Money.text = main_Quest.questInfo.money.ToString ();
				main_reward_Exp.text = "+" + main_Quest.questInfo.exp.ToString () + " EXP";
			} else {
				main_forHide.SetActive (false);
				// Only the title is replaced; the other main texts keep their last copied values.
				main_title.text = SmartLocalization.Localisation.instanceLocalisation.GetText ("т_задачНет");
			}

			if (bg_Quest != null && bg_Quest.questInfo != null) {
				bg_forHide.SetActive (true);
				bg_title.text = bg_Quest.title.text;
				bg_desc.text = bg_Quest.desc.text;
				// Each row reads "place. username: score", e.g. "1. player: 120".
				bg_place_1.text = string.Empty + bg_Quest.player_1_place.text + ". " + bg_Quest.player_1_username.text + ": " + bg_Quest.player_1_score.text;
				bg_place_2.text = string.Empty + bg_Quest.player_2_place.text + ". " + bg_Quest.player_2_username.text + ": " + bg_Quest.player_2_score.text;
				bg_place_3.text = string.Empty + bg_Quest.player_3_place.text + ". " + bg_Quest.player_3_username.text + ": " + bg_Quest.player_3_score.text;
			} else {
				bg_forHide.SetActive (false);
				bg_title.text = SmartLocalization.Localisation.instanceLocalisation.GetText ("т_задачНет");
			}
		}
	}
}
