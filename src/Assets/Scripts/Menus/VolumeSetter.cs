/// <summary>
/// Hands the volume settings (in decibels) to the exposed parameters of the game's audio mixer, the mixer of the global settings' snapshots.
/// </summary>
public static class VolumeSetter
{
    public static void SetGeneralVolume(float volume) => SetVolume("GeneralVolume", volume);

    public static void SetMusicVolume(float volume) => SetVolume("MusicVolume", volume);

    public static void SetEffectVolume(float volume) => SetVolume("EffectVolume", volume);

    private static void SetVolume(string parameter, float volume)
    {
        var snapshot = PlayerInfo.settings ? PlayerInfo.settings.audio.defaultSnapshot : null;
        if (snapshot && snapshot.audioMixer)
            snapshot.audioMixer.SetFloat(parameter, volume);
    }
}
