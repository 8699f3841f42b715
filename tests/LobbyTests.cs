/*
 * Tests of the online lobby: friends, invitations, joining, readiness, kicking and leaving
 * challenges. Each test starts from a built scene with Ann registered, whose player ID is
 * "player1" as the asserts show. GameSparksServer answers such as JoinAnswer must be set before
 * the command that reads them. The checks cover the events sent, read from Output, and the lobby
 * state in GameSetupScript, LobbyMainMenu and GamesparksClientControl.
 */
using System;
using System.Text.RegularExpressions;
using GameSparks;
using Prototype.NetworkLobby;
using UnityEngine;
using Xunit;

public class LobbyTests : SceneTest
{
    /// <summary>
    /// The join answer lists participants h1 (Hal), player1 (Ann) and p3 (Cy), with ship configs 2,
    /// 5 and 7 in the same order. The challenger is h1.
    /// </summary>
    private const string JoinAnswer = "GameSparksServer.SetScriptData JoinChallengeRequest {\"Participants\":[{\"id\":\"h1\",\"displayName\":\"Hal\"},"
        + "{\"id\":\"player1\",\"displayName\":\"Ann\"},{\"id\":\"p3\",\"displayName\":\"Cy\"}],\"ShipConfigs\":[{\"ShipNr\":2},{\"ShipNr\":5},{\"ShipNr\":7}],\"ChallengerId\":\"h1\"}";

    public LobbyTests()
    {
        Scene.Build();
        // FriendsConnected is static, so it is cleared for each test before friends are refreshed.
        LobbyMainMenu.FriendsConnected.Clear();
        Run("GamesparksManager.RegisterPlayer Ann ann secret");
    }

    private static GamesparksClientControl Lobby => GamesparksClientControl.Instance;

    [Fact]
    public void RefreshingFriendsListsOnlineOnesShowsThemAfterFiveSecondsAndDropsOfflineOnes()
    {
        // Only the online friend f1 is listed, and its panel is not shown yet.
        Run("GameSparksServer.SetFriend f1 Fay true", "GameSparksServer.SetFriend f2 Gus false", "GamesparksManager.RefreshFriendsList");
        var friend = Assert.Single(LobbyMainMenu.FriendsConnected);
        Assert.Equal(("f1", "Fay", false), (friend.PlayerID, friend.PlayerName, friend.DisplayPanel));

        // Backdating its time stamp by five seconds and storing the entry back makes the next
        // refresh show its panel.
        friend.TimeStamp = DateTime.Now.AddSeconds(-5);
        LobbyMainMenu.FriendsConnected[0] = friend;
        Run("GamesparksManager.RefreshFriendsList");
        Assert.True(LobbyMainMenu.FriendsConnected[0].DisplayPanel);

        // Once f1 goes offline it is dropped from the list. The raw friends list the server gives
        // is printed by TestFriendsList.
        Run("GameSparksServer.SetFriend f1 Fay false", "GamesparksManager.RefreshFriendsList");
        Assert.Empty(LobbyMainMenu.FriendsConnected);
        Assert.Contains("Gotten friendList: {\"friends\":[{\"id\":\"f2\"", Output("GamesparksManager.TestFriendsList"));
    }

    [Fact]
    public void InvitingCreatesMyChallengeOnceAndRecordsTheInvitedPlayers()
    {
        // Without the server no InviteFriends event goes out and no challenge is joined.
        GameSparksServer.SetAvailable(false);
        Assert.DoesNotContain("InviteFriends", Output("GamesparksManager.SendInvitationToFriend f1"));
        Assert.False(Lobby.IsInAChallenge);
        GameSparksServer.SetAvailable(true);

        string output = Output("GamesparksManager.SendInvitationToFriend f1", "GamesparksManager.SendInvitationToFriend f2");

        // Two invitations create only one challenge. The second invitation carries Ann as
        // challenger and that challenge's ID, and both invited IDs are kept in order.
        Assert.Single(Regex.Matches(output, "CreateChallengeRequest"));
        Assert.Contains($"\"eventKey\":\"InviteFriends\",\"Friend\":\"f2\",\"ChallengerName\":\"Ann\",\"ChallengeID\":\"{Manager.CurrentChallengeID}\"", output);
        Assert.Equal(new[] { "f1", "f2" }, LobbyMainMenu.Instance.InvitesIDList);
        Assert.True(Manager.DidICreateTheCurrentChallenge());
        Assert.True(Lobby.ChallengeCreator && Lobby.IsInAChallenge);
    }

    [Fact]
    public void AcceptingAChallengeFillsTheLobbyFromTheAnswer()
    {
        // In the lobby the local player comes first, then the others in answer order: player1, h1,
        // p3. Ship numbers follow their owners (5, 2, 7), and the host icon sits on index 1, where
        // h1 now is.
        Run(JoinAnswer, "GamesparksManager.AcceptChallengeRequest c9 h1");

        var players = GameSetupScript.Instance.PlayerInfos;
        Assert.Equal(new[] { "player1", "h1", "p3" }, players.ConvertAll(x => x.PlayerID));
        Assert.Equal(new[] { 5, 2, 7 }, players.ConvertAll(x => x.ShipConfig.GetInt("ShipNr").Value));
        Assert.Equal("Cy", Get("PlayerPanel2.text"));
        Assert.Equal(false, Get("HostIcon0.activeSelf"));
        Assert.Equal(true, Get("HostIcon1.activeSelf"));
        Assert.Equal(true, Get("ReadyPanelButton.activeSelf"));
        Assert.True(GameSetupScript.Instance.OnlineMode);
        Assert.True(Manager.isCurrentChallenge("c9"));
        Assert.False(Manager.DidICreateTheCurrentChallenge());

        float start = Time.time;
        // The third argument makes the accept wait: game time advances by at least 3 before c10
        // becomes the current challenge.
        Run("GamesparksManager.AcceptChallengeRequest c10 h1 3");
        Assert.True(Time.time - start >= 3);
        Assert.Equal("c10", Manager.CurrentChallengeID);
        Assert.Contains("\"eventKey\":\"DeclineInvite\",\"ChallengeID\":\"c5\",\"DeclinerID\":\"player1\",\"ChallengerID\":\"h2\"",
            Output("GamesparksManager.SendDeclineChallenge c5 h2"));
    }

    [Fact]
    public void ReadyForceStartAndStartBeginTheOnlineMatch()
    {
        Run(JoinAnswer, "GamesparksManager.AcceptChallengeRequest c9 h1");
        // Ann's ready state is sent with the current challenge c9 and isReady as the number 1.
        string output = Output("LobbyMainMenu.ChangePlayerState @GameSetupScript.PlayerInfos[0] true true");
        Assert.Contains("\"eventKey\":\"PlayerIsReady\",\"challengeID\":\"c9\",\"playerID\":\"player1\",\"isReady\":1", output);
        Assert.True(GameSetupScript.Instance.PlayerInfos[0].IsReady);

        // The StartRaceWithFriends answer must be set before the call that reads it. Its MatchID
        // "m42" becomes the current match, and QuitMatch clears it.
        Run("GamesparksManager.SendForceStartMessage", "GameSparksServer.SetScriptData StartRaceWithFriends {\"MatchID\":\"m42\"}",
            "GamesparksManager.StartRaceWithFriends");

        Assert.True(LobbyMainMenu.Instance.ForceStart && LobbyMainMenu.Instance.DisplayForceStart);
        Assert.Equal("m42", GameSparksMessages.Instance.CurrentMatchID);
        Run("GameSparksMessages.QuitMatch");
        Assert.Null(GameSparksMessages.Instance.CurrentMatchID);
    }

    [Fact]
    public void KickingAnotherShowsTheStartButtonOnlyWhenTheRestOfMyChallengeIsReady()
    {
        // The invitation makes Ann the creator of a challenge. p2 is ready and p3 is not.
        Run("GamesparksManager.SendInvitationToFriend f1");
        GameSetupScript.Instance.PlayerInfos.AddRange(new[] { new PlayerInfo { PlayerID = "p2", IsReady = true }, new PlayerInfo { PlayerID = "p3" } });

        // Kicking p3 leaves Ann and the ready p2, 2 entries, so the start button shows.
        Run("GamesparksManager.KickPlayer p3 " + Manager.CurrentChallengeID);
        Assert.Equal(2, GameSetupScript.Instance.PlayerInfos.Count);
        Assert.Equal(true, Get("StartRaceButton.activeSelf"));

        GameSetupScript.Instance.PlayerInfos.Add(new PlayerInfo { PlayerID = "p4" });
        // With the unready p4 added, kicking p2 leaves an unready player, and the button hides.
        Run("GamesparksManager.KickPlayer p2 " + Manager.CurrentChallengeID);
        Assert.Equal(false, Get("StartRaceButton.activeSelf"));
    }

    [Fact]
    public void KickingMyselfIsRefusedDuringAForcedStartUnlessOverwrittenThenClearsTheLobby()
    {
        Run(JoinAnswer, "GamesparksManager.AcceptChallengeRequest c9 h1", "GameSetupScript.PlayerInfos[0].IsReady true", "GamesparksManager.SendForceStartMessage");
        // During a forced start, kicking oneself sends no KickPlayer and keeps all 3 entries.
        Assert.DoesNotContain("KickPlayer", Output("GamesparksManager.KickPlayer player1 c9"));
        Assert.Equal(3, GameSetupScript.Instance.PlayerInfos.Count);

        // With the extra arguments "true false true" the kick goes through. The lobby shrinks to
        // one unready entry, and the player panel and race time panel hide.
        Run("GamesparksManager.KickPlayer player1 c9 true false true");

        Assert.False(Assert.Single(GameSetupScript.Instance.PlayerInfos).IsReady);
        Assert.Equal(false, Get("PlayerPanel0.activeSelf"));
        Assert.Equal(false, Get("RaceTimePanel.activeSelf"));
    }

    [Fact]
    public void LeavingMyChallengeWithdrawsItAndTellsEachInvitedPlayer()
    {
        Run("GamesparksManager.SendInvitationToFriend f1", "GamesparksManager.SendInvitationToFriend f2");
        string challenge = Manager.CurrentChallengeID;

        // Leaving one's own challenge sends a WithdrawChallenge event for each invited player, f2
        // among them. It clears the current challenge ID to an empty string and leaves challenge
        // and online mode.
        string output = Output("GamesparksManager.LeaveCurrentChallenge");

        Assert.Contains($"\"eventKey\":\"WithdrawChallenge\",\"ChallengeID\":\"{challenge}\",\"PlayerID\":\"f2\"", output);
        Assert.Contains($"answer: {{\"challengeInstanceId\":\"{challenge}\"}}", output);
        Assert.Equal(string.Empty, Manager.CurrentChallengeID);
        Assert.False(Lobby.IsInAChallenge || GameSetupScript.Instance.OnlineMode);
    }

    [Fact]
    public void LeavingAnothersChallengeTakesMeOutOfIt()
    {
        Run(JoinAnswer, "GamesparksManager.AcceptChallengeRequest c9 h1");

        // Leaving someone else's challenge sends a KickPlayer for oneself and leaves only the
        // local entry, its panel still shown.
        string output = Output("GamesparksManager.LeaveCurrentChallenge");

        Assert.Contains("\"eventKey\":\"KickPlayer\",\"ChallengeID\":\"c9\",\"PlayerID\":\"player1\"", output);
        Assert.Single(GameSetupScript.Instance.PlayerInfos);
        Assert.Equal(true, Get("PlayerPanel0.activeSelf"));
        Assert.Equal(string.Empty, Manager.CurrentChallengeID);
    }

    [Fact]
    public void QuittingTheGameInMyChallengeWithdrawsIt()
    {
        Run("GamesparksManager.SendInvitationToFriend f1");
        string challenge = Manager.CurrentChallengeID;
        // A second GamesparksManager object exists when the scene is destroyed. The challenge must
        // still be withdrawn with exactly one request.
        new GameObject("GamesparksManager").AddComponent<GamesparksManager>();
        Assert.True(Lobby.IsInAChallenge);

        string output = Output(Scene.Destroy);

        Assert.Single(Regex.Matches(output, $"\"kind\":\"WithdrawChallengeRequest\",\"challengeInstanceId\":\"{challenge}\""));
        Assert.Contains($"answer: {{\"challengeInstanceId\":\"{challenge}\"}}", output);
    }
}
