// Stand-in for Niobium Studios' Daily Rewards plug-in base class DailyRewardsCore<T>: a singleton
// MonoBehaviour per reward type with the plug-in's clock `now`. The clock starts at the machine's
// time when the component is created and moves only when the host or a test sets it (the plug-in
// fetched it from a world-clock server).
using System;
using UnityEngine;

namespace NiobiumStudios
{
    public abstract class DailyRewardsCore<T> : MonoBehaviour where T : Component
    {
        public static T instance;

        public DateTime now = DateTime.Now;

        static DailyRewardsCore()
        {
            EngineHost.Resetting += () => instance = null;
        }

        // A derived class that declares its own Awake calls base.Awake().
        protected virtual void Awake()
        {
            instance = this as T;
        }
    }

    public class DailyRewards : DailyRewardsCore<DailyRewards>
    {
    }

    // A reward that comes back after a wait; Reset starts the wait again from `now`.
    public class TimedRewards : DailyRewardsCore<TimedRewards>
    {
        public DateTime lastRewardTime;

        public void Reset()
        {
            lastRewardTime = now;
        }
    }
}
