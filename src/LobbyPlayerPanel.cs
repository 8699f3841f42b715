using UnityEngine;
using UnityEngine.UI;

namespace Prototype.NetworkLobby
{
    /// <summary>
    /// One player's panel in the lobby.
    /// </summary>
    public class LobbyPlayerPanel : MonoBehaviour
    {
        public Image HostIcon;
        public Text NameText;
    }
}
