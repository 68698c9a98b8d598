/*
 * Builds a fixed catalogue of quests with localized titles and descriptions and lets other code
 * look them up. Quest_Data registers itself as the static instance in Start and then fills the
 * list. getQuest returns the shared Quest objects themselves, so a change to one is seen by every
 * later lookup; the cargo start point relies on this when it writes a quest's time. typeCheck
 * groups the entries: kinds 1 to 6 are the ones getBGQuests returns, kind 7 gets a random
 * passenger name, and kind 8 passes a time limit as its last argument.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plain data record. namePass is filled only for typeCheck 7, and a time of 0 makes the cargo
/// controller fall back to its default timer.
/// </summary>
public class Quest {
	public string id;
	public string title;
	public string desc;
	public int money;
	public int exp;
	public int typeCheck;
	public string namePass;
	public int time;
}

public class Quest_Data : MonoBehaviour {

	public static Quest_Data instance;

	public bool fromPhone;

	public List<Quest> quests = new List<Quest>();

	void Start () {
		instance = this;
		init ();
	}

	/// <summary>
	/// The list is cleared first, so calling init again rebuilds every entry as a new Quest object
	/// with newly drawn taxi names instead of appending duplicates. Any Quest held from before is
	/// then no longer in the list.
	/// </summary>
	public void init () {
		quests.Clear ();

		// The localisation instance must exist by the time Start runs, because every title and
		// description is fetched here once and stored as text.
		SmartLocalization.Localisation ls = SmartLocalization.Localisation.instanceLocalisation;
		/*000*/addQuest ("Race_1", ls.GetText ("t_race"), ls.GetText ("т_обгониСоперников"), 500, 1500, 0, 0);
		/*001*/addQuest ("StuntRace_1", ls.GetText ("t_StuntRace"), ls.GetText ("т_обгониСоперников"), 1000, 3000, 0, 0);
		/*002*/addQuest ("Jump_1", ls.GetText ("т_прыжок"), ls.GetText ("т_совершиПрыжок"), 100, 0, 1, 0);
		/*003*/addQuest ("Distance_1", ls.GetText ("т_расстояние"), ls.GetText ("т_преодолейРасстояние"), 100, 0, 2, 0);
		/*004*/addQuest ("Checkpoint_1", ls.GetText ("т_чекпойнты"), ls.GetText ("т_собериЧекпойнты"), 100, 0, 3, 0);
		/*005*/addQuest ("Damage_1", ls.GetText ("т_урон"), ls.GetText ("т_нанесиУрон"), 100, 0, 4, 0);
		/*006*/addQuest ("Case_1", ls.GetText ("т_груз"), ls.GetText ("т_найдиГруз"), 100, 0, 5, 0);
		/*007*/addQuest ("Hunt_1", ls.GetText ("т_охота"), ls.GetText ("т_заденьЗверя"), 120, 0, 6, 0);
		/*008*/addQuest ("Taxi_1", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*009*/addQuest ("Taxi_2", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*010*/addQuest ("Taxi_3", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*011*/addQuest ("Taxi_4", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*012*/addQuest ("Taxi_5", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*013*/addQuest ("Taxi_6", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*014*/addQuest ("Taxi_7", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*015*/addQuest ("Taxi_8", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*016*/addQuest ("Taxi_9", ls.GetText ("т_Такси"), ls.GetText ("т_довезиПассажира"), 300, 0, 7, 0);
		/*017*/addQuest("Gruz_1", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 450, 0, 8, 60);
		/*018*/addQuest("Gruz_2", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 400, 0, 8, 90);
		/*019*/addQuest("Gruz_3", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 420, 0, 8, 60);
		/*020*/addQuest("Gruz_4", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 430, 0, 8, 90);
		/*021*/addQuest("Gruz_5", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 430, 0, 8, 90);
		/*022*/addQuest("Gruz_6", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 430, 0, 8, 90);
		/*023*/addQuest("Gruz_7", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 430, 0, 8, 90);
		/*024*/addQuest("Gruz_8", ls.GetText ("т_груз"), ls.GetText ("т_довезиГруз"), 430, 0, 8, 90);
        /*025*/addQuest("HardArea_1", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 250, 250, 0, 0);
        /*026*/addQuest("HardArea_2", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 500, 500, 0, 0);
        /*027*/addQuest("HardArea_3", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*028*/addQuest("HardArea_4", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*029*/addQuest("HardArea_5", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*030*/addQuest("HardArea_6", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*031*/addQuest("HardArea_7", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*032*/addQuest("HardArea_8", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*033*/addQuest("HardArea_9", ls.GetText("т_HardArea"), ls.GetText("т_HardAreaDesc"), 750, 750, 0, 0);
		/*034*/addQuest("GruzContr_1", ls.GetText("т_Контрабанда"), ls.GetText("т_КонтрОписание"), 250, 250, 0, 0);
		/*035*/addQuest("GruzContr_2", ls.GetText("т_Контрабанда"), ls.GetText("т_КонтрОписание"), 500, 500, 0, 0);
		/*036*/addQuest("GruzContr_3", ls.GetText("т_Контрабанда"), ls.GetText("т_КонтрОписание"), 750, 750, 0, 0);
	}

	/// <summary>
	/// time_ defaults to 0. Only kind 7 draws a passenger name; every other kind leaves namePass
	/// null.
	/// </summary>
	private void addQuest (string id_, string title_, string desc_, int money_, int exp_, int typeCheck_, int time_ = 0) {
		Quest q = new Quest ();
		q.id = id_;
		q.title = title_;
		q.desc = desc_;
		q.money = money_;
		q.exp = exp_;
		q.typeCheck = typeCheck_;
		q.time = time_;

		if (typeCheck_ == 7) {
			q.namePass = getRandomName ();
		}
		quests.Add (q);
	}

	/// <summary>
	/// Scans the list in order and returns the first quest whose id matches, or null when none does
	/// or the list is empty.
	/// </summary>
	public Quest getQuest (string id) {
		Quest q = null;
		for (int i = 0; i < quests.Count; i++) {
			if (quests [i].id == id) {
				q = quests [i];
				break;
			}
		}
		return q;
	}

	public List<Quest> getBGQuests () {
		List<Quest> qs = new List<Quest> ();
		for (int i = 0; i < quests.Count; i++) {
			// The strict bounds leave out kind 0 (races, HardArea, GruzContr) and kinds 7 and 8.
			// With the current list, this yields Jump_1 through Hunt_1.
			if (quests [i].typeCheck > 0 && quests [i].typeCheck < 7) {
				qs.Add (quests [i]);
			}
		}
		return qs;
	}
	public string getRandomName () {
		string[] ar = new string[] {
			"Jeff",
			"Piter",
			"Jessica",
			"Abram",
			"Jack",
			"Brown",
			"Samuel"
		};
		// A draw above the last index is clamped to it, which picks the last name.
		int curr = Case.getRandom (ar.Length+1);
		if (curr > ar.Length - 1) {
			curr = ar.Length - 1;
		}
		string name = ar [curr];
		return name;
	}
}
