using System.Collections;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Prototype.NetworkLobby;
using UnityEngine;

/// <summary>
/// The players of the current challenge, in GameSetupScript.PlayerInfos ([0] the controlled
/// player) and on the lobby's player panels.
/// </summary>
public class GamesparksClientControl : MonoBehaviour
{
    public static GamesparksClientControl Instance;

    public bool IsInAChallenge;
    public bool ChallengeCreator;

    private string _challengerId = string.Empty;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Puts the challenge's participants (id, displayName) into PlayerInfos, each with the ship
    /// config at its index, and onto the panels. readyStates: not sent by the server's answers.
    /// </summary>
    public IEnumerator ResfrehPlayersVisual(List<GSData> participants, List<GSData> readyStates, List<GSData> shipConfigs, string challengerId)
    {
        List<PlayerInfo> players = GameSetupScript.Instance.PlayerInfos;
        for (int i = 0; i < participants.Count; i++)
        {
            string id = participants[i].GetString("id");
            PlayerInfo player = id == SaveManager.GetPlayerID() ? players[0] : players.Find(x => x.PlayerID == id);
            if (player == null)
            {
                player = new PlayerInfo();
                players.Add(player);
            }
            player.PlayerID = id;
            player.PlayerName = participants[i].GetString("displayName");
            player.ShipConfig = shipConfigs != null && i < shipConfigs.Count ? shipConfigs[i] : null;
        }
        _challengerId = challengerId;
        ShowPlayers(players.Count);
        yield return null;
    }

    public void RemovePlayerByID(string playerID)
    {
        GameSetupScript.Instance.PlayerInfos.RemoveAll(x => x.PlayerID == playerID);
        ShowPlayers(GameSetupScript.Instance.PlayerInfos.Count);
    }

    public void removeAllPlayersVisual()
    {
        RemoveOtherPlayers();
        ShowPlayers(0);
    }

    public void removeAllPlayersVisualExceptControlledPlayer()
    {
        RemoveOtherPlayers();
        ShowPlayers(1);
    }

    /// <summary>
    /// Whether every player but the controlled one is ready.
    /// </summary>
    public bool AreThePlayersReady()
    {
        return GameSetupScript.Instance.PlayerInfos.FindIndex(1, x => !x.IsReady) < 0;
    }

    /// <summary>
    /// Leaves the lobby as it is outside any challenge.
    /// </summary>
    public void CleanOnlineLobby()
    {
        IsInAChallenge = false;
        ChallengeCreator = false;
        removeAllPlayersVisualExceptControlledPlayer();
        GameSetupScript.Instance.PlayerInfos[0].IsReady = false;
        GameSetupScript.Instance.OnlineMode = false;
        LobbyMainMenu.Instance.InvitesIDList.Clear();
        GamesparksManager.Instance.CurrentChallengeID = string.Empty;
    }

    /// <summary>
    /// Begins the online match whose details the server sent.
    /// </summary>
    public void MatchDetailsRequestHandler(MatchDetailsResponse response)
    {
        GameSparksMessages.Instance.CurrentMatchID = response.MatchId;
        GameSetupScript.Instance.OnlineMode = true;
    }

    private void RemoveOtherPlayers()
    {
        GameSetupScript.Instance.PlayerInfos.RemoveRange(1, GameSetupScript.Instance.PlayerInfos.Count - 1);
        _challengerId = string.Empty;
    }

    // Shows the first count players on the panels, the host icon on the challenger's.
    private void ShowPlayers(int count)
    {
        List<PlayerInfo> players = GameSetupScript.Instance.PlayerInfos;
        List<LobbyPlayerPanel> panels = LobbyMainMenu.Instance.PlayerPanels;
        for (int i = 0; i < panels.Count; i++)
        {
            panels[i].gameObject.SetActive(i < count);
            panels[i].NameText.text = i < count ? players[i].PlayerName : string.Empty;
            panels[i].HostIcon.gameObject.SetActive(i < count && players[i].PlayerID == _challengerId);
        }
    }
}
