using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's panel of the signed-in player.
/// </summary>
public class PlayerDetailsCanvas : MonoBehaviour
{
    public static PlayerDetailsCanvas Instance;

    [SerializeField]
    private Text _playerNameText;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Shows the saved player's name, from the next frame on, once this frame's saves are done.
    /// </summary>
    public IEnumerator RefreshUI()
    {
        yield return null;
        _playerNameText.text = SaveManager.GetDisplayName();
    }
}
