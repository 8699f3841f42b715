using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The campaign: a cup for each world, the first open, and its bots.
/// </summary>
public class CampaignData : MonoBehaviour
{
    public static CampaignData Instance;

    public List<CampaignCup> CampaignCups = new List<CampaignCup>();
    public List<CampaignBot> CampaignBots = new List<CampaignBot>();

    void Awake()
    {
        Instance = this;
        foreach (string world in LevelDatabase.Worlds)
        {
            CampaignCups.Add(new CampaignCup { CupName = world + "_Cup", IsLocked = CampaignCups.Count > 0 });
        }
        for (int i = 0; i < GameSetupScript.BotCount; i++)
        {
            CampaignBots.Add(new CampaignBot { Name = "bot_" + i });
        }
    }
}
