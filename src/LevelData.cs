using System.Collections.Generic;

public class LevelData
{
    public string BuildName;
    public bool IsReverseLevel;
    // The world and personal records, by GameManager.RaceType name.
    public Dictionary<string, float> WRRecord = new Dictionary<string, float>();
    public Dictionary<string, float> PBRecord = new Dictionary<string, float>();
}
