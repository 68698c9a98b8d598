using System;
using UnityEngine;

namespace LanleRex
{
    /// <summary>
    /// The game's rewards on the daily-rewards plug-in: its singleton and its clock `now`.
    /// </summary>
    public abstract class DailyRewardsCore<T> : NiobiumStudios.DailyRewardsCore<T> where T : Component
    {
    }

    /// <summary>
    /// The plug-in's timed reward, as the cases timer counts it.
    /// </summary>
    public class TimedRewards : NiobiumStudios.TimedRewards
    {
    }

    /// <summary>
    /// Free cases for rewarded ads: at most three claims, then none until 24 hours have passed on the
    /// plug-in's clock since the last claim. The count and the time are saved in PlayerPrefs.
    /// </summary>
    public class DailyRewards : DailyRewardsCore<DailyRewards>
    {
        const int maxAD = 3;
        public static bool isCanAD = true;
        public static int numAD;
        public DateTime lastADTime;

        protected override void Awake()
        {
            base.Awake();
            numAD = PlayerPrefs.GetInt("numAD", 0);
            lastADTime = new DateTime(long.Parse(PlayerPrefs.GetString("lastADTime", "0")));
            CheckAD();
        }

        public void ClaimAD()
        {
            numAD++;
            lastADTime = now;
            isCanAD = numAD < maxAD;
            save();
        }

        /// <summary>
        /// Gives the three claims back once 24 hours have passed since the last one.
        /// </summary>
        public void CheckAD()
        {
            if (numAD >= maxAD && now - lastADTime >= TimeSpan.FromHours(24))
            {
                numAD = 0;
                save();
            }
            isCanAD = numAD < maxAD;
        }

        void save()
        {
            PlayerPrefs.SetInt("numAD", numAD);
            PlayerPrefs.SetString("lastADTime", lastADTime.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }
}
