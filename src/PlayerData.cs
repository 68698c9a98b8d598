/*
 * Keeps the signed-in player's state in static fields shared across scenes: account identity,
 * currencies, inventory, cars with their slot arrays, friends and lifetime stats. Lookups scan the
 * lists in order and return the first match. updateStat adds to the totals, reports progress to
 * DailyQuestController and asks AccountManager to save the stats, batching time and distance
 * changes. updateStat_Setup turns a finished activity's ID and place into the right updateStat
 * arguments.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PlayerData
{
    public static bool isWeapon;
    public static bool isLogin;
    public static bool isTutorial = false;
    public static bool isTutorialPrev = false;

    public static string PlayFabId;
    public static string username;
    public static string currVersion = string.Empty;
    public static List<CatalogLocal.CatalogLocalItem> catalogItems = new List<CatalogLocal.CatalogLocalItem>();
    /// <summary>
    /// This field has no initializer, so it must be assigned before isInInventory runs.
    /// </summary>
    public static List<CatalogLocal.CatalogLocalItem> inventory;
    public static int gold;
    public static int money;
    public static int cases;
    public static string avatar;

    public static List<int> horns;
    public static List<int> phrases;
    public static string horn_current = "0";
    public static string[] phrases_current = new string[] { "0", "0", "0", "0" };
    public static string car_current;

    public static List<CarData> carData = new List<CarData>();
    public static List<PlayFab.ClientModels.FriendInfo> friends = new List<PlayFab.ClientModels.FriendInfo>();
    public static List<string> friends_temp = new List<string>();

    public static int stat_Time;
    public static int stat_MoneyEarn;
    public static int stat_MoneySpend;
    public static int stat_Distance;
    public static int stat_Wins;
    public static int stat_Defeats;
    public static int stat_PlayersFuel;
    public static int stat_PlayerRepair;

    public static string numberAvto;
    public static int numPosInGame;
    /// <summary>
    /// These count updateStat calls that carry time or distance, not the amounts, so that saves can
    /// be batched.
    /// </summary>
    public static int count_stat_Time;
    public static int count_stat_Distance;

    /// <summary>
    /// One level per 10,000 money earned, capped at 99: 25,000 earned gives 2, and 1,500,000 gives
    /// 99.
    /// </summary>
    public static int level() {
        int lvl = stat_MoneyEarn / 10000;
        if (lvl > 99) {
            lvl = 99;
        }

        return lvl;
    }

    /// <summary>
    /// Fifteen slots in the layout CarData uses: no stickers, standard tire and disc, radius 0.4,
    /// clirens 0.1, and level-0 upgrades named after the car.
    /// </summary>
    public static string[] getCarDefaultSettings(string carName) {
        return new string[] { carName, "Color_red", "0", "0", "0", "0", "Car_Tire_Standart", "Car_Disc_Standart", "0.4", "0.1",
        carName+"_power_0", carName+ "_fuel_0",carName+"_strength_0",carName+"_carry_0",carName+"_winch_0"};
    }

    /// <summary>
    /// Matches on PlayFab friend ID. friends starts empty, so this returns false until the list is
    /// filled.
    /// </summary>
    public static bool isInFriends(string playfabID_) {
        for (int i = 0; i < friends.Count; i++) {
            if (friends[i].FriendPlayFabId == playfabID_) {
                return true;
            }
        }
        return false;
    }

    public static bool isInInventory(string itemID) {
        for (int i = 0; i < inventory.Count; i++) {
            if (inventory[i].ItemId == itemID) {
                return true;
            }
        }
        return false;
    }

    public static CarData getCarByName(string carName) {
        for (int i = 0; i < carData.Count; i++) {
            if (carData[i].carCharacter[0] == carName) {
                return carData[i];
            }
        }
        return null;
    }

    public static CarData getCurrentCar() {
        for (int i = 0; i < carData.Count; i++) {
            if (carData[i].carCharacter[0] == car_current) {
                return carData[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Returns 0, not -1, when car_current matches no car, so CarData.setChar then saves under
    /// car_1; getCarID returns -1 instead.
    /// </summary>
    public static int getCurrentCarID() {
        for (int i = 0; i < carData.Count; i++) {
            if (carData[i].carCharacter[0] == car_current) {
                return i;
            }
        }
        return 0;
    }

    public static int getCarID(string carName) {
        for (int i = 0; i < carData.Count; i++) {
            if (carData[i].carCharacter[0] == carName) {
                return i;
            }
        }
        return -1;
    }

    public static bool isCarBuyed(string carName) {
        for (int i = 0; i < carData.Count; i++) {
            if (carData[i].carCharacter[0] == carName) {
                return true;
            }
        }
        return false;
    }
 

    /// <summary>
    /// Returns the first catalog item with that ID, or null after logging the miss;
    /// CarData.initInside treats a null as missing stats.
    /// </summary>
    public static CatalogLocal.CatalogLocalItem getItem(string itemID) {
        for (int i = 0; i < catalogItems.Count; i++) {
            if (catalogItems[i].ItemId == itemID) {
                return catalogItems[i];
            }
        }
        Debug.Log("item " + itemID + " is null");
        return null;
    }

    public static Cupons.Cupon getCupon(string itemID) {
        for (int i = 0; i < Cupons.instance.cupons.Count; i++) {
            if (Cupons.instance.cupons[i].ItemId == itemID) {
                return Cupons.instance.cupons[i];
            }
        }
        Debug.Log("Cupon item " + itemID + " is null");
        return null;
    }

    /// <summary>
    /// Expects at least eight numeric strings in field order. int.Parse throws on any other text,
    /// and a shorter array throws IndexOutOfRangeException.
    /// </summary>
    public static void setupStat(string[] stat) {
        stat_Time = int.Parse(stat[0]);
        stat_MoneyEarn = int.Parse(stat[1]);
        stat_MoneySpend = int.Parse(stat[2]);
        stat_Distance = int.Parse(stat[3]);
        stat_Wins = int.Parse(stat[4]);
        stat_Defeats = int.Parse(stat[5]);
        stat_PlayersFuel = int.Parse(stat[6]);
        stat_PlayerRepair = int.Parse(stat[7]);
    }

    /// <summary>
    /// Uses the ID's first four characters, so an ID shorter than four throws. Places 1–3 count a
    /// win: Jump, Dist, Chec, Dama and Hunt set stat_BG, Case sets stat_BG and stat_Gruz, Race sets
    /// stat_Race, and any other ID counts only the win. Place 0 counts a win for other IDs; for
    /// Gruz or Taxi it counts a win only when titleDop is not empty, setting stat_DistanceGruz or
    /// stat_Taxi. Any other place changes nothing.
    /// </summary>
    public static void updateStat_Setup(string id, int place, string titleDop = "") {
        if (place > 0 && place <= 3) {
            switch (id.Substring(0, 4)) {
                case "Jump":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 1);
                    break;
                case "Dist":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 1);
                    break;
                case "Chec":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 1);
                    break;
                case "Dama":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 1);
                    break;
                case "Hunt":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 1);
                    break;
                case "Case":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1);
                    break;
                case "Race":
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
                    break;
                default:
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 0);
                    break;
            }

        }

        if (place == 0) {
            switch (id.Substring(0, 4)) {
                case "Gruz":
                    if (titleDop != string.Empty) {
                        updateStat(0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 1);
                    }
                    break;
                case "Taxi":
                    if (titleDop != string.Empty) {
                        updateStat(0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 1);
                    }
                    break;
                default:
                    updateStat(0, 0, 0, 0, 1, 0, 0, 0, 0, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Every nonzero argument is added to its total at once; only the save through
    /// AccountManager.updateStat is batched. Money, wins, defeats, fuel and repair save
    /// immediately, time saves on every 30th call and distance on every 100th. The last five
    /// arguments only steer which daily quests a win advances.
    /// </summary>
    public static void updateStat(int stat_Time_ = 0, int stat_MoneyEarn_ = 0, int stat_MoneySpend_ = 0, int stat_Distance_ = 0,
        int stat_Wins_ = 0, int stat_Defeats_ = 0, int stat_PlayersFuel_ = 0, int stat_PlayerRepair_ = 0,
        int stat_BG_ = 0, int stat_Race_ = 0, int stat_Taxi_ = 0, int stat_DistanceGruz_ = 0, int stat_Gruz_ = 0) {
        bool isUpd = false;
        if (stat_Time_ != 0) {
            stat_Time += stat_Time_;
            count_stat_Time++;
            if (count_stat_Time >= 30) {
                count_stat_Time = 0;
                isUpd = true;
            }
        }
        if (stat_MoneyEarn_ != 0) {
            stat_MoneyEarn += stat_MoneyEarn_;
            isUpd = true;
        }
        if (stat_MoneySpend_ != 0) {
            stat_MoneySpend += stat_MoneySpend_;
            isUpd = true;
        }
        if (stat_Distance_ != 0) {
            stat_Distance += stat_Distance_;
            count_stat_Distance++;
            // For example, 100 calls with nonzero distance add 1 to the Distance daily quest and
            // trigger one save, however far the player drove.
            if (count_stat_Distance >= 100) {
                DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.Distance, 1);
                count_stat_Distance = 0;
                isUpd = true;
            }
        }
        if (stat_Wins_ != 0) {
            // A stat_BG of 0 marks a main quest win, which advances QuestMain plus QuestRace,
            // QuestTaxiPeople or DistanceGruz as flagged. Otherwise the win advances QuestBG and,
            // when stat_Gruz is set, QuestGruz.
            if (stat_BG_ == 0) {
                DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.QuestMain, 1);
                if (stat_Race_ != 0) {
                    DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.QuestRace, 1);
                }
                if (stat_Taxi_ != 0) {
                    DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.QuestTaxiPeople, 1);
                }
                if (stat_DistanceGruz_ != 0) {
                    // Progress is the Gruz reward divided by 1000 in integer math: a reward of
                    // 2,500 adds 2, and a reward under 1,000 adds nothing.
                    DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.DistanceGruz, Quest_Gruz_Controller.instance.reward/1000);
                }
            }
            else {
                DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.QuestBG, 1);
                if (stat_Gruz_ != 0) {
                    DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.QuestGruz, 1);
                }
            }

            stat_Wins += stat_Wins_;
            isUpd = true;
        }
        if (stat_Defeats_ != 0) {
            stat_Defeats += stat_Defeats_;
            isUpd = true;
        }
        if (stat_PlayersFuel_ != 0) {
            DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.FuelPlayer, 1);
            stat_PlayersFuel += stat_PlayersFuel_;
            isUpd = true;
        }
        if (stat_PlayerRepair_ != 0) {
            DailyQuestController.instance.modifyDailyQuestFromGame(DailyQuestType.RepairPlayer, 1);
            stat_PlayerRepair += stat_PlayerRepair_;
            isUpd = true;
        }


        if (isUpd) {
            AccountManager.instance.updateStat();
        }
    }
    /// <summary>
    /// Searches every slot of the named car, including slot 0, which holds the car's own name.
    /// </summary>
    public static bool isInCar(string idCar ,string idItem) {
        for (int i = 0; i < carData.Count; i++) {
            if (carData[i].carCharacter[0] == idCar) {
                for (int j = 0; j < carData[i].carCharacter.Length; j++) {
                    if (carData[i].carCharacter[j] == idItem) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Returns the highest of the numbers 0–5 that no ChooserMat currently holds; a numberCar of -1
    /// means that ChooserMat holds none. For example, with 0 and 5 taken it returns 4. When all six
    /// are taken every entry is -1, so freeNumbers[0] gives -1.
    /// </summary>
    public static int getAvailableNum() {
        int number = -1;
        int[] freeNumbers = { 0, 1, 2, 3, 4, 5 };
        ChooserMat[] all = MonoBehaviour.FindObjectsOfType<ChooserMat>();
        for (int i = 0; i < all.Length; i++) {
            if (all[i].numberCar != -1) {
                for (int j = 0; j < freeNumbers.Length; j++) {
                    if (freeNumbers[j] == all[i].numberCar) {
                        freeNumbers[j] = -1;
                    }
                }
            }
        }
        // Later free numbers overwrite earlier ones, which is why the highest one wins.
        for (int k = 0; k < freeNumbers.Length; k++) {
            if (freeNumbers[k] != -1) {
                number = freeNumbers[k];
            }
        }
        if (number == -1) {
            number = freeNumbers[0];
        }
        return number;
    }


}
