/// <summary>
/// A campaign contestant that adds nothing to CampaignContestant.
/// </summary>
public class CampaignBot : CampaignContestant
{
}
