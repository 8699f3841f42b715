/*
 * Tests of the GameSparks connection check and the account flows, run on the scene that SceneTest
 * builds. Run executes command strings written as "Target.Member arguments", Output gives the text
 * those commands write, including the JSON of the requests they send, and Get reads a scene value
 * by path. GameSparksServer calls such as SetAvailable, SetScriptData and SetAccount fix what the
 * server answers, so they must come before the command that reads that answer, also inside one Run
 * list. The asserts then read PlayerPrefs, SaveManager and the singletons' state.
 */
using System;
using GameSparks;
using UnityEngine;
using Xunit;

public class ConnectionAndAccountTests : SceneTest
{
    public ConnectionAndAccountTests() => Scene.Build();

    [Fact]
    public void TheConnectionCheckGoesOnWhileTheServerAnswers()
    {
        // With the server available, the check marks the manager online, and a save run afterwards
        // sends a SetTimeStamp event.
        Run("GamesparksManager.StartCheckConnection");
        Assert.True(Manager.IsOnline);
        Assert.Contains("\"eventKey\":\"SetTimeStamp\"", Output("GamesparksManager.SaveGameInfo"));

        // The same check is simply run again after the server goes away; that second pass must
        // turn IsOnline off and set HasBeenDisconnected.
        GameSparksServer.SetAvailable(false);
        Run("GamesparksManager.StartCheckConnection");

        Assert.False(Manager.IsOnline);
        Assert.True(GameSetupScript.Instance.HasBeenDisconnected);
    }

    [Fact]
    public void LosingTheConnectionOnTheOnlineMenuCleansTheLobbyAndGoesBackToTheMainMenu()
    {
        // The display name is saved first so the refreshed main menu can be seen showing "Ann".
        // The extra p2 entry must be removed again, leaving exactly one PlayerInfo.
        SaveManager.SaveDisplayName("Ann");
        GameSetupScript.Instance.PlayerInfos.Add(new PlayerInfo { PlayerID = "p2" });
        Run("GameSetupScript.PlayOnline true", "GamesparksClientControl.IsInAChallenge true", "GameSparksMessages.CurrentMatchID m1",
            "GameSparksServer.SetAvailable false", "GamesparksManager.StartCheckConnection");

        Assert.Null(GameSparksMessages.Instance.CurrentMatchID);
        Assert.Single(GameSetupScript.Instance.PlayerInfos);
        Assert.False(GamesparksClientControl.Instance.IsInAChallenge);
        Assert.Equal(false, Get("OnlineMenu.activeSelf"));
        Assert.Equal(true, Get("MainMenu.activeSelf"));
        Assert.Equal("Ann", Get("PlayerDetailsCanvas.text"));
        Assert.Equal(false, Get("LostConnectionPanel.activeSelf"));
    }

    [Fact]
    public void LosingTheConnectionInAnOnlineRaceShowsTheLostConnectionPanel()
    {
        // A race scene is loaded, the player details canvas is removed and online mode is on.
        // Losing the connection here shows the lost connection panel instead of returning to a
        // menu.
        Run("SceneManager.LoadScene Space_03", "Object.Destroy @PlayerDetailsCanvas", "GameSetupScript.OnlineMode true",
            "GameSparksServer.SetAvailable false", "GamesparksManager.StartCheckConnection");

        Assert.Equal(true, Get("LostConnectionPanel.activeSelf"));
        Assert.True(GameSetupScript.Instance.HasBeenDisconnected);
    }

    [Fact]
    public void RegisteringSavesThePlayerAndATakenUserNameIsRefused()
    {
        Run("GamesparksManager.RegisterPlayer Ann ann secret");
        string id = SaveManager.GetPlayerID();
        // Same user name "ann" with a new display name and password: the answer has errors, and
        // the player ID, display name and password of the first registration stay saved.
        Run("GamesparksManager.RegisterPlayer Bea ann other");

        Assert.True(Manager.Response.HasErrors);
        Assert.NotEmpty(id);
        Assert.Equal(id, SaveManager.GetPlayerID());
        Assert.Equal("Ann", SaveManager.GetDisplayName());
        Assert.Equal("secret", PlayerPrefs.GetString("Password"));
    }

    [Fact]
    public void AuthenticatingSavesTheDetailsOnlyWithTheRightPassword()
    {
        // DeleteAll clears what registration stored, so a PlayerID key can only come back from a
        // successful sign-in. The AuthenticationRequest answer carries GameVersion 1.5, which must
        // end up in OnlineVersionNumber.
        Run("GamesparksManager.RegisterPlayer Ann ann secret", "PlayerPrefs.DeleteAll",
            "GameSparksServer.SetScriptData AuthenticationRequest {\"GameVersion\":1.5}", "GamesparksManager.AuthenticatePlayer ann wrong");
        Assert.False(PlayerPrefs.HasKey("PlayerID"));

        Run("GamesparksManager.AuthenticatePlayer ann secret");

        Assert.Equal("Ann", SaveManager.GetDisplayName());
        Assert.Equal("ann", PlayerPrefs.GetString("UserName"));
        Assert.NotEmpty(SaveManager.GetPlayerID());
        Assert.Equal("secret", PlayerPrefs.GetString("Password"));
        Assert.Equal(1.5f, Manager.OnlineVersionNumber);
    }

    [Fact]
    public void SteamSignInRefreshesThePlayerDetailsOfANewPlayerOnly()
    {
        // The Steam identity is passed through the STEAM_PLAYER environment variable.
        Environment.SetEnvironmentVariable("STEAM_PLAYER", "Sam");
        Run("GamesparksManager.AuthenticateSteamPlayer");
        Assert.Equal("Sam", Get("PlayerDetailsCanvas.text"));

        // The canvas text is overwritten with "-" before signing in again. A returning player must
        // leave it at "-", while the saved display name stays "Sam".
        Run("PlayerDetailsCanvas.text -", "GamesparksManager.AuthenticateSteamPlayer");

        Assert.Equal("-", Get("PlayerDetailsCanvas.text"));
        Assert.Equal("Sam", SaveManager.GetDisplayName());
    }

    [Fact]
    public void PsnSignInRefreshesThePlayerDetailsOfANewPlayerOnly()
    {
        Environment.SetEnvironmentVariable("PSN_PLAYER", "Pia");
        Run("GamesparksManager.AuthenticatePS4Player");
        Assert.Equal("Pia", Get("PlayerDetailsCanvas.text"));
        string id = SaveManager.GetPlayerID();

        // The second PSN sign-in is for a known player: it keeps the canvas at "-" and the player
        // ID from the first sign-in, and still goes online.
        Run("PlayerDetailsCanvas.text -", "GamesparksManager.AuthenticatePS4Player");

        Assert.Equal("-", Get("PlayerDetailsCanvas.text"));
        Assert.Equal(id, SaveManager.GetPlayerID());
        Assert.True(Manager.IsOnline);
    }

    [Fact]
    public void ChangingTheAccountSavesItAndAWrongOldPasswordIsRefused()
    {
        // The three changes run in order. ChangePassword with a wrong old password must leave the
        // saved password at "secret".
        Run("GamesparksManager.RegisterPlayer Ann ann secret", "GamesparksManager.ChangeUserName anna",
            "GamesparksManager.ChangeDisplayName Anna", "GamesparksManager.ChangePassword wrong new");
        Assert.Equal("secret", PlayerPrefs.GetString("Password"));

        // With the right old password the change is saved. Signing in with the new user name and
        // password then succeeds.
        Run("GamesparksManager.ChangePassword secret new", "GamesparksManager.AuthenticatePlayer anna new");

        Assert.False(Manager.Response.HasErrors);
        Assert.Equal("anna", PlayerPrefs.GetString("UserName"));
        Assert.Equal("Anna", SaveManager.GetDisplayName());
        Assert.Equal("new", PlayerPrefs.GetString("Password"));
    }

    [Fact]
    public void APasswordResetSavesTheUserNameAndTheNewPassword()
    {
        // The reset request already saves the user name, before any new password is known.
        string output = Output("GamesparksManager.RequestPasswordReset ann");
        Assert.Contains("\"action\":\"passwordRecoveryRequest\"", output);
        Assert.Equal("ann", PlayerPrefs.GetString("UserName"));

        // The reset sends the new password and token in one resetPassword request and saves the
        // new password locally.
        output = Output("GamesparksManager.ResetPassword ann new t0k3n");

        Assert.Contains("{\"action\":\"resetPassword\",\"password\":\"new\",\"token\":\"t0k3n\"}", output);
        Assert.Equal("new", PlayerPrefs.GetString("Password"));
    }

    [Fact]
    public void AccountDetailsAreSavedOrTheFallbackValuesWhenTheyFail()
    {
        // Before any registration, GetAccountDetails leaves the fallbacks: EloScore 10000 and
        // Credits 1000.
        Run("GamesparksManager.GetAccountDetails");
        Assert.Equal(10000, PlayerPrefs.GetInt("EloScore"));
        Assert.Equal(1000, PlayerPrefs.GetInt("Credits"));

        // The SetAccount arguments are credits, Elo and country, as the asserts show: 250 credits,
        // 1400 Elo and country NO.
        Run("GamesparksManager.RegisterPlayer Ann ann secret", "GameSparksServer.SetAccount 250 1400 NO", "GamesparksManager.GetAccountDetails");

        Assert.Equal(1400, PlayerPrefs.GetInt("EloScore"));
        Assert.Equal(250, PlayerPrefs.GetInt("Credits"));
        Assert.Equal("NO", GameSetupScript.Instance.PlayerCountry);
        Assert.Equal("Ann", SaveManager.GetDisplayName());
    }

    [Fact]
    public void AddingCurrencyReloadsItAndSavesAndAddingNoneSendsNothing()
    {
        Run("GamesparksManager.RegisterPlayer Ann ann secret", "GameSparksServer.SetAccount 300 1000 NO");
        // Adding zero currency sends no request at all.
        Assert.Empty(Output("GamesparksManager.AddCurrency 0"));

        // After adding 50 to an account holding 300, Credits reads 300, not 350. The saved value
        // is the one the account reload returned, not a local sum, and SaveDate shows a save
        // followed.
        string output = Output("GamesparksManager.AddCurrency 50", "GamesparksManager.AddExperience 7");

        Assert.Contains("\"eventKey\":\"Add_Currency1\",\"Currency\":50", output);
        Assert.Contains("\"eventKey\":\"Add_Experience\",\"Experience\":7", output);
        Assert.Equal(300, PlayerPrefs.GetInt("Credits"));
        Assert.True(PlayerPrefs.HasKey("SaveDate"));
    }
}
