/*
 * Shows only the outfit variant matching the saved outfit while this director plays. On play, it
 * reads the outfit from the save. It then scales the objects bound to dialog tracks, and the
 * assigned variant prefabs, to one or to zero. UpdateOutfit reapplies this while playing, and
 * stopping only clears the playing flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

public class TimelineOutfitManager : MonoBehaviour {
    /// <summary>
    /// Must be assigned; otherwise Start logs an error, no handlers are added and the playing flag
    /// stays false.
    /// </summary>
    public PlayableDirector playableDirector;

    // Prefab-Varianten
    public GameObject greenVariant;
    public GameObject redVariant;
    public GameObject blueVariant;

    // Zusätzliche Prefabs als Kindobjekt
    public GameObject childGreenVariant;
    public GameObject childRedVariant;
    public GameObject childBlueVariant;

    /// <summary>
    /// 0 is green, 1 is red and 2 is blue; any other value hides every variant.
    /// </summary>
    private int currentOutfit;
    private bool isTimelinePlaying; // Timeline-Zustand verfolgen

    void Start() {
        if (!playableDirector) {
            Debug.LogError("Kein PlayableDirector zugewiesen!");
            return;
        }

        // Subscribe to timeline events
        playableDirector.played += OnTimelineStarted;
        playableDirector.stopped += OnTimelineStopped;
    }

    void OnTimelineStarted(PlayableDirector director) {
        if (director != playableDirector) {
            return;
        }

        // Timeline gestartet: Status aktualisieren
        isTimelinePlaying = true;
        // Read fresh on each start, replacing any value UpdateOutfit stored while stopped.
        currentOutfit = Savegame.self.currentOutfit;

        ManageOutfitBindings();
        ManagePrefabs();
    }

    void OnTimelineStopped(PlayableDirector director) {
        if (director != playableDirector) {
            return;
        }

        // Timeline gestoppt: Status zurücksetzen
        isTimelinePlaying = false;
    }

    /// <summary>
    /// While stopped, the value is only stored, and the next start overwrites it from the save.
    /// </summary>
    public void UpdateOutfit(int newOutfit) {
        currentOutfit = newOutfit;

        // Aktualisiere Outfit-Tracks und Prefabs nur, wenn die Timeline läuft
        if (isTimelinePlaying) {
            ManageOutfitBindings();
            ManagePrefabs();
        }
    }

    void ManageOutfitBindings() {
        // PlayableBindings durchlaufen
        IEnumerable<PlayableBinding> bindings = playableDirector.playableAsset.outputs;

        // Listen für Tracks initialisieren
        List<Object> greenTracks = new List<Object>();
        List<Object> redTracks = new List<Object>();
        List<Object> blueTracks = new List<Object>();

        foreach (PlayableBinding binding in bindings) {
            // Looks up the object bound to each output's track, so the name tested below is the
            // bound object's name.
            Object track = playableDirector.GetGenericBinding(binding.sourceObject);
            // Example: RuffyPipDialog_Rot goes to red and RuffyPipDialog_Blau goes to blue. A
            // plain RuffyPipDialog, or a name with any other suffix, goes to green.
            if (track && track.name.StartsWith("RuffyPipDialog")) {
                // Tracks basierend auf Namenssuffix gruppieren
                if (track.name.EndsWith("_Rot")) {
                    redTracks.Add(track);
                    continue;
                }
                else if (track.name.EndsWith("_Blau")) {
                    blueTracks.Add(track);
                    continue;
                }

                // Default-Track ("Grün")
                greenTracks.Add(track);
            }
        }

        // Tracks abhängig vom aktuellen Outfit ein-/ausblenden
        SetTrackVisibility(greenTracks, currentOutfit == 0, "Grün");
        // With outfit 1, red bindings are scaled to one and the green and blue bindings to zero.
        SetTrackVisibility(redTracks, currentOutfit == 1, "Rot");
        SetTrackVisibility(blueTracks, currentOutfit == 2, "Blau");
    }

    /// <summary>
    /// Bindings that are neither GameObjects nor Animators are skipped.
    /// </summary>
    void SetTrackVisibility(List<Object> tracks, bool isActive, string color) {
        foreach (Object track in tracks) {
            // Prüfen auf GameObject
            if (track is GameObject go) {
                SetObjectVisibility(go, isActive);
                continue;
            }

            // Falls es sich um eine Animator-Komponente handelt
            if (track is Animator anim) {
                SetObjectVisibility(anim.gameObject, isActive);
            }
        }
    }

    /// <summary>
    /// Hides by setting the scale to zero instead of deactivating, so the object stays active.
    /// Showing resets the scale to one, replacing any other scale the object had.
    /// </summary>
    void SetObjectVisibility(GameObject obj, bool isVisible) {
        if (obj == null) {
            return;
        }

        // Skalierung anpassen für sichtbare/unsichtbare Objekte
        obj.transform.localScale = isVisible ? Vector3.one : Vector3.zero;
    }

    void ManagePrefabs() {
        // The three main variants are required; the child variants are optional and skipped when
        // empty.
        if (!greenVariant || !redVariant || !blueVariant) {
            Debug.LogError("Nicht alle RuffyPipDialog-Varianten sind zugewiesen!");
            return;
        }

        // Sichtbarkeit der Hauptvarianten anpassen basierend auf dem Outfit
        SetObjectVisibility(greenVariant, currentOutfit == 0);
        SetObjectVisibility(redVariant, currentOutfit == 1);
        SetObjectVisibility(blueVariant, currentOutfit == 2);

        // Kindvarianten aktualisieren, falls zugewiesen
        if (childGreenVariant) {
            SetObjectVisibility(childGreenVariant, currentOutfit == 0);
        }

        if (childRedVariant) {
            SetObjectVisibility(childRedVariant, currentOutfit == 1);
        }

        if (childBlueVariant) {
            SetObjectVisibility(childBlueVariant, currentOutfit == 2);
        }
    }
}
