// When a timed action (dialog, timeline) applies a setting: Off never, On at start and end, or only at one of them.
public enum ActionTiming
{
	Off,
	On,
	OnlyActivateOnStart,
	OnlyDeactivateOnEnd
}
