/*
 * Swaps the online menu out for the main menu and clears the shared settings' flag that marks the
 * online menu as open.
 */
using UnityEngine;

public class MainMenuScreenBehaviour : MonoBehaviour
{
    public static MainMenuScreenBehaviour Instance;

    [SerializeField]
    private GameObject _mainMenu;
    [SerializeField]
    private GameObject _onlineMenu;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Leaves the online menu for the main menu.
    /// </summary>
    public void OnlineBackPress()
    {
        _onlineMenu.SetActive(false);
        _mainMenu.SetActive(true);
        // Cleared here, since the online menu is no longer open.
        GameSetupScript.Instance.PlayOnline = false;
    }
}
