using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's settings for the races to come, kept across scenes.
/// </summary>
public class GameSetupScript : MonoBehaviour
{
    public const int BotCount = 7;
    public const int DefaultBotSkill = 1;

    public static GameSetupScript Instance;

    public bool EnableChallengeNotifications = true;
    public bool EnableChallengeNotificationsInGame = true;

    // [0] is the player's name, [1..7] the bots' names.
    public List<string> FunNamesList = new List<string> { "Player", "Bot 1", "Bot 2", "Bot 3", "Bot 4", "Bot 5", "Bot 6", "Bot 7" };
    public List<BotStats> BotsStats = new List<BotStats>();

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
}
