// Stand-in for the SteamManager helper script of Steamworks.NET (Steam is not available here): always initialized, achievements go to memory.
public static class SteamManager
{
    public static bool Initialized
    {
        get { return true; }
    }
}
