/// <summary>
/// The pixel bears collected in the world: each one rescued unlocks another pixel texture.
/// </summary>
public static class Pixelbear
{
    public const uint collectContext = 12;

    public static byte CollectCount() => Savegame.self.activated.Count(collectContext);
}
