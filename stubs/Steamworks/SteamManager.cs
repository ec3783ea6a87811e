// Stand-in for the Steamworks.NET SteamManager script (global namespace, as in the real integration): no Steam client runs here, so it never initializes.
public static class SteamManager
{
    public static bool Initialized => false;
}
