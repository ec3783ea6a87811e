/*
 * Routes music and ambient playback requests to one of two MusicSwitcher components through a
 * single instance, which Awake stores in a static field. It also keeps track of which MusicRegion
 * is current for each channel.
 */
using ObdaRix;
using UnityEngine;

public sealed class MusicManager : MonoBehaviour {
	private static MusicManager self;

	[SerializeField] private MusicSwitcher music;
	[SerializeField] private MusicSwitcher ambient;

	private void Awake() {
		self = this;
	}

	private MusicSwitcher Switcher( bool isAmbient ) {
		return isAmbient ? ambient : music;
	}

	public static MusicRegion CurrentRegion( bool isAmbient ) {
		return self.Switcher( isAmbient ).currentRegion;
	}

	public static void SetCurrentRegion( bool isAmbient, MusicRegion current ) {
		var target = self.Switcher( isAmbient );
		var previous = target.currentRegion;

		// The switch is requested before currentRegion is reassigned, so the switcher's equality
		// check still compares against the previous region's settings. The fade length comes from
		// the region being left, and is 0 when there was none.
		SwitchMusic( isAmbient, current ? current.GetSettings() : null, previous ? previous.fadeDuration : 0f );

		target.currentRegion = current;
	}

	public static void SwitchMusic( bool isAmbient, MusicSettings settings, float fadeDuration ) {
		self.Switcher( isAmbient ).SwitchMusic( settings, fadeDuration );
	}

	public static void ForceSwitchMusic( bool isAmbient, MusicSettings settings, float fadeDuration ) {
		self.Switcher( isAmbient ).ForceSwitchMusic( settings, fadeDuration );
	}

	public static void SwitchCurrent( bool isAmbient ) {
		var current = CurrentRegion( isAmbient );
		// This uses the forced path because the region is already current, and the unforced check
		// would return without doing anything.
		ForceSwitchMusic( isAmbient, current ? current.GetSettings() : null, current ? current.fadeDuration : 0f );
	}
}
