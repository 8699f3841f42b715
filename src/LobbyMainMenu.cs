using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Prototype.NetworkLobby
{
    /// <summary>
    /// The friends' lobby: the friends online, the players of the current challenge and the start
    /// of the race.
    /// </summary>
    public class LobbyMainMenu : MonoBehaviour
    {
        public struct FriendsInfo
        {
            public string PlayerName;
            public string PlayerID;
            public DateTime TimeStamp;
            public bool DisplayPanel;
        }

        public static LobbyMainMenu Instance;
        public static List<FriendsInfo> FriendsConnected = new List<FriendsInfo>();

        public GamesparksClientControl GameSparksClientControl;
        public List<LobbyPlayerPanel> PlayerPanels = new List<LobbyPlayerPanel>();
        // The ids of the players invited to my challenge.
        public List<string> InvitesIDList = new List<string>();
        // The ids of the challenges I was invited to.
        public List<string> ReceivedChallenges = new List<string>();
        public bool ForceStart;

        [SerializeField]
        private GameObject _readyPanelButton;
        [SerializeField]
        private GameObject _startRaceButton;
        [SerializeField]
        private GameObject _raceTimePanel;
        [SerializeField]
        private GameObject _friendsPanel;
        [SerializeField]
        private Button _backButton;

        private Navigation _backNavigation;

        // True while the race-time panel shows.
        public bool DisplayForceStart
        {
            get { return _raceTimePanel.activeSelf; }
        }

        void Awake()
        {
            Instance = this;
            _backNavigation = _backButton.navigation;
        }

        public void ShowReadyPanelButton()
        {
            _readyPanelButton.SetActive(true);
        }

        public void DisplayStartRaceButton()
        {
            _startRaceButton.SetActive(true);
        }

        public void HideStartRaceButton()
        {
            _startRaceButton.SetActive(false);
        }

        public void ShowRaceTimePanel()
        {
            _raceTimePanel.SetActive(true);
        }

        public void HideRaceTimePanel()
        {
            _raceTimePanel.SetActive(false);
        }

        public void QuitFriendsPanel()
        {
            _friendsPanel.SetActive(false);
        }

        /// <summary>
        /// Gives the back button its navigation of when the lobby opened.
        /// </summary>
        public void ResetBackNavigation()
        {
            _backButton.navigation = _backNavigation;
        }

        public void RemoveChallenge(string challengeID)
        {
            ReceivedChallenges.Remove(challengeID);
        }

        /// <summary>
        /// Sets the player's ready state, and tells the server when asked.
        /// </summary>
        public void ChangePlayerState(PlayerInfo player, bool isReady, bool tellServer)
        {
            player.IsReady = isReady;
            if (tellServer)
            {
                GamesparksManager.Instance.PlayerIsReady(player.PlayerID, isReady);
            }
        }
    }
}
