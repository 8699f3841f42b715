using GameSparks.Core;

/// <summary>
/// A player in the lobby of the current challenge.
/// </summary>
public class PlayerInfo
{
    public string PlayerID;
    public string PlayerName;
    public bool IsReady;
    public GSData ShipConfig;
}
