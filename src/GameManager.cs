/// <summary>
/// Holds only RaceType, the four kinds of race.
/// </summary>
public static class GameManager
{
    public enum RaceType
    {
        Single,
        TimeTrial,
        Elimination,
        Tournament,
    }
}
