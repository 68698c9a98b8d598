// Stand-in for Niobium Studios' Daily Rewards plug-in window DailyRewardsInterface: the scene's
// reward window with its claim button object.
using UnityEngine;

namespace NiobiumStudios
{
    public class DailyRewardsInterface : MonoBehaviour
    {
        public static DailyRewardsInterface instance;

        public GameObject buttonClaimGo;

        static DailyRewardsInterface()
        {
            EngineHost.Resetting += () => instance = null;
        }

        void Awake()
        {
            instance = this;
        }
    }
}
