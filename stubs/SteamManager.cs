// Stand-in for the Steam sign-in (Steamworks can't be had here): the ticket it hands out stands
// for the Steam player that the STEAM_PLAYER environment variable names.
using System;

public class SteamManager
{
    public static readonly SteamManager Instance = new SteamManager();

    public string GetSessionTicket() => Environment.GetEnvironmentVariable("STEAM_PLAYER");
}
