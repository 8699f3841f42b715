/*
 * Tests of the cloud save, load, time stamps, records, items and leaderboards, run against
 * GameSparksServer after Ann has registered. Saves and records are checked as the ordered events
 * in Output; the regular expressions use (.*\n)* to skip the lines between events. Loads take
 * their data from answers set per event key with ScriptData before the load runs.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GameSparks;
using UnityEngine;
using Xunit;

public class SaveAndLeaderboardTests : SceneTest
{
    public SaveAndLeaderboardTests()
    {
        Scene.Build();
        Run("GamesparksManager.RegisterPlayer Ann ann secret");
    }

    /// <summary>
    /// Sets what the server answers for the given event key.
    /// </summary>
    private static void ScriptData(string eventKey, string json) => GameSparksServer.SetScriptData(eventKey, json);

    [Fact]
    public void SavingSendsThePlayerTheCurrentCupEachCupAndBotThenTheTimeStamp()
    {
        Assert.Contains("\"eventKey\":\"InitNewAccount\",\"Name\":\"Ann\"", Output("GamesparksManager.InitNewPlayer Ann"));
        // CampaignCups[1] is the Desert cup, so it becomes the current cup that is saved.
        Run("CampaignManager.Player.Name Ann", "CampaignManager.SetCurrentCup @CampaignData.CampaignCups[1]");

        string output = Output("GamesparksManager.SaveGameInfo");

        // The save sends the player first, then the campaign with "Desert_Cup", then the cups, the
        // fifth of which (Cup 4) is locked. The bots follow, the last being Bot 6 named bot_6 with
        // a zero score and position, and the time stamp comes last.
        Assert.Matches("Set_Player\",\"Name\":\"Ann\".*\n(.*\n)*.*Set_Campaign\",\"Current_Cup\":\"Desert_Cup\".*\n(.*\n)*.*\"Cup\":4,\"IsLocked\":1(.*\n)*"
            + ".*\"Bot\":6,\"Score\":0,\"Position\":0,\"Name\":\"bot_6\"(.*\n)*.*SetTimeStamp", output);
        Assert.Equal(5, Regex.Matches(output, "Set_Cup").Count);
        Assert.Equal(7, Regex.Matches(output, "Set_Bot").Count);
    }

    [Fact]
    public void LoadingFillsTheCampaignRecordsOwnedItemsShipConfigAndMatchTime()
    {
        ScriptData("Get_Player", "{\"Player\":{\"Name\":\"Ann\",\"Position\":2,\"Score\":40}}");
        ScriptData("Get_Campaign", "{\"Campaign\":{\"Current_Cup\":\"Space_Cup\"}}");
        // Only CampaignCups[4] is checked for the cup answer, and CampaignBots[6] for the bot
        // answer.
        ScriptData("Get_Cup", "{\"Cup\":{\"IsLocked\":false,\"CurrentLevel\":2}}");
        ScriptData("Get_Bot", "{\"Bot\":{\"Name\":\"Zed\",\"Score\":12}}");
        // "Urban_01" fills levels[1] and "Urban_01_Reversed" fills levels[2]: the reversed key
        // names the next level entry. The last entry is DLC_03 reversed, and the one before it,
        // DLC_03, keeps a zero personal record.
        ScriptData("Get_World_Record", "{\"Records\":{\"TimeTrial\":{\"Urban_01\":61.5,\"Urban_01_Reversed\":63.25}}}");
        ScriptData("Get_Personnal_Record", "{\"Records\":{\"Tournament\":{\"DLC_03_Reversed\":99}}}");
        ScriptData("Get_ShipConfig", "{\"ShipConfig\":{\"ShipNr\":3}}");
        ScriptData("Get_Match_Global_Info", "{\"MatchGlobalInfo\":{\"FindMatchTime\":25}}");
        // DecalNr is set and Ship_03 bought before the load. The asserts show the ship unlocked,
        // the bought goods saved as JSON, ShipNr 3 from the answer and DecalNr 4 kept.
        Run("PlayerPrefs.SetInt DecalNr 4", "GamesparksManager.BuyItem Ship_03", "GamesparksManager.LoadGameInfo");

        Assert.True(Manager.LoadSucceded);
        Assert.Equal(("Ann", 2, 40), (CampaignManager.Instance.Player.Name, CampaignManager.Instance.Player.Position, CampaignManager.Instance.Player.Score));
        Assert.Same(CampaignData.Instance.CampaignCups[3], CampaignManager.Instance.GetCurrentCup());
        Assert.Equal((false, 2), (CampaignData.Instance.CampaignCups[4].IsLocked, CampaignData.Instance.CampaignCups[4].currentLevel));
        Assert.Equal(("Zed", 12), (CampaignData.Instance.CampaignBots[6].Name, CampaignData.Instance.CampaignBots[6].Score));
        var levels = LevelDatabase.Instance.LevelDataList;
        Assert.Equal((61.5f, 63.25f), (levels[1].WRRecord["TimeTrial"], levels[2].WRRecord["TimeTrial"]));
        Assert.Equal((0f, 99f), (levels[^2].PBRecord["Tournament"], levels[^1].PBRecord["Tournament"]));
        var ship = ItemDatabase.Instance.ItemData.ShipList[2];
        Assert.False(ship.locked || ship.IsInvisibleToPlayer);
        Assert.Equal("{\"Ship_03\":1}", PlayerPrefs.GetString("VirtualGoods"));
        Assert.Equal((3, 4), (PlayerPrefs.GetInt("ShipNr"), PlayerPrefs.GetInt("DecalNr")));
        Assert.Equal(25, GameSetupScript.Instance.FindMatchTime);

        // With the server gone the same load reports failure.
        Run("GameSparksServer.SetAvailable false", "GamesparksManager.LoadGameInfo");
        Assert.False(Manager.LoadSucceded);
    }

    [Fact]
    public void TheServerSaveIsOutOfDateWithoutADateOrWhenOlderThanTheLocalSave()
    {
        Assert.Matches("SetTimeStamp\",\"Date\":\"[^\"]+\"", Output("GamesparksManager.SetTimeStamp"));
        // With no GetTimeStamp answer the server save counts as out of date.
        Run("GamesparksManager.CheckTimeStamps");
        Assert.True(SaveManager.GamesparkIsOutOfDate);

        SaveManager.SaveAll();
        // After a local SaveAll, a server date 2 minutes ahead is current, while a date a day old
        // is out of date. The dates are written with DateTime's default text form.
        ScriptData("GetTimeStamp", $"{{\"Date\":\"{DateTime.Now.AddMinutes(2)}\"}}");
        Run("GamesparksManager.CheckTimeStamps");
        Assert.False(SaveManager.GamesparkIsOutOfDate);

        ScriptData("GetTimeStamp", $"{{\"Date\":\"{DateTime.Now.AddDays(-1)}\"}}");
        Run("GamesparksManager.CheckTimeStamps");
        Assert.True(SaveManager.GamesparkIsOutOfDate);
    }

    [Fact]
    public void RecordsSendTheLevelAndTheTimeInMillisecondsThenTheTimeStamp()
    {
        // Times are sent in milliseconds: 71.25 s gives 71250 and 60.5 s gives 60500. The reversed
        // flag adds "_Reversed" to the level name, and each record is followed by a SetTimeStamp.
        string output = Output("GamesparksManager.SavePersonnalRecord Arctic_02 TimeTrial 71.25 true", "GamesparksManager.SaveWorldRecord Urban_01 Single 60.5 false");

        Assert.Matches("Set_Personnal_Record\",\"RaceType\":\"TimeTrial\",\"Level\":\"Arctic_02_Reversed\",\"Value\":71250(.*\n)*.*SetTimeStamp(.*\n)*"
            + ".*Set_World_Record\",\"RaceType\":\"Single\",\"Level\":\"Urban_01\",\"Value\":60500(.*\n)*.*SetTimeStamp", output);
    }

    [Fact]
    public void ABoughtItemIsUnlockedByTheNextHangarLoad()
    {
        string output = Output("GamesparksManager.BuyItem Plating_02", "GamesparksManager.ItemUnlock Wing_02", "GamesparksManager.SetShipConfig 3;2;1");
        // Buying alone leaves PlatingList[1] (Plating_02) locked. Only LoadHangarItem unlocks it.
        Assert.True(ItemDatabase.Instance.ItemData.PlatingList[1].locked);
        Run("GamesparksManager.LoadHangarItem");

        Assert.False(ItemDatabase.Instance.ItemData.PlatingList[1].locked);
        Assert.Contains("\"eventKey\":\"Unlock_Item\",\"Code\":\"Wing_02\"", output);
        Assert.Contains("\"eventKey\":\"Set_ShipConfig\",\"Config\":\"3;2;1\"", output);
    }

    [Fact]
    public void LeaderboardsFillTheListWithAtMostTenRows()
    {
        // Rows u1 to u14 score 100 to 1400, and Ann scores 450 on the global and the NO country
        // board.
        for (int i = 1; i <= 14; i++)
        {
            GameSparksServer.AddLeaderboardRow("Single", "u" + i, "U" + i, "SE", i * 100);
        }
        GameSparksServer.AddLeaderboardRow("Single", "player1", "Ann", "NO", 450);
        GameSparksServer.AddLeaderboardRow("Single_Country.COUNTRY.NO", "player1", "Ann", "NO", 450);
        var top = new List<OnlineSummary.Info>();
        var around = new List<OnlineSummary.Info>();
        var region = new List<OnlineSummary.Info>();

        Run(() => Manager.GetLeaderBoardTopPlayer(top, "Single"), () => Manager.GetLeaderBoard(around, "Single"),
            () => Manager.GetLeaderBoardPlayerByRegion(region, "Single", "NO"));

        // The top list stops at 10 rows and starts with U14 at 1400. The ten scores above 450 (500
        // to 1400) put Ann at rank 11, last of the ten rows around her. The NO board has Ann alone
        // at rank 1.
        Assert.Equal(10, top.Count);
        Assert.Equal(("1", "U14", "SE", "1400", "u14"), (top[0].RankText, top[0].NameText, top[0].CountryText, top[0].EloText, top[0].XUID));
        Assert.Equal(10, around.Count);
        Assert.Equal(("11", "Ann"), (around[^1].RankText, around[^1].NameText));
        Assert.Equal(("1", "Ann"), (Assert.Single(region).RankText, region[0].NameText));
        Assert.Contains("\"eventKey\":\"Set_Elo_Score\",\"Leaderboard\":\"Single\",\"SCORER\":1500", Output("GamesparksManager.SetEloValue Single 1500"));
    }

    /// <summary>
    /// Starts each coroutine on the manager and runs scene frames before starting the next, so the
    /// routines run one after another.
    /// </summary>
    private static void Run(params Func<System.Collections.IEnumerator>[] routines)
    {
        foreach (var routine in routines)
        {
            Manager.StartCoroutine(routine());
            Scene.RunFrames();
        }
    }
}
