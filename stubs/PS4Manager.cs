// Stand-in for the PSN sign-in (the PlayStation SDK can't be had here): the authorization code
// stands for the PSN player that the PSN_PLAYER environment variable names.
using System;

public class PS4Manager
{
    public static readonly PS4Manager Instance = new PS4Manager();

    public string AuthCode => Environment.GetEnvironmentVariable("PSN_PLAYER");
}
