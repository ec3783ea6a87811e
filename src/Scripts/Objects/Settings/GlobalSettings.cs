/*
 * An asset created from the Global/Settings menu that holds game-wide references: the essence
 * border and its controller, essence time limit and visuals, audio, texture mappings, riddle music
 * and default ground options.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu(menuName = "Global/Settings")]
public sealed class GlobalSettings : ScriptableObject {
    public GameObject essenceBorder = null;
    public ForceFieldController essenceBorderController = null;
    public float essenceTimeLimit = 2f;
    public RegionProperties.Visuals essenceVisuals = default;
    public GlobalAudio audio = default;
    public TextureEssenceMappings textureEssenceMappings = null;
    public MusicSettings riddleMusic = default;
    public GroundOptions defaultGround = default;
    
    /// <summary>
    /// DialogManager switches to dialogSnapshot when dialog music starts and back to
    /// defaultSnapshot when that music reverts.
    /// </summary>
    [System.Serializable] public struct GlobalAudio {
        public AudioClip onEssenceGlow;
        public AudioMixerSnapshot defaultSnapshot;
        public AudioMixerSnapshot dialogSnapshot;
        public AudioMixerSnapshot cutsceneSnapshot;
        public AudioMixerSnapshot silentSnapshot;
    }
}
