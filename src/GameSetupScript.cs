using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's settings for the races to come, kept across scenes.
/// </summary>
public class GameSetupScript : MonoBehaviour
{
    public const int BotCount = 7;
    public const int DefaultBotSkill = 1;

    public static GameSetupScript Instance;

    // PlayOnline: the online menu is open; OnlineMode: playing with the lobby's players.
    public bool PlayOnline;
    public bool OnlineMode;
    public bool HasBeenDisconnected;
    public bool RankedRace;
    public string PlayerCountry;
    public bool EnableChallengeNotifications = true;
    public bool EnableChallengeNotificationsInGame = true;

    // [0] is the player's name, [1..7] the bots' names.
    public List<string> FunNamesList = new List<string> { "Player", "Bot 1", "Bot 2", "Bot 3", "Bot 4", "Bot 5", "Bot 6", "Bot 7" };
    public List<BotStats> BotsStats = new List<BotStats>();
    // The lobby's players; [0] is the controlled player.
    public List<PlayerInfo> PlayerInfos = new List<PlayerInfo> { new PlayerInfo() };

    /// <summary>
    /// How long matchmaking looks for players, in seconds, as the server sets it.
    /// </summary>
    public int FindMatchTime { get; private set; } = 10;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        for (int i = 0; i < BotCount; i++)
        {
            BotsStats.Add(SetSkillValue(DefaultBotSkill));
        }
    }

    /// <summary>
    /// The stats of a bot of that skill, the index of the options screen's skill dropdown.
    /// </summary>
    public BotStats SetSkillValue(int skill)
    {
        return new BotStats { PrefsValue = skill };
    }

    public void setFindMatchTime(int time)
    {
        FindMatchTime = time;
    }

    /// <summary>
    /// Whether a race level is loaded.
    /// </summary>
    public bool IsThisAGameScene()
    {
        return LevelDatabase.Instance.LevelDataList.Exists(x => x.BuildName == SceneManager.GetActiveScene().name);
    }
}
