// Stand-in for Steamworks.NET's SteamUserStats (Steam is not available here): achievements are kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> _achieved = new HashSet<string>();

        public static bool SetAchievement(string pchName)
        {
            if (!SteamManager.Initialized)
            {
                return false;
            }
            lock (_achieved)
            {
                _achieved.Add(pchName);
            }
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            lock (_achieved)
            {
                pbAchieved = _achieved.Contains(pchName);
            }
            return SteamManager.Initialized;
        }

        // Would upload the achievements to the Steam servers; here they already live in memory.
        public static bool StoreStats()
        {
            return SteamManager.Initialized;
        }
    }
}
