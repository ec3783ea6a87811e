/// <summary>
/// Toggles player blocking, player and compass hiding, and inventory visibility around a timed
/// action. Each ActionTiming decides whether its effect is applied on Start, on End, or on both.
/// </summary>
public static class TimedActions
{
	static void Apply(bool blockPlayer, bool hidePlayer, bool hideInventory, bool value)
	{
		if (blockPlayer)
		{
			PlayerInfo.blocked = value;
		}

		if (hidePlayer)
		{
			PlayerInfo.playerHidden = value;
		}

		if (hideInventory)
		{
			Inventory.self.shown = !value;
		}

		if (hidePlayer)
		{
			Compass.SetHidden(value);
		}

		// Essence drain, soft pause and speech are toggled on every Start and End, whatever the
		// timings say.
		Inventory.essenceDrainPaused = value;
		PlayerInfo.softPause = value;

		SpeechManager.Show(!value);
	}

	public static bool CanStart(this ActionTiming actionTiming) => actionTiming == ActionTiming.On || actionTiming == ActionTiming.OnlyActivateOnStart;

	public static bool CanStop(this ActionTiming actionTiming) => actionTiming == ActionTiming.On || actionTiming == ActionTiming.OnlyDeactivateOnEnd;

	public static void Start(ActionTiming blockPlayer, ActionTiming hidePlayer, ActionTiming hideInventory)
		=> Apply(blockPlayer.CanStart(), hidePlayer.CanStart(), hideInventory.CanStart(), true);

	public static void End(ActionTiming blockPlayer, ActionTiming hidePlayer, ActionTiming hideInventory)
		=> Apply(blockPlayer.CanStop(), hidePlayer.CanStop(), hideInventory.CanStop(), false);
}
