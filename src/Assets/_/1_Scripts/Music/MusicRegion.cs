using System.Collections.Generic;
using UnityEngine;

// A region with its own music (or ambience): of the active regions, the one with the highest priority plays
// (on equal priority the one activated last); leaving it fades over to the next one.
public abstract class MusicRegion : MonoBehaviour {
	private static readonly List<MusicRegion> activeRegions = new List<MusicRegion>();

	public float fadeDuration = 1f;

	public abstract bool GetAmbient();
	public abstract int GetPriority();
	public abstract MusicSettings GetSettings();

	public void Activate() {
		activeRegions.Remove( this );
		activeRegions.Add( this );
		Refresh( GetAmbient() );
	}

	public void Deactivate() {
		if (activeRegions.Remove( this )) {
			Refresh( GetAmbient() );
		}
	}

	private static void Refresh( bool isAmbient ) {
		activeRegions.RemoveAll( region => !region );
		MusicRegion best = null;
		foreach (var region in activeRegions) {
			if (region.GetAmbient() == isAmbient && (!best || region.GetPriority() >= best.GetPriority())) {
				best = region;
			}
		}

		if (best != MusicManager.CurrentRegion( isAmbient )) {
			MusicManager.SetCurrentRegion( isAmbient, best );
		}
	}
}
