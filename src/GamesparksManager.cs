/*
 * Wraps the GameSparks client for a racing game. It signs players in by user name, Steam or PSN,
 * and keeps a connection heartbeat running. It runs friend challenges that act as online lobbies.
 * It also moves campaign progress, lap records, ship configuration, currency, items and
 * leaderboards between the server and local stores such as SaveManager, PlayerPrefs, CampaignData
 * and LevelDatabase. Nearly every call sends a request whose callback writes the shared Response
 * property; coroutine versions set it to null first and yield until a callback fills it, so such
 * calls must run one after another, as LoadGameInfo and SaveGameInfo do. Challenge state lives in
 * CurrentChallengeID and _createdChallenges, which together decide whether leaving a lobby
 * withdraws the challenge or kicks the local player from it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.Api;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using Prototype.NetworkLobby;
using System;
using GameSparks.Api.Messages;

/// <summary>
/// Scene-persistent singleton; Instance points at the first copy to wake, and the lobby, menu and
/// campaign singletons it reaches without null checks must exist whenever those branches run.
/// </summary>
public class GamesparksManager : MonoBehaviour {
	//-------------------PERSISTANT-----------------------
	public static GamesparksManager Instance;
	public static DateTime GSTimeStamp;

	/// <summary>
	/// Last Steam sign-in response, kept apart from Response, so coroutines waiting on Response
	/// never see the Steam result.
	/// </summary>
	public GSTypedResponse SteamAccountResponse;
	/// <summary>
	/// Challenge instance IDs this client created, filled by SendInvitationToFriend;
	/// DidICreateThisChallenge checks membership here to choose between withdrawing a challenge and
	/// kicking oneself from it.
	/// </summary>
	private List<string> _createdChallenges;
	/// <summary>
	/// GetEndpointUrl returns _endpointUrl only while this flag is true.
	/// </summary>
	private bool _endpointUrlSet = false;
	private string _endpointUrl = string.Empty;
	/// <summary>
	/// Value the server returns as "GameVersion" in script data at sign-in; 0 when that key is
	/// absent.
	/// </summary>
	public float OnlineVersionNumber;

	public bool XBOXLoginCompleted = false;
	public bool XBOXLoginSuccesfull = false;
	/// <summary>
	/// Handle of the first heartbeat coroutine; non-null means checking has started, and it is
	/// reset to null only after a failed check so StartCheckConnection can start again.
	/// </summary>
	private Coroutine _isCheckingConnection;
	/// <summary>
	/// Challenge the player is in or hosting; an empty string means none, and most challenge events
	/// send this value as their ChallengeID.
	/// </summary>
	public string CurrentChallengeID = string.Empty;
	public bool IsOnline { get; set; }
	public bool IsReadyToPlay { set; get; }

	/// <summary>
	/// Shared result slot for most requests: set to null before sending and assigned in the
	/// callback, so null means a request is still in flight.
	/// </summary>
	public GSTypedResponse Response
	{ get; private set; }
	/// <summary>
	/// Separate slot for GetAccountDetails so its wait is not ended by unrelated requests writing
	/// Response.
	/// </summary>
	public GSTypedResponse AccountResponse
	{ get; private set; }
	/// <summary>
	/// Separate slot for the heartbeat, reset to null at the start of each round in
	/// CheckConnection.
	/// </summary>
	public GSTypedResponse ConnectionResponse
	{ get; private set; }

	/// <summary>
	/// Set to true by LoadGameInfo before its steps run and cleared by a step that fails or finds a
	/// needed singleton missing.
	/// </summary>
	public bool LoadSucceded;
	//==========================================================================
	//==========================================================================


	void Awake()
	{
		// Any later copy destroys itself so only one manager survives scene loads.
		if( Instance == null )
		{
			Instance = this;
			DontDestroyOnLoad( gameObject );
		}
		else
		{
			Destroy( gameObject );
		}

		// The list is created on every copy, so the surviving singleton always has a non-null list
		// before any challenge call.
		_createdChallenges = new List<string>();
	}	

	void Update()
	{
	}

	void OnDestroy()
	{
		// Only the persistent singleton cleans up; destroyed duplicates return here.
		if( Instance != this )
		{
			return;
		}
		// If the player hosts the current challenge it is withdrawn first; clearing
		// CurrentChallengeID afterwards makes the following LeaveCurrentChallenge skip a second
		// withdraw and only reset lobby state.
		if( LobbyMainMenu.Instance.GameSparksClientControl.IsInAChallenge == true && DidICreateThisChallenge( CurrentChallengeID ) == true )
		{
			WithdrawChallenge();
			CurrentChallengeID = string.Empty;
		}
		LeaveCurrentChallenge();

	}
		


	public void StartCheckConnection()
	{
		// Guard so repeated calls start at most one heartbeat chain.
		if( _isCheckingConnection == null ) {
			_isCheckingConnection = StartCoroutine( CheckConnection() ); 
		}
	}


	/// <summary>
	/// Heartbeat: waits 2 seconds, sends a CheckConnection event, and on success starts a fresh
	/// copy of itself, giving one check about every 2 seconds plus the round-trip time while
	/// connected.
	/// </summary>
	private IEnumerator CheckConnection()
	{
		yield return new WaitForSeconds(2f);

		ConnectionResponse = null;
		new LogEventRequest().SetEventKey("CheckConnection").Send((response) => {
			ConnectionResponse = response;
			if (!response.HasErrors)
			{
				Debug.Log("Connected");
				IsOnline = true;
				// Each round starts the next instead of looping; _isCheckingConnection still holds
				// the first handle, which keeps StartCheckConnection from starting a second chain.
				StartCoroutine(CheckConnection());
			}
			else
			{
				Debug.LogError( response.Errors.JSON );
				Debug.LogError( "Has been disconnected" );
				IsOnline = false;

				// On failure the match is quit and the UI is taken back: in the menu, where
				// PlayerDetailsCanvas exists, the online lobby is cleaned and its back action run
				// if online play was chosen; otherwise, in an online game scene, the
				// lost-connection panel is shown.
				GameSparksMessages.Instance.QuitMatch();

				if( PlayerDetailsCanvas.Instance != null )
				{
					if( GameSetupScript.Instance.PlayOnline == true )
					{
						GamesparksClientControl.Instance.CleanOnlineLobby();
						MainMenuScreenBehaviour.Instance.OnlineBackPress();
					}
					StartCoroutine( PlayerDetailsCanvas.Instance.RefreshUI() );
				}
				else if (GameSetupScript.Instance != null && GameSetupScript.Instance.IsThisAGameScene() == true && GameSetupScript.Instance.OnlineMode == true)
				{
					MenuBehaviour.Instance.DisplayLostConnectionPanel ();
				}
				// Clearing the handle ends the chain and lets StartCheckConnection restart
				// checking later.
				_isCheckingConnection = null;
				GameSetupScript.Instance.HasBeenDisconnected = true;

			}
		});

		// Keeps this round alive until the callback arrives, so ConnectionResponse is non-null
		// when the coroutine finishes.
		yield return new WaitWhile(() => ConnectionResponse == null);
	}
		

	public void RegisterPlayer(string displayName, string userName, string password)
	{
		// Callers poll Response for completion; on success the display name, user name, password
		// and server user ID are saved together as PlayerDetails.
		Response = null;
		new RegistrationRequest()
			.SetDisplayName(displayName)
			.SetPassword(password)
			.SetUserName(userName)
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("Player Registered…");
					PlayerDetails details = new PlayerDetails ();
					details.DisplayName = response.DisplayName;
					details.UserName = userName;
					details.OnlinePassword = password;
					details.PlayerID = response.UserId;

					SaveManager.SavePlayerDetails (details);

				}
				else
				{
					Debug.Log("Error Registering Player…");
				}
			});
	}

	public void AuthenticateSteamPlayer()
	{
		
		Debug.Log ("SteamSessionToken requested");
		// Signs in with the session ticket from SteamManager, syncing the display name and not
		// linking to a player already signed in.
		new SteamConnectRequest ()
			.SetSessionTicket(SteamManager.Instance.GetSessionTicket())
			.SetSyncDisplayName(true)
				.SetDoNotLinkToCurrentPlayer(true)
			.Send((response) =>	{
				SteamAccountResponse = response;
				if (!response.HasErrors)
				{
					Debug.Log("Player Authenticated ON STEAM..." + response.DisplayName);
					PlayerDetails details = new PlayerDetails ();
					details.DisplayName = response.DisplayName;
					details.PlayerID = response.UserId;
					SaveManager.SavePlayerDetails (details);
					// Only brand-new players trigger a UI refresh, and only when the details
					// canvas exists.
					if (response.NewPlayer == true && PlayerDetailsCanvas.Instance != null) {
						StartCoroutine( PlayerDetailsCanvas.Instance.RefreshUI() );
					}
					// GetFloat returns a nullable value, so a missing GameVersion key gives 0.
					OnlineVersionNumber = response.ScriptData.GetFloat ("GameVersion") ?? 0f;

				}
				else
				{
					Debug.LogError("GamesparksAuthentication: Steam: " + response.Errors);
				}
			});
	}


	/// <summary>
	/// Syncs LobbyMainMenu.FriendsConnected with the server friend list: online friends not yet
	/// tracked are added with DisplayPanel false and the current time, tracked friends get
	/// DisplayPanel set once 5 seconds have passed since they were added, and tracked friends now
	/// offline are removed. Tracked friends missing from the server list are left untouched. The
	/// coroutine ends once the callback has run.
	/// </summary>
	public IEnumerator RefreshFriendsList()
	{
		GSTypedResponse localResponse = null;
		new ListGameFriendsRequest ().Send ((response) =>	{
			localResponse = response;

			if (!response.HasErrors)
			{
				foreach (var data in response.Friends) {
					
					// Lookup by player ID; -1 means the friend is not tracked yet.
					int index = LobbyMainMenu.FriendsConnected.FindIndex(x => x.PlayerID == data.Id);
					if( data.Online == true )
					{
						if( index >= 0 )
						{
							TimeSpan interval =  DateTime.Now.Subtract(LobbyMainMenu.FriendsConnected[index].TimeStamp);
							// Example: a friend added 6 seconds ago gives TotalSeconds 6, which is
							// at least 5, so the panel flag turns on; one added 3 seconds ago
							// stays hidden until a later refresh.
							if( interval.TotalSeconds >= 5 )
							{
								// The entry is copied out, changed and written back at the same
								// index rather than edited in place.
								var modifiedFriendInfo = LobbyMainMenu.FriendsConnected[index];
								modifiedFriendInfo.DisplayPanel = true;
								LobbyMainMenu.FriendsConnected[index] = modifiedFriendInfo;
							}
						}
						else
						{
							LobbyMainMenu.FriendsInfo newFriend = new LobbyMainMenu.FriendsInfo();
							newFriend.PlayerName = data.DisplayName;
							newFriend.PlayerID = data.Id;
							// TimeStamp is set only when the friend is first added and never
							// refreshed here, so the 5-second rule counts from that moment.
							newFriend.TimeStamp = DateTime.Now;
							newFriend.DisplayPanel = false;
							LobbyMainMenu.FriendsConnected.Add( newFriend );
						}
					}
					else
					{
						if( index >= 0 )
						{
							LobbyMainMenu.FriendsConnected.Remove( LobbyMainMenu.FriendsConnected[index] );
						}
					}
				}
			}
		});
		
		while (localResponse == null) {
			yield return null;
		}
	}


	/// <summary>
	/// Invites a friend into the player's challenge, creating one first when CurrentChallengeID is
	/// null or empty. Creation is awaited; later invites reuse the same challenge, so every friend
	/// receives the same ID. IsInAChallenge is set up front and reset only if creation fails.
	/// </summary>
	public IEnumerator SendInvitationToFriend( string playerID )
	{
		// The created challenge ends 30 minutes after this call.
		DateTime dateTime = DateTime.Now.AddMinutes (30);

		LobbyMainMenu.Instance.GameSparksClientControl.IsInAChallenge = true;
		if (CurrentChallengeID == null || CurrentChallengeID.Equals (string.Empty)) 
		{
			GSTypedResponse localResponse = null;
			new CreateChallengeRequest()
				.SetAccessType("PUBLIC")
				.SetChallengeShortCode("FriendsRequestChallenge")
				.SetMaxPlayers(8)
				.SetEndTime(dateTime)
				.Send((response) =>	{
				localResponse = response;

				if (!response.HasErrors)
				{
					CurrentChallengeID = response.ChallengeInstanceId;
					// Recording the ID here makes DidICreateThisChallenge return true later, so
					// leaving withdraws the challenge instead of kicking oneself.
					_createdChallenges.Add (response.ChallengeInstanceId);
					Debug.LogError ("Challenge instance ID : " + CurrentChallengeID);
					LobbyMainMenu.Instance.GameSparksClientControl.ChallengeCreator = true;
				}
			});
			while (localResponse == null) {
				yield return null;
			}
			if (localResponse.HasErrors) {
				Debug.LogError ("Challenge not created : " + localResponse.Errors.JSON);
				LobbyMainMenu.Instance.GameSparksClientControl.IsInAChallenge = false;
				yield break;
			}
		}

		Debug.LogError ("Challenge Friend ID : " + playerID );
		// The invite event is not awaited; the coroutine ends as soon as it is sent.
		new LogEventRequest().SetEventKey("InviteFriends")
			.SetEventAttribute("Friend", playerID)
			.SetEventAttribute("ChallengerName", SaveManager.GetDisplayName())
			.SetEventAttribute("ChallengeID", CurrentChallengeID)
			.Send((response) =>	{
			if (!response.HasErrors)
			{
				Debug.LogError( "User invited " );
				// WithdrawChallenge walks InvitesIDList to notify each invitee, so only friends
				// whose invite succeeded get notified.
				LobbyMainMenu.Instance.InvitesIDList.Add( playerID );
			}
			else
			{
				Debug.LogError( "User not invited " );
			}
		});
	}

	/// <summary>
	/// Joins another player's challenge, optionally after waitTime seconds. On success the lobby
	/// visuals are rebuilt from the "Participants" and "ShipConfigs" lists plus "ChallengerId" in
	/// script data, and the local player is marked as not the creator. CurrentChallengeID is set
	/// only then, so a failed join keeps the previous value.
	/// </summary>
	public IEnumerator AcceptChallengeRequest( string challengeID, string playerID, float waitTime = 0f )
	{
		if( waitTime > 0f )
		{
			yield return new WaitForSeconds( waitTime );
		}

		GSTypedResponse localResponse = null;
		new JoinChallengeRequest ().SetChallengeInstanceId (challengeID).Send ((response) => {
			localResponse = response;
			if (!response.HasErrors)
			{
				LobbyMainMenu.Instance.GameSparksClientControl.ChallengeCreator = false;

				GSData scriptData = response.ScriptData;
				LobbyMainMenu.Instance.GameSparksClientControl.removeAllPlayersVisualExceptControlledPlayer();
				StartCoroutine( LobbyMainMenu.Instance.GameSparksClientControl.ResfrehPlayersVisual ( scriptData.GetGSDataList ("Participants"), null, scriptData.GetGSDataList ("ShipConfigs"), scriptData.GetString ("ChallengerId")) );

				CurrentChallengeID = challengeID;

				// The host icon on the first player panel is hidden because this client joined
				// rather than created the challenge.
				LobbyMainMenu.Instance.PlayerPanels [0].HostIcon.gameObject.SetActive (false);
				LobbyMainMenu.Instance.ShowReadyPanelButton ();

				GameSetupScript.Instance.OnlineMode = true;
				Debug.LogError( "Challenge joined : " + response.Joined );

			}
			else
			{
				Debug.LogError( "Challenge NOT joined : " + response.Errors );
			}
		});
		while (localResponse == null) {
			yield return null;
		}
	}

	public void SendForceStartMessage()
	{
		// Force-starts the current challenge; on success ForceStart is set, which afterwards makes
		// KickPlayer skip kicks unless a caller overrides it.
		new LogEventRequest().SetEventKey("ForceStartRace")
			.SetEventAttribute( "ChallengeID", CurrentChallengeID )
			.SetEventAttribute( "ForceStart", 1 )
			.Send( (response) =>	{
				if (!response.HasErrors)
				{
					LobbyMainMenu.Instance.ForceStart = true;
					LobbyMainMenu.Instance.ShowRaceTimePanel();
					Debug.LogError( "ForceStart Message sended"  );
				}
				else
				{
					Debug.LogError( "ForceStart Message not sended"  );
				}
			});
	}

	public void StartRaceWithFriends()
	{
		// RankedRace is cleared before sending and again on success; the server's "MatchID" then
		// goes to SendMatchDetailRequest.
		GameSetupScript.Instance.RankedRace = false;
		new LogEventRequest().SetEventKey("StartRaceWithFriends")
			.SetEventAttribute( "ChallengeID", CurrentChallengeID )
			.Send( (response) =>	{
				if (!response.HasErrors)
				{
					SendMatchDetailRequest( response.ScriptData.GetString( "MatchID" ) );
					GameSetupScript.Instance.RankedRace = false;
				}
				else
				{
					Debug.LogError( "Race not started" );
				}
			});

	}


	public void SendMatchDetailRequest( string matchID )
	{
		// Realtime details are requested, and the whole successful response is handed to the
		// client control's MatchDetailsRequestHandler.
		new MatchDetailsRequest().SetMatchId( matchID ).SetRealtimeEnabled( true ).Send( ( response ) => {
			if( !response.HasErrors )
			{
				LobbyMainMenu.Instance.GameSparksClientControl.MatchDetailsRequestHandler( response );
			}
			else
			{
				Debug.LogError( "MatchDetail response : error" );
			}
		});
	}

	public void LeaveCurrentChallenge( bool removeControlledPlayerVisual = true, bool overwriteForceSTart = false )
	{
		// Leaves whatever challenge CurrentChallengeID names, the empty one included.
		LeaveChallenge( CurrentChallengeID, removeControlledPlayerVisual, overwriteForceSTart );
	}


	/// <summary>
	/// Lobby state is cleared first. Then, for a non-empty ID, the challenge is withdrawn if this
	/// client created it; otherwise the local player is kicked from it. CurrentChallengeID is
	/// cleared in both branches, whichever ID was passed in.
	/// </summary>
	public void LeaveChallenge( string ChallengeID, bool removeControlledPlayerVisual = true, bool overwriteForceSTart = false )
	{
		LobbyMainMenu.Instance.GameSparksClientControl.IsInAChallenge = false;


		LobbyMainMenu.Instance.RemoveChallenge (ChallengeID);
		if (!ChallengeID.Equals (string.Empty)) {
			if (DidICreateThisChallenge (ChallengeID) == true) {
				// The withdraw requests read CurrentChallengeID while being built, so clearing it
				// on the next line does not change what they send.
				WithdrawChallenge( true, removeControlledPlayerVisual );
				CurrentChallengeID = string.Empty;
			} else {
				// The self-kick keeps the controlled player's visual and reports the challenge as
				// not withdrawn. overwriteForceSTart is passed on, so a running force start can
				// still block it.
				KickPlayer (SaveManager.GetPlayerID (), ChallengeID, false, false, overwriteForceSTart);
				CurrentChallengeID = string.Empty;
			}
		}

		// The friends panel closes only when a force start is shown or running and the caller
		// asked to override it; in every other case nothing more happens.
		if ((LobbyMainMenu.Instance.ForceStart || LobbyMainMenu.Instance.DisplayForceStart) && overwriteForceSTart == false) {
			
		} else if (LobbyMainMenu.Instance.ForceStart || LobbyMainMenu.Instance.DisplayForceStart){
			if (overwriteForceSTart == true) {
				LobbyMainMenu.Instance.QuitFriendsPanel ();
			}
		}

	}

	/// <summary>
	/// True only for challenges created during this run, since _createdChallenges lives only in
	/// memory.
	/// </summary>
	public bool DidICreateTheCurrentChallenge()
	{
		return DidICreateThisChallenge( CurrentChallengeID );
	}

	private bool DidICreateThisChallenge( string ChallengeID )
	{
		return _createdChallenges.Contains( ChallengeID );
	}


	/// <summary>
	/// Asks the server to drop playerID from ChallengeID. While a force start is running or
	/// displayed the method returns without sending, unless OverwriteForceStart is true.
	/// </summary>
	public void KickPlayer( string playerID, string ChallengeID, bool removeControlledPlayerVisual = true, bool ChallengeWasWithdrawn = false, bool OverwriteForceStart = false )
	{
		if( ( LobbyMainMenu.Instance.ForceStart || LobbyMainMenu.Instance.DisplayForceStart ) == true )
		{
			if( OverwriteForceStart == false )
			{
				return;
			}
		}
			
		Debug.LogError (" kickplayer playerID :" + playerID);
		new LogEventRequest().SetEventKey("KickPlayer")
			.SetEventAttribute( "ChallengeID", ChallengeID )
			.SetEventAttribute( "PlayerID", playerID )
			.SetEventAttribute( "ChallengeWasWithdrawn", ChallengeWasWithdrawn ? 1: 0 )
			.Send( (response) =>	{
				if (!response.HasErrors)
				{
					// Kicking someone else removes just that player and re-evaluates the
					// start-race button, which is shown only if everyone left is ready and this
					// client created the current challenge.
					if( playerID != SaveManager.GetPlayerID() )
					{
						LobbyMainMenu.Instance.GameSparksClientControl.RemovePlayerByID( playerID );
						if( LobbyMainMenu.Instance.GameSparksClientControl.AreThePlayersReady() && DidICreateThisChallenge( CurrentChallengeID ) == true )
						{
							LobbyMainMenu.Instance.DisplayStartRaceButton();
						}
						else
						{
							LobbyMainMenu.Instance.HideStartRaceButton();
						}
					}
					else if( removeControlledPlayerVisual )
					{
						LobbyMainMenu.Instance.GameSparksClientControl.removeAllPlayersVisual();

					}
					else
					{
						LobbyMainMenu.Instance.GameSparksClientControl.removeAllPlayersVisualExceptControlledPlayer();

					}
					// With one PlayerInfos entry left, the local player is alone: navigation and
					// that player's state are reset, and any race time panel from a force start is
					// hidden.
					if( GameSetupScript.Instance.PlayerInfos.Count == 1 )
					{
						LobbyMainMenu.Instance.ResetBackNavigation();
						LobbyMainMenu.Instance.ChangePlayerState( GameSetupScript.Instance.PlayerInfos[0], false, false );
						if (LobbyMainMenu.Instance.ForceStart || LobbyMainMenu.Instance.DisplayForceStart){
							LobbyMainMenu.Instance.HideRaceTimePanel ();
						}
					}
					
				}
				else
				{
					Debug.LogError( "Player not kicked from challenge: " + response.Errors.JSON );
				}
			});
	}
	public void PlayerIsReady( string playerID, bool isReady )
	{
		// Reports this player's ready state for the current challenge as 1 or 0; a success needs
		// no local change.
		new LogEventRequest().SetEventKey("PlayerIsReady")
			.SetEventAttribute( "challengeID", CurrentChallengeID )
			.SetEventAttribute( "playerID", playerID )
			.SetEventAttribute( "isReady",  isReady ? 1 : 0 )
			.Send( (response) =>	{
				if (!response.HasErrors)
				{
				}
				else
				{
					Debug.LogError( "Error : Player not set" );
				}
			});
	}

	/// <summary>
	/// Withdraws the current challenge. It first sends a WithdrawChallenge event for every ID in
	/// InvitesIDList without waiting for replies, then a WithdrawChallengeRequest whose callback
	/// optionally cleans the lobby. Every request reads CurrentChallengeID while being built, so
	/// callers may clear it as soon as this returns.
	/// </summary>
	public void WithdrawChallenge( bool CleanLobby = true, bool removeControlledPlayerVisual = true )
	{
		for( int i = 0; i < LobbyMainMenu.Instance.InvitesIDList.Count; i++ )
		{
			new LogEventRequest().SetEventKey("WithdrawChallenge")
				.SetEventAttribute( "ChallengeID", CurrentChallengeID )
				.SetEventAttribute( "PlayerID", LobbyMainMenu.Instance.InvitesIDList[i] )
				.Send( (response) =>	{
					
				});
		}
		new WithdrawChallengeRequest ().SetChallengeInstanceId (CurrentChallengeID).Send ((response) => {
			// With CleanLobby the lobby visuals are removed, the first PlayerInfos entry, if any,
			// is reset and online mode is switched off.
			if (CleanLobby) {
				if( removeControlledPlayerVisual )
				{
					LobbyMainMenu.Instance.GameSparksClientControl.removeAllPlayersVisual();

				}
				else
				{
					LobbyMainMenu.Instance.GameSparksClientControl.removeAllPlayersVisualExceptControlledPlayer();

				}
				if( GameSetupScript.Instance.PlayerInfos != null && GameSetupScript.Instance.PlayerInfos.Count > 0 )
				{
					LobbyMainMenu.Instance.ChangePlayerState(GameSetupScript.Instance.PlayerInfos [0], false, false);
				}
				GameSetupScript.Instance.OnlineMode = false;
			}
			// ForceStart is cleared once the withdraw reply arrives, whether or not it had errors,
			// after hiding the race time panel a force start showed.
			if (LobbyMainMenu.Instance.ForceStart)
			{
				LobbyMainMenu.Instance.HideRaceTimePanel();
			}
			LobbyMainMenu.Instance.ForceStart = false;
		});
	}

	public void SendDeclineChallenge( string ChallengeID, string ChallenegerID )
	{
		// Fire-and-forget decline whose reply is ignored; the decliner is the saved local player
		// ID.
		new LogEventRequest().SetEventKey("DeclineInvite")
			.SetEventAttribute( "ChallengeID", ChallengeID )
			.SetEventAttribute( "DeclinerID", SaveManager.GetPlayerID() )
			.SetEventAttribute( "ChallengerID", ChallenegerID )
			.Send( (response) => {
			});
	}

	public bool isCurrentChallenge( string ChallengeId )
	{
		// Plain string comparison, so an empty argument matches when no challenge is set.
		return CurrentChallengeID.Equals (ChallengeId);
	}

	public void AuthenticatePlayer(string userName, string password)
	{
		// On success the display name, user name, server user ID, password and GameVersion are
		// saved; on failure only Response is set for the polling caller.
		Response = null;
		new AuthenticationRequest()
			.SetUserName(userName)
			.SetPassword(password)
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("Player Authenticated...");
					SaveManager.SaveDisplayName( response.DisplayName );
					SaveManager.SaveUserName (userName);
					SaveManager.savePlayerID( response.UserId );
					SaveManager.SavePassword (password);
					OnlineVersionNumber = response.ScriptData.GetFloat ("GameVersion") ?? 0f;
				}
				else
				{
					Debug.Log("Error Authenticating Player...");
				}
			});
	}

	/// <summary>
	/// Signs in through PSN with the auth code from PS4Manager and yields until the callback runs.
	/// Only success sets IsOnline and saves PlayerDetails; a failed reply just ends the wait.
	/// </summary>
	public IEnumerator AuthenticatePS4Player()
	{
		GSTypedResponse localResponse = null;
		new PSNConnectRequest()
			.SetAuthorizationCode( PS4Manager.Instance.AuthCode )
			.Send( ( response ) => {
				Debug.Log( "PSNConnectRequest" );
				Debug.Log( "errors ? " + response.HasErrors );
				Debug.Log( "response.UserId "+ response.UserId );
				Debug.Log( "response.DisplayName"+ response.DisplayName );
				Debug.Log( "response.NewPlayer " + response.NewPlayer );
				
				localResponse = response;
				if(!response.HasErrors){
					Debug.Log("gs login success! " + response.DisplayName);
					IsOnline = true;

					PlayerDetails details = new PlayerDetails ();
					details.DisplayName = response.DisplayName;
					details.PlayerID = response.UserId;

					if (response.NewPlayer == true && PlayerDetailsCanvas.Instance != null) {
						StartCoroutine (PlayerDetailsCanvas.Instance.RefreshUI ());
					}
					SaveManager.SavePlayerDetails (details);
					OnlineVersionNumber = response.ScriptData.GetFloat ("GameVersion") ?? 0f;
				}
			});
		
		while (localResponse == null) {
			yield return null;
		}
	}


	public bool isXboxEndPointSet()
	{
		return _endpointUrlSet;
	}
	public string GetEndpointUrl()
	{
		// Gives the literal "NOTSET" while the endpoint flag is false.
		if( _endpointUrlSet )
		{
			return _endpointUrl;
		}
		return "NOTSET";
	}

	public void ChangeUserName(string userName)
	{
		// The local saved user name changes only after the server accepts it.
		Response = null;
		new ChangeUserDetailsRequest()
			.SetUserName(userName)
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("Username Changed...");
					SaveManager.SaveUserName(userName);
				}
				else
				{
					Debug.Log("Error changing username...");
				}
			});
	}
	public void ChangeDisplayName(string displayName)
	{
		// The display name is saved locally only after the server accepts it.
		Response = null;
		new ChangeUserDetailsRequest()
			.SetDisplayName(displayName)
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("Displayname changed...");
					SaveManager.SaveDisplayName(displayName);
				}
				else
				{
					Debug.Log("Error changing displayname...");
				}
			});
	}

	public void ChangePassword(string oldPas, string newPas)
	{
		// The server needs the old password; only the new one is saved locally, and only on
		// success.
		Response = null;
		new ChangeUserDetailsRequest()
			.SetOldPassword(oldPas)
			.SetNewPassword(newPas)
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("Password changed...");
					SaveManager.SavePassword(newPas);
				}
				else
				{
					Debug.Log("Error changing password...");
				}
			});
	}


	/// <summary>
	/// Reads account details without durable queueing and waits on AccountResponse. Currency6 is
	/// saved as the Elo score and Currency1 as credits, both cast to int, and the location's
	/// country goes to GameSetupScript. On error fixed default Elo and credit values are saved
	/// instead.
	/// </summary>
	public IEnumerator GetAccountDetails()
	{
		Debug.LogError ("GetAccountDetails auth " + GS.Authenticated);
		AccountResponse = null;
		new AccountDetailsRequest()
			.SetDurable(false)
			.Send((response) => {
				AccountResponse = response;
				if (!response.HasErrors)
				{
					Debug.Log("Account Details Found..." + response.DisplayName);
					SaveManager.SaveDisplayName(response.DisplayName);
					SaveManager.SaveEloScore( (int) response.Currency6.Value );
					SaveManager.SaveCredits( (int) response.Currency1.Value );
					GameSetupScript.Instance.PlayerCountry = response.Location.Country;
				}
				else
				{
					SaveManager.SaveEloScore( 10000 );
					SaveManager.SaveCredits(1000);
					Debug.LogWarning("No account details found!");
				}
			});

		while( AccountResponse == null )
		{
			yield return null;
		}
	}

	public IEnumerator GetCurrency()
	{
		// Refreshes credits and Elo from the account, then calls SaveManager.SaveAll. The wait
		// reads Instance.Response, which is this object's Response on the singleton.
		Response = null;
		new AccountDetailsRequest()
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("Currency Found...");
					SaveManager.SaveCredits((int)response.Currency1);
					SaveManager.SaveEloScore((int)response.Currency6);
					
					SaveManager.SaveAll();
				}
				else
				{
					Debug.LogWarning("No currency found!");
				}
			});

		yield return new WaitWhile(() => (Instance.Response == null));
	}


	public void RequestPasswordReset(string userName)
	{
		// The reset step rides on an authentication request: an empty password plus an "action"
		// entry in script data naming the step.
		Response = null;
		GSRequestData data = new GSRequestData();
		data.AddString("action", "passwordRecoveryRequest");
		new AuthenticationRequest()
			.SetUserName(userName)
			.SetPassword(string.Empty)
			.SetScriptData(data)
			.Send((response) => {
				Response = response;
				if (response.HasErrors)
				{
					Debug.Log("Mailing user token...");
					SaveManager.SaveUserName(userName);
				}
			});
	}

	public void ResetPassword(string userName, string password, string token)
	{
		Response = null;
		// Script data carries the action name, the new password and the token, with an empty
		// password on the request itself.
		GSRequestData data = new GSRequestData();
		data.AddString("action", "resetPassword");
		data.AddString("password", password);
		data.AddString("token", token);
		new AuthenticationRequest()
			.SetUserName(userName)
			.SetPassword(string.Empty)
			.SetScriptData(data)
			.Send((response) => {
				Response = response;
				if (response.HasErrors)
				{
					Debug.Log("Reseting Password...");
					SaveManager.SaveUserName(userName);
					SaveManager.SavePassword(password);
				}
			});
	}

	public IEnumerator GetShipConfig()
	{
		// Pulls the "ShipConfig" object and copies each field into PlayerPrefs. A missing key
		// rewrites the current PlayerPrefs value, which is 0 if it was never stored; for example,
		// a config without DecalNr leaves DecalNr as it was.
		Response = null;
		new LogEventRequest()
			.SetEventKey("Get_ShipConfig")
			.Send((response) => {
				
				Response = response;

				if (!response.HasErrors)
				{
					Debug.Log("Ship config loaded from GameSparks...");
					GSData cloudConfig = response.ScriptData.GetGSData("ShipConfig");

					if (cloudConfig != null)
					{
						PlayerPrefs.SetInt("ShipNr", cloudConfig.GetInt("ShipNr") ?? PlayerPrefs.GetInt("ShipNr"));
						PlayerPrefs.SetInt("WingNr", cloudConfig.GetInt("WingNr") ?? PlayerPrefs.GetInt("WingNr"));
						PlayerPrefs.SetInt("TransNr", cloudConfig.GetInt("TransNr") ?? PlayerPrefs.GetInt("TransNr"));
						PlayerPrefs.SetInt("PlatingNr", cloudConfig.GetInt("PlatingNr") ?? PlayerPrefs.GetInt("PlatingNr"));
						PlayerPrefs.SetInt("SkinNr", cloudConfig.GetInt("SkinNr") ?? PlayerPrefs.GetInt("SkinNr"));
						PlayerPrefs.SetInt("PrimColorNr", cloudConfig.GetInt("PrimColorNr") ?? PlayerPrefs.GetInt("PrimColorNr"));
						PlayerPrefs.SetInt("SecColorNr", cloudConfig.GetInt("SecColorNr") ?? PlayerPrefs.GetInt("SecColorNr"));
						PlayerPrefs.SetInt("DecalNr", cloudConfig.GetInt("DecalNr") ?? PlayerPrefs.GetInt("DecalNr"));
						PlayerPrefs.SetInt("DisolveNr", cloudConfig.GetInt("DisolveNr") ?? PlayerPrefs.GetInt("DisolveNr"));
						PlayerPrefs.SetInt("GlowEdgeNr", cloudConfig.GetInt("GlowEdgeNr") ?? PlayerPrefs.GetInt("GlowEdgeNr"));
					}
				}
				else
				{
					Debug.Log("Something went wrong loading the ship configuration!");
				}
			});

		while (Response == null )
		{
			yield return null;
		}
	}

	public void SetShipConfig(string config) 
	{
		// Sends the configuration as one string attribute; its format is up to the caller.
		Response = null;
		new LogEventRequest()
			.SetEventKey("Set_ShipConfig")
			.SetEventAttribute("Config", config)
			.Send((response) => {
				Response = response;

				if (!response.HasErrors)
				{
					Debug.Log("Ship config saved to GameSparks...");
					Debug.Log(Response.JSONString);
				}
				else
				{
					Debug.Log("Something went wrong saving the ship configuration!");
				}
			});
	}

	public void AddCurrency(int amount)
	{
		// Zero skips the request entirely. On success GetCurrency runs to pull the new balance,
		// and it resets Response to null again, so a caller polling Response sees it cleared a
		// second time.
		if( amount == 0 )
			return;

		Response = null;
		new LogEventRequest()
			.SetEventKey("Add_Currency1")
			.SetEventAttribute("Currency", amount)
			.Send((response) => {
				Response = response;

				if (!response.HasErrors)
				{
					Debug.Log("Currency Added...");
					StartCoroutine( GetCurrency() );
				}
				else
				{
					Debug.LogWarning("Something went wrong adding currency!");
				}
			});
	}

	public void AddExperience(int amount)
	{
		// The amount is sent as given, zero or negative included.
		Response = null;
		new LogEventRequest()
			.SetEventKey("Add_Experience")
			.SetEventAttribute("Experience", amount)
			.Send((response) => {
				Response = response;

				if (!response.HasErrors)
				{
					Debug.Log("Experience Added...");
				}
				else
				{
					Debug.LogWarning("Something went wrong adding experience!");
				}
			});
	}

	public void ItemUnlock(string code)
	{
		Response = null;
		new LogEventRequest().SetEventKey("Unlock_Item").SetEventAttribute("Code", code).Send((response) => {
			Response = response;

			if (!response.HasErrors)
			{
				Debug.Log("item unlocked...");
			}
			else
			{
				Debug.Log("Unable to Unlock...");
			}
		});
	}


	public void BuyItem(string item)
	{
		Response = null;		
		// Buys one unit with currency type 1; a successful purchase stamps the save time through
		// SetTimeStamp.
		new BuyVirtualGoodsRequest().SetCurrencyType(1).SetQuantity(1).SetShortCode(item).Send((response) => {
			Response = response;

			if (!response.HasErrors)
			{
				SetTimeStamp ();
				Debug.Log("item buy...");
			}
			else
			{
				Debug.Log("Unable to buy item..."+ response.Errors.JSON);
			}
		});
	}

	public void SetTimeStamp()
	{
		// Local time plus 2 minutes, later turned to text with DateTime.ToString in the current
		// culture; a call at 14:00 stores a string for 14:02. CheckTimeStamps reads a "Date"
		// string back for SaveManager.CompareSaveVersions.
		DateTime date = DateTime.SpecifyKind(DateTime.Now.AddMinutes (2), DateTimeKind.Local);


		// Resetting Response here matters when this runs inside another request's callback, as in
		// the record savers: a coroutine waiting on Response keeps waiting until the stamp reply
		// arrives.
		Response = null;
		new LogEventRequest().SetEventKey("SetTimeStamp").SetEventAttribute ("Date", date.ToString()).Send((response) => {
			Response = response;

			if (!response.HasErrors)
			{
				Debug.Log("TimeStamp has been set");
			}
			else
			{
				Debug.LogError( response.Errors );
			}
		});
	}

	/// <summary>
	/// Pulls all saved game data in a fixed order, each step finishing before the next because they
	/// share Response: player, campaign, world and personal records, hangar items, ship config,
	/// match settings, then every cup and bot by index. LoadSucceded stays true only if no step
	/// clears it. The record loaders clear it only when LevelDatabase is missing, and the hangar,
	/// ship config and match steps never do.
	/// </summary>
	public IEnumerator LoadGameInfo()
	{
		LoadSucceded = true;
		yield return StartCoroutine( LoadPlayer() );
		yield return StartCoroutine( LoadCampaign() );
		yield return StartCoroutine( LoadWolrdRecord() );
		yield return StartCoroutine( LoadPersonnalRecord() );
		yield return StartCoroutine( LoadHangarItem() );
		yield return StartCoroutine( GetShipConfig() );
		yield return StartCoroutine( GetMatchGlobalInfo() );

		for( int i = 0; i < CampaignData.Instance.CampaignCups.Count; i++ )
		{
			yield return StartCoroutine( LoadCup(i) );
		}
		for( int i = 0; i < CampaignData.Instance.CampaignBots.Count; i++ )
		{
			yield return StartCoroutine( LoadBot(i) );
		}

	}

	/// <summary>
	/// Runs only when LobbyMainMenu exists; otherwise it finishes at once. FindMatchTime falls back
	/// to 10 when the key is absent.
	/// </summary>
	public IEnumerator GetMatchGlobalInfo()
	{
		if( LobbyMainMenu.Instance != null )
		{
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Get_Match_Global_Info" )
				.Send( (response ) => {
				Response = response;
				
				if( !response.HasErrors )
				{
					GSData globalInfo = response.ScriptData.GetGSData( "MatchGlobalInfo" );
					if( globalInfo != null )
					{
						GameSetupScript.Instance.setFindMatchTime( globalInfo.GetInt( "FindMatchTime" ) ?? 10 );
					}
				}
			});
			while( Response == null )
			{
				yield return null;
			}
		}
	}

	public IEnumerator LoadCampaign()
	{
		if( CampaignManager.Instance != null )
		{
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Get_Campaign" )
				.Send( (response ) => {

				Response = response;
				
				if( !response.HasErrors )
				{
					GSData data = response.ScriptData.GetGSData( "Campaign" );
					if( data != null )
					{

						// Picks the CampaignData cup whose CupName equals "Current_Cup"; a missing
						// name becomes an empty string, which is also what SaveCampaign sends when
						// no cup is set.
						CampaignManager.Instance.SetCurrentCup( CampaignData.Instance.CampaignCups.Find( x => x.CupName == ( data.GetString( "Current_Cup" ) ?? string.Empty )) );
					}
				}
				else
				{
					Debug.Log("Unable to load campaign info...");
					LoadSucceded = false;
				}
			});
			while( Response == null )
			{
				yield return null;
			}
		}
		else
		{
			LoadSucceded = false;
			yield return null;
		}
	}

	private IEnumerator LoadPlayer()
	{
		if( CampaignManager.Instance != null )
		{
			// The Player object is read before sending and filled in the callback; missing fields
			// become an empty name and a zero position and score.
			CampaignContestant player = CampaignManager.Instance.Player;
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Get_Player" )
				.Send( (response ) => {

				Response = response;
				
				if( !response.HasErrors )
				{
					GSData data = response.ScriptData.GetGSData( "Player" );
					if( data != null )
					{
						player.Name = data.GetString( "Name" ) ?? string.Empty;
						player.Position = data.GetInt( "Position" ) ?? 0;
						player.Score = data.GetInt( "Score" ) ?? 0;
					}
				}
				else
				{
					Debug.Log("Unable to load player cup...");
					LoadSucceded = false;
				}
			});
			while( Response == null )
			{
				yield return null;
			}
		}
		else
		{
			LoadSucceded = false;
			yield return null;
		}
	}

	/// <summary>
	/// Loads one cup by its index in CampaignCups. The index is the server key, so cup order must
	/// match between SaveCup and LoadCup.
	/// </summary>
	private IEnumerator LoadCup( int index )
	{
		Response = null;
		if( CampaignData.Instance != null )
		{
			CampaignCup cup = CampaignData.Instance.CampaignCups[index];
			
			new LogEventRequest()
				.SetEventKey( "Get_Cup" )
				.SetEventAttribute( "Cup", index )
				.Send( (response) => {
				Response = response;
				
				if( !response.HasErrors )
				{
					GSData cupData = response.ScriptData.GetGSData( "Cup" );
					if( cupData != null )
					{
						cup.IsLocked = cupData.GetBoolean( "IsLocked" ) ?? false;
						cup.currentLevel = cupData.GetInt( "CurrentLevel" ) ?? 0;
					}
				}
				else
				{
					Debug.Log("Unable to load " + index + " cup...");
					LoadSucceded = false;
				}
			});
			while( Response == null )
			{
				yield return null;
			}
		}
		else
		{
			LoadSucceded = false;
			yield return null;
		}
	}

	/// <summary>
	/// Same pattern as LoadCup for bots; a missing name becomes "bot_" plus the index, for example
	/// "bot_3" for index 3.
	/// </summary>
	private IEnumerator LoadBot( int index )
	{
		Response = null;
		if( CampaignData.Instance != null )
		{
			CampaignBot bot = CampaignData.Instance.CampaignBots[index];
			
			new LogEventRequest()
				.SetEventKey( "Get_Bot" )
				.SetEventAttribute( "Bot", index )
				.Send( (response) => {
				Response = response;
				
				if( !response.HasErrors )
				{
					GSData botData = response.ScriptData.GetGSData( "Bot" );
					if( botData != null )
					{
						bot.Score = botData.GetInt( "Score" ) ?? 0;
						bot.Position = botData.GetInt( "Position" ) ?? 0;
						bot.Name = botData.GetString( "Name" ) ?? "bot_" + index;
					}
				}
				else
				{
					Debug.Log("Unable to load Bot " + index + " cup...");
					LoadSucceded = false;
				}
			});
			while( Response == null )
			{
				yield return null;
			}
		}
		else
		{
			LoadSucceded = false;
			yield return null;
		}
	}

	/// <summary>
	/// Fills WRRecord on each level for the first four RaceType values. The enum name is the key
	/// both in the response and in each level's dictionary. Race types absent from "Records" are
	/// skipped, and a level key absent inside a race type stores 0.
	/// </summary>
	private IEnumerator LoadWolrdRecord()
	{
		Response = null;
		if( LevelDatabase.Instance != null )
		{
			new LogEventRequest()
				.SetEventKey( "Get_World_Record" )
				.Send( ( response ) => {
					// The level list is read inside the callback, so it reflects LevelDatabase
					// when the reply arrives.
					List<LevelData> Levels = LevelDatabase.Instance.LevelDataList;
					Response = response;
					
					if( !response.HasErrors )
					{
					
						GSData records = response.ScriptData.GetGSData( "Records" );
						if( records != null )
						{
							for( int i = 0; i < 4; i++ )
							{
								string raceType = ((GameManager.RaceType)i).ToString();
								GSData typeRaceRecord = records.GetGSData( raceType );
								
								if( typeRaceRecord == null )
								{
									continue;
								}

								// Each track writes two entries: the plain key goes to the first
								// level with that build name, and the "_Reversed" key goes to the
								// first such level flagged IsReverseLevel.
								Levels.Find( x => x.BuildName == "Urban_01" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Urban_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_01"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Urban_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_02" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Urban_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_02"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Urban_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_03" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Urban_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_03"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Urban_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "Desert_01" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Desert_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_01"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Desert_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_02" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Desert_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_02"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Desert_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_03" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Desert_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_03"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Desert_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "Arctic_01" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_01"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_02" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_02"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_03" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_03"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "Space_01" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Space_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_01"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Space_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_02" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Space_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_02"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Space_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_03" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Space_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_03"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Space_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "DLC_01" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "DLC_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_01"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "DLC_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_02" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "DLC_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_02"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "DLC_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_03" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "DLC_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_03"  && x.IsReverseLevel ).WRRecord[raceType] = typeRaceRecord.GetFloat( "DLC_03_Reversed" ) ?? 0;
								
									// The tutorial has only a forward entry.
									Levels.Find( x => x.BuildName == "Tutorial" ).WRRecord[raceType] = typeRaceRecord.GetFloat( "Tutorial" ) ?? 0;
							}
						}
					}
					else
					{
						Debug.Log("Unable to World record ");
					}
				});

			while (Response == null) {
				yield return null;
			}
		}
		else
		{
			LoadSucceded = false;
			yield return null;
		}
	}

	/// <summary>
	/// Mirror of LoadWolrdRecord for personal bests, writing PBRecord instead of WRRecord under the
	/// same keys.
	/// </summary>
	private IEnumerator LoadPersonnalRecord()
	{
		Response = null;
		if( LevelDatabase.Instance != null )
		{
			new LogEventRequest()
				.SetEventKey( "Get_Personnal_Record" )
				.Send( (response) => {
					List<LevelData> Levels = LevelDatabase.Instance.LevelDataList;
					Response = response;

					if (!response.HasErrors)
					{
						GSData records = response.ScriptData.GetGSData( "Records" );
						if( records != null )
						{
							for( int i = 0; i < 4; i++)
							{
								string raceType = ((GameManager.RaceType)i).ToString();
								GSData typeRaceRecord = records.GetGSData( raceType );
								
								if( typeRaceRecord == null )
								{
									continue;
								}
								
								Levels.Find( x => x.BuildName == "Urban_01" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Urban_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_01"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Urban_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_02" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Urban_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_02"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Urban_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_03" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Urban_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Urban_03"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Urban_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "Desert_01" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Desert_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_01"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Desert_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_02" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Desert_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_02"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Desert_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_03" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Desert_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Desert_03"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Desert_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "Arctic_01" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_01"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_02" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_02"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_03" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Arctic_03"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Arctic_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "Space_01" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Space_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_01"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Space_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_02" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Space_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_02"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Space_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_03" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Space_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "Space_03"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Space_03_Reversed" ) ?? 0;
								
								Levels.Find( x => x.BuildName == "DLC_01" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "DLC_01" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_01"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "DLC_01_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_02" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "DLC_02" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_02"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "DLC_02_Reversed" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_03" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "DLC_03" ) ?? 0;
								Levels.Find( x => x.BuildName == "DLC_03"  && x.IsReverseLevel ).PBRecord[raceType] = typeRaceRecord.GetFloat( "DLC_03_Reversed" ) ?? 0;
								
									Levels.Find( x => x.BuildName == "Tutorial" ).PBRecord[raceType] = typeRaceRecord.GetFloat( "Tutorial" ) ?? 0;
							}
						}
					}
					else
					{
						Debug.Log("Unable to personnal record ");
					}
				});

			while (Response == null) {
				yield return null;
			}
		}
		else
		{
			LoadSucceded = false;
			yield return null;
		}
	}

	/// <summary>
	/// Unlocks hangar items the player owns. Each virtual good key in the account is matched
	/// against VirtualGoodName in the skin, ship, wing, trans and plating lists, in that order. The
	/// first match is made visible and unlocked, and continue stops the search there. The owned
	/// goods dictionary is then saved through SaveManager, but only when ItemDatabase has data.
	/// </summary>
	public IEnumerator LoadHangarItem()
	{
		Response = null;
		new AccountDetailsRequest()
			.Send((response) => {
				Response = response;
				
				if (!response.HasErrors)
				{
					ItemDatabaseData db = ItemDatabase.Instance.ItemData;
					if( db != null )
					{
						foreach (KeyValuePair<string, object> item in response.VirtualGoods.BaseData)
						{
							
							AntigravItem itemFound = db.SkinsList.Find(x => x.VirtualGoodName == item.Key);
							if (itemFound != null)
							{
								itemFound.IsInvisibleToPlayer = false;
								itemFound.locked = false;
								continue;
							}
							itemFound = db.ShipList.Find(x => x.VirtualGoodName == item.Key);
							if (itemFound != null)
							{
								itemFound.IsInvisibleToPlayer = false;
								itemFound.locked = false;
								continue;
							}
							itemFound = db.WingList.Find(x => x.VirtualGoodName == item.Key);
							if (itemFound != null)
							{
								itemFound.IsInvisibleToPlayer = false;
								itemFound.locked = false;
								continue;
							}
							itemFound = db.TransList.Find(x => x.VirtualGoodName == item.Key);
							if (itemFound != null)
							{
								itemFound.IsInvisibleToPlayer = false;
								itemFound.locked = false;
								continue;
							}
							itemFound = db.PlatingList.Find(x => x.VirtualGoodName == item.Key);
							if (itemFound != null)
							{
								itemFound.IsInvisibleToPlayer = false;
								itemFound.locked = false;
								continue;
							}
						}
						SaveManager.SaveVirtualsGoods( response.VirtualGoods.BaseData );
					}
				}
				else
				{
					Debug.Log("can't load hangar's items");
				}
			});

		while( Response == null )
		{
			yield return null;
		}
	}


	/// <summary>
	/// Reads the server time stamp; a null or empty "Date" flags the server data as out of date in
	/// SaveManager, otherwise the string goes to CompareSaveVersions.
	/// </summary>
	public IEnumerator CheckTimeStamps()
	{
		Response = null;
		new LogEventRequest()
			.SetEventKey("GetTimeStamp")
				.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					string date = response.ScriptData.GetString("Date");
					if( date == null || date == string.Empty )
					{
						Debug.LogError( "Date is empty" );
						SaveManager.GamesparkIsOutOfDate = true;
					}
					else
					{
						SaveManager.CompareSaveVersions( date );
					}	
				}
				else
				{
					Debug.LogError( response.Errors );
				}
			});

		while( Response == null )
		{
			yield return null;
		}
	}


	/// <summary>
	/// Sends the chosen name for a new account and waits for the reply; errors are only logged.
	/// </summary>
	public IEnumerator InitNewPlayer( string name )
	{
		Response = null;
		new LogEventRequest()
			.SetEventKey("InitNewAccount")
			.SetEventAttribute( "Name", name )
			.Send((response) => {
				Response = response;
				if( response.HasErrors )
				{
					Debug.Log( "Unable to init new player" );
				}
			});

		yield return new WaitWhile(() => Response == null );
	}

	/// <summary>
	/// Saves in the order player, campaign, cups, bots, each awaited, then stamps the time; the
	/// stamp itself is sent without waiting.
	/// </summary>
	public IEnumerator SaveGameInfo()
	{
		yield return StartCoroutine( SavePlayer() );
		yield return StartCoroutine( SaveCampaign() );

		for( int i = 0; i < CampaignData.Instance.CampaignCups.Count; i++ )
		{
			yield return StartCoroutine( SaveCup(i) );
		}
		for( int i = 0; i < CampaignData.Instance.CampaignBots.Count; i++ )
		{
			yield return StartCoroutine( SaveBot(i) );
		}
		SetTimeStamp ();
	}

	/// <summary>
	/// Appends up to 10 top entries from the leaderboard named by RaceType to the caller's list,
	/// which is not cleared first.
	/// </summary>
	public IEnumerator GetLeaderBoardTopPlayer(List<OnlineSummary.Info> _individualPanel, string RaceType)
	{
		Response = null;
		
		new LeaderboardDataRequest()
			.SetEntryCount(10)
			.SetLeaderboardShortCode(RaceType)
				.Send((response) => {
				Response = response;
					if (!response.HasErrors)
					{
					GSEnumerable<LeaderboardDataResponse._LeaderboardData> data = response.Data;
					foreach (LeaderboardDataResponse._LeaderboardData player in data) {
						OnlineSummary.Info info = new OnlineSummary.Info ();
						info.RankText = player.Rank.ToString();
						info.NameText = player.UserName;
						info.CountryText = player.Country;
						// The displayed score is the entry's "SCORER" value turned into text.
						info.EloText = player.GetNumberValue ("SCORER").ToString();
						// XUID comes from the entry's "XUID" field and falls back to the user ID
						// when that field is absent.
						info.XUID = player.GetStringValue ("XUID") ?? player.UserId;
						_individualPanel.Add (info);

					}
				}
				else
				{
					Debug.Log(response.Errors.ToString());
				}
				
			});
		
		yield return new WaitWhile(() => Response == null );
	}

	public IEnumerator GetLeaderBoardPlayerByRegion(List<OnlineSummary.Info> _individualPanel, string RaceType, string Country)
	{
		// The RaceType argument is replaced by a country leaderboard code: Country "FR" gives
		// "Single_Country.COUNTRY.FR". Nine entries around the player are requested and appended.
		RaceType = "Single_Country.COUNTRY." + Country;
		Response = null;
		new AroundMeLeaderboardRequest()
			.SetEntryCount(9)
			.SetLeaderboardShortCode(RaceType)
				.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					GSEnumerable<AroundMeLeaderboardResponse._LeaderboardData> data = response.Data;
					foreach (AroundMeLeaderboardResponse._LeaderboardData player in data) {
						OnlineSummary.Info info = new OnlineSummary.Info ();
						info.RankText = player.Rank.ToString();
						info.NameText = player.UserName;
						info.CountryText = player.Country;
						info.EloText = player.GetNumberValue ("SCORER").ToString();
						info.XUID = player.GetStringValue ("XUID") ?? player.UserId;
						_individualPanel.Add (info);
						// The count covers the whole list, so entries already in it count toward
						// the stop at 10.
						if( _individualPanel.Count == 10 )
						{
							break;
						}
					}
				}
				else
				{
					Debug.Log(response.Errors.ToString());
				}
				
			});
		
		yield return new WaitWhile(() => Response == null );
	}

	/// <summary>
	/// Same as GetLeaderBoardPlayerByRegion but uses the given short code unchanged.
	/// </summary>
	public IEnumerator GetLeaderBoard(List<OnlineSummary.Info> _individualPanel, string RaceType)
	{
		Response = null;
		Debug.Log (RaceType);
		new AroundMeLeaderboardRequest()
			.SetEntryCount(9)
			.SetLeaderboardShortCode(RaceType)
			.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					GSEnumerable<AroundMeLeaderboardResponse._LeaderboardData> data = response.Data;
					foreach (AroundMeLeaderboardResponse._LeaderboardData player in data) {
						OnlineSummary.Info info = new OnlineSummary.Info ();
						info.RankText = player.Rank.ToString();
						info.NameText = player.UserName;
						info.CountryText = player.Country;
						info.EloText = player.GetNumberValue ("SCORER").ToString();
						info.XUID = player.GetStringValue ("XUID") ?? player.UserId;
						_individualPanel.Add (info);	
						if( _individualPanel.Count == 10 )
						{
							break;
						}					
					}
				}
				else
				{
					Debug.Log(response.Errors.ToString());
				}
			});
		
		yield return new WaitWhile(() => Response == null );
	}
	public void SetEloValue(string Leaderboard, int value)
	{
		// Posts a score to the named leaderboard under "SCORER", the field the leaderboard readers
		// display.
		Response = null;
		new LogEventRequest()
			.SetEventKey("Set_Elo_Score")
			.SetEventAttribute("Leaderboard", Leaderboard)
			.SetEventAttribute("SCORER", value)
				.Send((response) => {
				Response = response;
				if (!response.HasErrors)
				{
					Debug.Log("elo has been set...");
				}
				else
				{
					Debug.Log("Unable to set the player's elo...");
				}
			});
	}

	[System.Serializable]
	private struct RegionFilter
	{
		public string country;
	}

	/// <summary>
	/// Pushes CampaignManager.Player's name, position and score; skipped when CampaignManager is
	/// missing.
	/// </summary>
	private IEnumerator SavePlayer()
	{
		if( CampaignManager.Instance != null )
		{
			CampaignContestant player = CampaignManager.Instance.Player;
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Set_Player" )
				.SetEventAttribute( "Name", player.Name )
				.SetEventAttribute( "Position", player.Position )
				.SetEventAttribute( "Score", player.Score )
				.Send( (response) => {
				Response = response;
				
				if( !response.HasErrors )
				{

				}
				else
				{
					Debug.Log("Unable to save player");
				}
			});

			yield return new WaitWhile(() => Response == null );
		}
		else
		{
			yield return null;
		}
	}

	/// <summary>
	/// IsLocked is sent as 1 or 0 through Convert.ToInt32, and the cup's index in CampaignCups is
	/// its key, matching LoadCup.
	/// </summary>
	private IEnumerator SaveCup( int index )
	{
		if( CampaignManager.Instance != null )
		{
			CampaignCup cup = CampaignData.Instance.CampaignCups[index];
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Set_Cup" )
				.SetEventAttribute( "Cup", index )
				.SetEventAttribute( "IsLocked", Convert.ToInt32( cup.IsLocked ) )
				.SetEventAttribute( "CurrentLevel", cup.currentLevel )
				.Send( (response) => {
					Response = response;
					
					if( !response.HasErrors )
					{
						
					}
					else
					{
						Debug.Log("Unable to save cup " + index);
					}
				});
			
			yield return new WaitWhile(() => Response == null );
		}
		else
		{
			yield return null;
		}
	}
	/// <summary>
	/// Writes the bot at this index under the same key LoadBot reads.
	/// </summary>
	private IEnumerator SaveBot( int index )
	{
		if( CampaignManager.Instance != null )
		{
			CampaignBot bot = CampaignData.Instance.CampaignBots[index];
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Set_Bot" )
				.SetEventAttribute( "Bot", index )
				.SetEventAttribute( "Score", bot.Score )
				.SetEventAttribute( "Position", bot.Position )
				.SetEventAttribute( "Name", bot.Name )
				.Send( (response) => {
					Response = response;
					
					if( !response.HasErrors )
					{
						
					}
					else
					{
						Debug.Log("Unable to save Bot " + index);
					}
				});
			
			yield return new WaitWhile(() => Response == null );
		}
		else
		{
			yield return null;
		}
	}

	/// <summary>
	/// Sends the current cup's name, or an empty string when there is none.
	/// </summary>
	private IEnumerator SaveCampaign()
	{
		if( CampaignManager.Instance != null )
		{
			string name = CampaignManager.Instance.GetCurrentCup() == null ? string.Empty : CampaignManager.Instance.GetCurrentCup().CupName;
			Response = null;
			new LogEventRequest()
				.SetEventKey( "Set_Campaign" )
				.SetEventAttribute( "Current_Cup", name )
				.Send( (response) => {
					Response = response;
					
					if( !response.HasErrors )
					{
					
					}
					else
					{
						Debug.Log("Unable to save campaign");
					}
				});
			
			yield return new WaitWhile(() => Response == null );
		}
		else
		{
			yield return null;
		}
	}
	
	/// <summary>
	/// Stores a personal record. "_Reversed" is appended for reversed tracks, and the float is sent
	/// as an int after multiplying by 1000 and truncating, so 12.3456 becomes 12345. A successful
	/// save also calls SetTimeStamp, whose reset of Response keeps this coroutine waiting until the
	/// stamp reply arrives.
	/// </summary>
	public IEnumerator SavePersonnalRecord( string levelName, string RaceType, float value, bool isReversed )
	{
		if( isReversed )
		{
			levelName += "_Reversed";
		}

		int iValue = (int)(value * 1000);
		Response = null;
		new LogEventRequest()
			.SetEventKey( "Set_Personnal_Record" )
			.SetEventAttribute( "RaceType", RaceType )
			.SetEventAttribute( "Level", levelName )
			.SetEventAttribute( "Value", iValue )
			.Send( (response) => {
			Response = response;
			
			if( response.HasErrors )
			{
				Debug.Log("Unable to save record");
			}
			else
			{
				SetTimeStamp ();
			}
		});

		yield return new WaitWhile(() => Response == null );
	}
	/// <summary>
	/// World-record twin of SavePersonnalRecord, with the same name suffix, scaling and time stamp
	/// on success.
	/// </summary>
	public IEnumerator SaveWorldRecord( string levelName, string RaceType, float value, bool isReversed  )
	{
		if( isReversed )
		{
			levelName += "_Reversed";
		}

		int iValue = (int)(value * 1000);

		Response = null;
		new LogEventRequest()
			.SetEventKey( "Set_World_Record" )
				.SetEventAttribute( "RaceType", RaceType )
				.SetEventAttribute( "Level", levelName )
				.SetEventAttribute( "Value", iValue )
				.Send( (response) => {
				Response = response;
				
				if( response.HasErrors )
				{
					Debug.Log("Unable to save record");
				}
				else
				{
					SetTimeStamp ();
				}
			});

		yield return new WaitWhile(() => Response == null );
	}

	/// <summary>
	/// Fetches the friend list and only logs the result.
	/// </summary>
	public void TestFriendsList()
	{
		Response = null;
		new ListGameFriendsRequest ().Send ((response) => {
			Response = response;
			if(!response.HasErrors){
				Debug.Log("Gotten friendList: " + Response);
				}else{
				Debug.Log("Error Getting friendlist..." + Response);
				}

		});
	}
}
