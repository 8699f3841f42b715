using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every level: the tutorial, then each world's three levels, each followed by its reversed twin.
/// </summary>
public class LevelDatabase : MonoBehaviour
{
    public static readonly string[] Worlds = { "Urban", "Desert", "Arctic", "Space", "DLC" };

    public static LevelDatabase Instance;

    public List<LevelData> LevelDataList = new List<LevelData>();

    void Awake()
    {
        Instance = this;
        LevelDataList.Add(new LevelData { BuildName = "Tutorial" });
        foreach (string world in Worlds)
        {
            for (int i = 1; i <= 3; i++)
            {
                LevelDataList.Add(new LevelData { BuildName = world + "_0" + i });
                LevelDataList.Add(new LevelData { BuildName = world + "_0" + i, IsReverseLevel = true });
            }
        }
    }
}
