using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The assets the game loads by path (Resources.Load), handed to the engine as the project's Resources folder holds them:
/// the global settings with the mixer behind the volumes, the outfits' animation infos and the characters' dialog
/// sprites. Blank placeholder art, each asset with materials of its own.
/// </summary>
public static class GameAssets
{
    public const string GreenOutfit = "BaerGruen", RedOutfit = "OutfitRot0", BlueOutfit = "OutfitBlau0";

    /// <summary>The context animations the game plays by index: 1 and 2 the peace after a collect, 3 the shock, 4 the hit (ContextAnimation).</summary>
    private const int ContextAnimations = 5;

    private static readonly string[] animationSets = { "idle", "specialIdle", "customIdle", "walk", "brake", "fall", "attack", "stun", "stompStart", "stompEnd", "fly", "grind" };
    private static readonly string[] animations = { "climbing", "scan", "apply", "target", "damage", "spin", "swim" };

    public static void HandIn()
    {
        EngineHost.AddResource("GlobalSettings", BuildGlobalSettings());
        foreach (var outfit in new[] { GreenOutfit, RedOutfit, BlueOutfit })
            EngineHost.AddResource($"Outfits/{outfit}AnimationInfo", AnimationInfo(outfit));
        foreach (var character in new[] { "Ruffy", RedOutfit, BlueOutfit })
            EngineHost.AddResource("Characters/" + character, Portraits(character));
    }

    private static Material Blank(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>An outfit's looks of the player: the flip sprite sets, the single animations and the context animations.</summary>
    public static PlayerAnimationInfo AnimationInfo(string outfit)
    {
        var info = ScriptableObject.CreateInstance<PlayerAnimationInfo>();
        info.name = outfit + "AnimationInfo";
        foreach (var set in animationSets)
        {
            var sprites = ScriptableObject.CreateInstance<FlipSpritesAnimationSet>();
            var material = Blank($"{outfit} {set}");
            foreach (var view in new[] { "front", "sideFront", "side", "sideBack", "back" })
                EngineHost.Set(sprites, view, material);
            EngineHost.Set(info, set + "AnimationSet", sprites);
        }
        foreach (var animation in animations)
            EngineHost.Set(info, animation, new AnimationSettings { material = Blank($"{outfit} {animation}") });
        info.contextSpecific = new AnimationSettings[ContextAnimations];
        for (var i = 0; i < ContextAnimations; i++)
            info.contextSpecific[i] = new AnimationSettings { material = Blank($"{outfit} context {i}") };
        return info;
    }

    /// <summary>A character's dialog portraits by name; the outfits' portraits stand at the same index as Ruffy's.</summary>
    private static CharacterSprites Portraits(string character)
    {
        var sprites = ScriptableObject.CreateInstance<CharacterSprites>();
        sprites.name = character;
        sprites.sprites = new[] { new NamedSprite { name = "Neutral", material = Blank(character + " Neutral") } };
        return sprites;
    }

    private static GlobalSettings BuildGlobalSettings()
    {
        var settings = ScriptableObject.CreateInstance<GlobalSettings>();
        settings.name = "GlobalSettings";
        settings.defaultGround = ScriptableObject.CreateInstance<GroundOptions>();

        settings.essenceBorder = EngineHost.CreatePrefab("Essence Border");
        settings.essenceBorder.AddComponent<MeshRenderer>().sharedMaterial = Blank("Essence Border");
        var forceField = EngineHost.CreatePrefab("Essence Force Field");
        var borders = new GameObject("Borders");
        borders.transform.SetParent(forceField.transform, false);
        settings.essenceBorderController = forceField.AddComponent<ForceFieldController>();
        settings.essenceBorderController.getRenderersInChildren = borders;
        settings.essenceBorderController.materialLayers = new[] { Blank("Force Field") };
        settings.essenceVisuals = new RegionProperties.Visuals();

        // One mixer behind every snapshot, with the exposed volumes (in decibels) that VolumeSetter sets.
        var mixer = new AudioMixer { name = "Master" };
        foreach (var volume in new[] { "GeneralVolume", "MusicVolume", "EffectVolume" })
            mixer.SetFloat(volume, 0);
        settings.audio = new GlobalSettings.GlobalAudio
        {
            defaultSnapshot = new AudioMixerSnapshot { name = "Default", audioMixer = mixer },
            dialogSnapshot = new AudioMixerSnapshot { name = "Dialog", audioMixer = mixer },
            cutsceneSnapshot = new AudioMixerSnapshot { name = "Cutscene", audioMixer = mixer },
            silentSnapshot = new AudioMixerSnapshot { name = "Silent", audioMixer = mixer }
        };
        return settings;
    }
}
