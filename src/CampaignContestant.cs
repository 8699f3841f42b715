/// <summary>
/// A contestant of the campaign: its standing in the current cup.
/// </summary>
public class CampaignContestant
{
    public string Name;
    public int Position;
    public int Score;
}
