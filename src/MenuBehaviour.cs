/*
 * Shows the lost-connection panel on request. Awake makes this instance the static Instance so
 * that other code can reach it without a reference.
 */
using UnityEngine;

/// <summary>
/// The race's in-game menu.
/// </summary>
public class MenuBehaviour : MonoBehaviour
{
    public static MenuBehaviour Instance;

    [SerializeField]
    private GameObject _lostConnectionPanel;

    void Awake()
    {
        Instance = this;
    }

    public void DisplayLostConnectionPanel()
    {
        _lostConnectionPanel.SetActive(true);
    }
}
