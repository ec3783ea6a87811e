// Stand-in for Steamworks.NET's SteamUserStats (platform service, not rebuilt): without a Steam client every call fails and reports nothing unlocked.
namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }
    }
}
