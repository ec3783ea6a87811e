// Steam achievement ids (1 to 46) for AchievementManager.Unlock.
public static class Achievement
{
	/// <summary>
	/// Ids are numbered consecutively from 1 in declaration order; a new achievement takes the next
	/// number, and reusing one would make two names unlock the same achievement.
	/// </summary>
	public const int Swapper = 1;
	public const int SuperSwapper = 2;
	public const int SupremeSwapper = 3;
	public const int Outfit = 4;
	public const int RescueFood = 5;
	public const int RescueAllPixels = 6;
	public const int RescueDiary = 7;
	public const int RescueAll = 8;
	public const int RescueAyleen = 9;
	public const int RescueCouriers = 10;
	public const int RescueParl = 11;
	public const int FindQueenBee = 12;
	public const int BeatSkulrok = 13;
	public const int atmax = 14;
}
