using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The local save, in PlayerPrefs.
/// </summary>
public static class SaveManager
{
    // Set when the save on the GameSparks server is older than the local one.
    public static bool GamesparkIsOutOfDate;

    public static void SavePlayerDetails(PlayerDetails details)
    {
        SaveDisplayName(details.DisplayName);
        SaveUserName(details.UserName);
        savePlayerID(details.PlayerID);
        SavePassword(details.OnlinePassword);
    }

    public static void SaveDisplayName(string displayName)
    {
        PlayerPrefs.SetString("DisplayName", displayName);
    }

    public static void SaveUserName(string userName)
    {
        PlayerPrefs.SetString("UserName", userName);
    }

    public static void savePlayerID(string playerID)
    {
        PlayerPrefs.SetString("PlayerID", playerID);
    }

    public static void SavePassword(string password)
    {
        PlayerPrefs.SetString("Password", password);
    }

    public static void SaveEloScore(int eloScore)
    {
        PlayerPrefs.SetInt("EloScore", eloScore);
    }

    public static void SaveCredits(int credits)
    {
        PlayerPrefs.SetInt("Credits", credits);
    }

    /// <summary>
    /// The virtual goods the account owns: each good's short code and count.
    /// </summary>
    public static void SaveVirtualsGoods(Dictionary<string, object> virtualGoods)
    {
        PlayerPrefs.SetString("VirtualGoods", JsonSerializer.Serialize(virtualGoods));
    }

    public static string GetDisplayName()
    {
        return PlayerPrefs.GetString("DisplayName");
    }

    public static string GetPlayerID()
    {
        return PlayerPrefs.GetString("PlayerID");
    }

    /// <summary>
    /// Writes the save and stamps it with the time it was made.
    /// </summary>
    public static void SaveAll()
    {
        PlayerPrefs.SetString("SaveDate", DateTime.Now.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Compares the local save's time stamp with the server's (as GamesparksManager.SetTimeStamp
    /// writes it): GamesparkIsOutOfDate when the local save is the newer.
    /// </summary>
    public static void CompareSaveVersions(string serverDate)
    {
        GamesparkIsOutOfDate = PlayerPrefs.HasKey("SaveDate") && DateTime.Parse(PlayerPrefs.GetString("SaveDate")) > DateTime.Parse(serverDate);
    }
}
