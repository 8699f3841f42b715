/// <summary>
/// A bot's stats; PrefsValue is the skill they were made from, as the options screen saves it.
/// </summary>
public class BotStats
{
    public int PrefsValue;
}
