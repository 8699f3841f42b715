using UnityEngine;

/// <summary>
/// The current online match, which GamesparksClientControl.MatchDetailsRequestHandler begins.
/// </summary>
public class GameSparksMessages : MonoBehaviour
{
    public static GameSparksMessages Instance;

    // Null while no online match is under way.
    public string CurrentMatchID;

    void Awake()
    {
        Instance = this;
    }

    public void QuitMatch()
    {
        CurrentMatchID = null;
    }
}
