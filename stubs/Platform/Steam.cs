// Stand-in for the Steam client and its wrapper (Steamworks, SteamManager): a plain stand-in; achievements are recorded.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Steam runs only when the host says so.</summary>
public static class SteamManager
{
    public static bool Initialized { get; set; }

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void Hook() => Host.OnReset(() =>
    {
        Initialized = false;
        Steamworks.SteamUserStats.Achievements.Clear();
    });
}

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>The achievements set so far.</summary>
        public static readonly HashSet<string> Achievements = new HashSet<string>();

        public static bool SetAchievement(string name)
        {
            if (!SteamManager.Initialized)
            {
                return false;
            }
            Achievements.Add(name);
            return true;
        }
    }
}
