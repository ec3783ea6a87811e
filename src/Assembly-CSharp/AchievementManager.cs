/*
 * Unlocks a Steam achievement named by its number only once, doing nothing in demo builds or when
 * Steam is not initialised. When achievements 1 to 46 are all unlocked, it also sets the "_"
 * achievement, then stores the stats.
 */
using Steamworks;

public static class AchievementManager
{
	public static void Unlock(int index)
	{
		if (Settings.gameType == GameType.Demo)
			return;

		if (!SteamManager.Initialized)
			return;

		SteamUserStats.GetAchievement(index + "", out var achievementCompleted);
		if (achievementCompleted)
			return;

		SteamUserStats.SetAchievement(index + "");

		bool allUnlocked = true;
		for (uint i = 1; i < 47; i++)
		{
			SteamUserStats.GetAchievement(i + "", out var haveAchievementUnlocked);

			if (!haveAchievementUnlocked)
			{
				allUnlocked = false;
				break;
			}
		}

		if (allUnlocked)
			SteamUserStats.SetAchievement("_");
		SteamUserStats.StoreStats();
	}
}
