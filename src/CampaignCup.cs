/// <summary>
/// A cup's name, whether it is locked, and its current level.
/// </summary>
public class CampaignCup
{
    public string CupName;
    public bool IsLocked;
    public int currentLevel;
}
