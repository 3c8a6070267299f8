/*
 * Unlocks the named Steam achievement each time this object is enabled, but only if the Steam
 * manager has initialized.
 */
using UnityEngine;

using Steamworks;

namespace FenleZo.Steam {
    public class RewardAchievement : MonoBehaviour {
        public string achievement = "achievement_name";

        void OnEnable() {
            if (SteamManager.Initialized) {
                bool success = SteamUserStats.SetAchievement(achievement);
            }
        }
    }
}
