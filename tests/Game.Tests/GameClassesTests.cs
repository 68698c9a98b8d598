/*
 * Exercises three shared game services against the test engine: the localisation service and the
 * labels that show its texts, the FPlayerPrefs key store with its text snapshot, and the daily
 * limit on ad rewards. Each test builds its own components with Make. Time moves either by running
 * engine frames or by setting the rewards clock directly.
 */
using System;
using SmartLocalization;
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class GameClassesTests : EngineTest
    {
        [Fact]
        public void ChangeLangSwitchesTheTextsAndRefreshesLocalizedLabels()
        {
            Localisation loc = Make<Localisation>();
            LocalizedText label = Make<LocalizedText>();
            label.localizedKey = "t_buying";
            UI_Settings settings = Make<UI_Settings>();
            // One frame lets the new components start, so the label has picked up the text for its
            // key before the first checks.
            EngineHost.RunFrames(1);
            Assert.Equal("Покупка совершена", loc.GetText("t_buying"));
            Assert.Equal("Покупка совершена", label.GetComponent<Text>().text);

            settings.ChangeLang();

            Assert.Equal("en", loc.lang);
            Assert.Equal("Item bought", loc.GetText("t_buying"));
            Assert.Equal("Item bought", label.GetComponent<Text>().text);
            // A key missing from the table comes back as the key itself.
            Assert.Equal("no_such_key", loc.GetText("no_such_key"));
        }

        [Fact]
        public void SaveDataComesBackAfterDeleteAll()
        {
            FPlayerPrefs.SetInt("gold", 7);
            FPlayerPrefs.SetFloat("UAZ_fuel", 12.5f);
            FPlayerPrefs.SetString("car", "UAZ");
            // This value contains separator and equals characters, and it must come back unchanged
            // after the round trip through GetSaveData and LoadSaveData.
            FPlayerPrefs.SetString("note", "a=b|c&d");
            FPlayerPrefs.SetVector3("pos", new Vector3(1.25f, -2f, 30.125f));
            string data = FPlayerPrefs.GetSaveData();

            FPlayerPrefs.DeleteAll();
            // DeleteAll empties the store, so an unknown int reads back as 0 until the snapshot is
            // loaded again.
            Assert.Equal(0, FPlayerPrefs.GetInt("gold"));
            FPlayerPrefs.LoadSaveData(data);

            Assert.Equal(7, FPlayerPrefs.GetInt("gold"));
            Assert.Equal(12.5f, FPlayerPrefs.GetFloat("UAZ_fuel"));
            Assert.Equal("UAZ", FPlayerPrefs.GetString("car"));
            Assert.Equal("a=b|c&d", FPlayerPrefs.GetString("note"));
            Assert.Equal(new Vector3(1.25f, -2f, 30.125f), FPlayerPrefs.GetVector3("pos"));

            FPlayerPrefs.DeleteKey("pos");
            Assert.Equal(Vector3.zero, FPlayerPrefs.GetVector3("pos"));
            FPlayerPrefs.LoadSaveData("&&car=ZIL%41&"); // an older snapshot, its strings as they stand
            Assert.Equal("ZIL%41", FPlayerPrefs.GetString("car"));
        }

        [Fact]
        public void ThreeAdClaimsThenNoneUntil24HoursHavePassed()
        {
            LanleRex.DailyRewards rewards = Make<LanleRex.DailyRewards>();
            // The claims are counted from this clock value, and the later checks move now forward
            // from it instead of waiting.
            DateTime start = rewards.now;
            for (int i = 0; i < 3; i++)
            {
                // isCanAD and numAD are static, so the state read here is shared by every
                // DailyRewards instance.
                Assert.True(LanleRex.DailyRewards.isCanAD);
                rewards.ClaimAD();
            }
            Assert.False(LanleRex.DailyRewards.isCanAD);

            // At 23 hours the limit still holds. At 24 hours the window has passed, claims open
            // again and the count is reset to 0.
            rewards.now = start.AddHours(23);
            rewards.CheckAD();
            Assert.False(LanleRex.DailyRewards.isCanAD);

            rewards.now = start.AddHours(24);
            rewards.CheckAD();
            Assert.True(LanleRex.DailyRewards.isCanAD);
            Assert.Equal(0, LanleRex.DailyRewards.numAD);
        }
    }
}
