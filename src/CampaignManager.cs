/*
 * Holds the campaign's player and its current cup, which stays null until SetCurrentCup is called.
 * Awake makes this instance the static Instance.
 */
using UnityEngine;

public class CampaignManager : MonoBehaviour
{
    public static CampaignManager Instance;

    public CampaignContestant Player = new CampaignContestant();

    private CampaignCup _currentCup;

    void Awake()
    {
        Instance = this;
    }

    public CampaignCup GetCurrentCup()
    {
        return _currentCup;
    }

    public void SetCurrentCup(CampaignCup cup)
    {
        _currentCup = cup;
    }
}
