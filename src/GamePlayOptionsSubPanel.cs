/*
 * Loads the game language, the names and skill levels of seven bots, and two
 * challenge-notification toggles into option controls, then writes user changes back to
 * PlayerPrefs and to the GameSetupScript singleton. Awake fetches each control component, fills it
 * through LoadPrefs, and only then sets _initialized, so ChangeValue and ChangeBotLevelValue
 * ignore any call made before setup ends. The in-game notification toggle depends on the main one.
 * Turning the main toggle off forces the in-game toggle off and locks it, and turning it back on
 * unlocks it and switches it on again once. fixNavigation reroutes directional navigation around
 * the locked toggle and restores it afterwards.
 */
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;

using Helper;

using UnityEngine;
using UnityEngine.UI;

public class GamePlayOptionsSubPanel : MonoBehaviour
{
    /// <summary>
    /// Each object is expected to carry the control component that Awake and ChangeValue fetch from
    /// it with GetComponent.
    /// </summary>
    [SerializeField]
    [Header("Objects")]
    private GameObject _languageObject;
    [SerializeField]
    private GameObject _bot1Object;
    [SerializeField]
    private GameObject _bot2Object;
    [SerializeField]
    private GameObject _bot3Object;
    [SerializeField]
    private GameObject _bot4Object;
    [SerializeField]
    private GameObject _bot5Object;
    [SerializeField]
    private GameObject _bot6Object;
    [SerializeField]
    private GameObject _bot7Object;
        [SerializeField]
    private GameObject _enableChallengeNotificationsObject;
    [SerializeField]
    private GameObject _enableChallengeNotificationsInGameObject;
    [SerializeField]
    private GameObject _multiplayerEnableText;



    [SerializeField]
    [Header("Buttons")]
    private Button _backButton;

    /// <summary>
    /// Components cached from the serialized objects above; the seven bot inputs stand for bots 1
    /// to 7, in that order.
    /// </summary>
    private ItemDropDownOptionsControl _language;
    private ItemInputBotNameControl _bot1Input;
    private ItemInputBotNameControl _bot2Input;
    private ItemInputBotNameControl _bot3Input;
    private ItemInputBotNameControl _bot4Input;
    private ItemInputBotNameControl _bot5Input;
    private ItemInputBotNameControl _bot6Input;
    private ItemInputBotNameControl _bot7Input;
    private ItemToggleOptionsControl _enableChallengeNotificationsInput;
    private ItemToggleOptionsControl _enableChallengeNotificationsInGameInput;


    /// <summary>
    /// Stays null when PlayerPrefs has no GameLanguage key; LoadPrefs still passes it to
    /// GetDefaultOptionOnValue.
    /// </summary>
    private string _currentLanguage;
    private string _bot1Name;
    private string _bot2Name;
    private string _bot3Name;
    private string _bot4Name;
    private string _bot5Name;
    private string _bot6Name;
    private string _bot7Name;

    private bool _enableChallengeNotificationsToggle;
    private bool _enableChallengeNotificationsInGameToggle;

    /// <summary>
    /// Set only at the end of Awake; until then both public change handlers return at once.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// True after the main toggle has forced the in-game toggle off, so the next switch back on
    /// turns the in-game toggle on once and clears the flag.
    /// </summary>
    private bool _switchEnable = false;

    /// <summary>
    /// Holds the main toggle's original down-navigation target while that target points at the back
    /// button; null means navigation is in its normal state.
    /// </summary>
    private Selectable _oldDownNav;

    /// <summary>
    /// Order matters: LoadPrefs uses _language and the bot inputs, so the components must be
    /// fetched first, and _initialized is set last.
    /// </summary>
    void Awake()
    {
        _language = _languageObject.GetComponent<ItemDropDownOptionsControl>();
        _bot1Input = _bot1Object.GetComponent<ItemInputBotNameControl>();
        _bot2Input = _bot2Object.GetComponent<ItemInputBotNameControl>();
        _bot3Input = _bot3Object.GetComponent<ItemInputBotNameControl>();
        _bot4Input = _bot4Object.GetComponent<ItemInputBotNameControl>();
        _bot5Input = _bot5Object.GetComponent<ItemInputBotNameControl>();
        _bot6Input = _bot6Object.GetComponent<ItemInputBotNameControl>();
        _bot7Input = _bot7Object.GetComponent<ItemInputBotNameControl>();
        _enableChallengeNotificationsInput = _enableChallengeNotificationsObject.GetComponent<ItemToggleOptionsControl>();
        _enableChallengeNotificationsInGameInput = _enableChallengeNotificationsInGameObject.GetComponent<ItemToggleOptionsControl>();

        LoadPrefs();
        // The names were copied from FunNamesList in LoadPrefs; they are pushed into the inputs
        // only after the skill options have been set there.
        _bot1Input.Settext(_bot1Name);
        _bot2Input.Settext(_bot2Name);
        _bot3Input.Settext(_bot3Name);
        _bot4Input.Settext(_bot4Name);
        _bot5Input.Settext(_bot5Name);
        _bot6Input.Settext(_bot6Name);
        _bot7Input.Settext(_bot7Name);
        
        // Bot N gets index N, which matches FunNamesList[N] and the BotNSkill key, while its stats
        // sit at BotsStats[N - 1].
        _bot1Input.SetIndex(1);
        _bot2Input.SetIndex(2);
        _bot3Input.SetIndex(3);
        _bot4Input.SetIndex(4);
        _bot5Input.SetIndex(5);
        _bot6Input.SetIndex(6);
        _bot7Input.SetIndex(7);
        _initialized = true;
    }

    /// <summary>
    /// Restores the UI from storage. Bot names come from FunNamesList in memory, while language,
    /// skills and toggles come from PlayerPrefs.
    /// </summary>
    void LoadPrefs()
    {
        if (PlayerPrefs.HasKey("GameLanguage"))
        {
            _currentLanguage = PlayerPrefs.GetString("GameLanguage");
        }

        _language.SetDefaultOption(_language.GetDefaultOptionOnValue(_currentLanguage));

        // Reads entries 1 to 7 only, so FunNamesList needs at least eight entries; entry 0 is not
        // used by this panel.
        _bot1Name = GameSetupScript.Instance.FunNamesList[1];
        _bot2Name = GameSetupScript.Instance.FunNamesList[2];
        _bot3Name = GameSetupScript.Instance.FunNamesList[3];
        _bot4Name = GameSetupScript.Instance.FunNamesList[4];
        _bot5Name = GameSetupScript.Instance.FunNamesList[5];
        _bot6Name = GameSetupScript.Instance.FunNamesList[6];
        _bot7Name = GameSetupScript.Instance.FunNamesList[7];

        // When a BotNSkill key is missing, BotsStats[N - 1] keeps the PrefsValue it already had,
        // and that value becomes the input's default option below.
        if (PlayerPrefs.HasKey("Bot1Skill"))
        {
            GameSetupScript.Instance.BotsStats[0].PrefsValue = PlayerPrefs.GetInt("Bot1Skill");
        }
        if (PlayerPrefs.HasKey("Bot2Skill"))
        {
            GameSetupScript.Instance.BotsStats[1].PrefsValue = PlayerPrefs.GetInt("Bot2Skill");
        }
        if (PlayerPrefs.HasKey("Bot3Skill"))
        {
            GameSetupScript.Instance.BotsStats[2].PrefsValue = PlayerPrefs.GetInt("Bot3Skill");
        }
        if (PlayerPrefs.HasKey("Bot4Skill"))
        {
            GameSetupScript.Instance.BotsStats[3].PrefsValue = PlayerPrefs.GetInt("Bot4Skill");
        }
        if (PlayerPrefs.HasKey("Bot5Skill"))
        {
            GameSetupScript.Instance.BotsStats[4].PrefsValue = PlayerPrefs.GetInt("Bot5Skill");
        }
        if (PlayerPrefs.HasKey("Bot6Skill"))
        {
            GameSetupScript.Instance.BotsStats[5].PrefsValue = PlayerPrefs.GetInt("Bot6Skill");
        }
        if (PlayerPrefs.HasKey("Bot7Skill"))
        {
            GameSetupScript.Instance.BotsStats[6].PrefsValue = PlayerPrefs.GetInt("Bot7Skill");
        }


        _bot1Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[0].PrefsValue);
        _bot2Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[1].PrefsValue);
        _bot3Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[2].PrefsValue);
        _bot4Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[3].PrefsValue);
        _bot5Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[4].PrefsValue);
        _bot6Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[5].PrefsValue);
        _bot7Input.SetDefaultOption(GameSetupScript.Instance.BotsStats[6].PrefsValue);

  

        Debug.LogError("EnableChallengeNotifications :" + PlayerPrefs.GetInt("EnableChallengeNotifications"));
        Debug.LogError("EnableChallengeNotificationsInGame :" + PlayerPrefs.GetInt("EnableChallengeNotificationsInGame"));

        // Any stored value other than 1 counts as off.
        if (PlayerPrefs.HasKey("EnableChallengeNotifications"))
        {

            _enableChallengeNotificationsInput.SetToggle(PlayerPrefs.GetInt("EnableChallengeNotifications") == 1
                                                         ? true
                                                         : false);

            // Same rule as in ChangeValue: with the main toggle off, the in-game toggle is forced
            // off and locked, and _switchEnable makes a later switch-on turn it back on.
            if (!_enableChallengeNotificationsInput.GetToggle())
            {
                    _enableChallengeNotificationsInGameInput.SetToggle(false);
                    _enableChallengeNotificationsInGameInput.SetInteractable(false);
                    _switchEnable = true;

            }
            else
            {
                _enableChallengeNotificationsInGameInput.SetInteractable(true);
                if (PlayerPrefs.HasKey("EnableChallengeNotificationsInGame"))
                {
                    _enableChallengeNotificationsInGameInput.SetToggle(PlayerPrefs.GetInt("EnableChallengeNotificationsInGame") == 1
                                                            ? true
                                                            : false);
                }

            }
            // Navigation is only adjusted when the main key exists; with no key, the toggles and
            // navigation keep their scene setup.
            fixNavigation();
        }

        // Applies the stored in-game value whenever its key exists, whether or not the main key
        // was found above.
        if (PlayerPrefs.HasKey("EnableChallengeNotificationsInGame"))
        {

            _enableChallengeNotificationsInGameInput.SetToggle(PlayerPrefs.GetInt("EnableChallengeNotificationsInGame") == 1
                                                         ? true
                                                         : false);
        }
    }

    /// <summary>
    /// Saves language, bot names and notification toggles in one pass. Null components are fetched
    /// again before any of them is read.
    /// </summary>
    public void ChangeValue()
    {
        if (!_initialized)
        {
            return;
        }

        if (_language == null)
        {
            _language = _languageObject.GetComponent<ItemDropDownOptionsControl>();
        }

        if (_bot1Input == null)
        {
            _bot1Input = _bot1Object.GetComponent<ItemInputBotNameControl>();
            _bot2Input = _bot2Object.GetComponent<ItemInputBotNameControl>();
            _bot3Input = _bot3Object.GetComponent<ItemInputBotNameControl>();
            _bot4Input = _bot4Object.GetComponent<ItemInputBotNameControl>();
            _bot5Input = _bot5Object.GetComponent<ItemInputBotNameControl>();
            _bot6Input = _bot6Object.GetComponent<ItemInputBotNameControl>();
            _bot7Input = _bot7Object.GetComponent<ItemInputBotNameControl>();
        }

        if (_enableChallengeNotificationsInput == null)
        {
            _enableChallengeNotificationsInput = _enableChallengeNotificationsObject.GetComponent<ItemToggleOptionsControl>();
        }

        if (_enableChallengeNotificationsInGameInput == null)
        {
            _enableChallengeNotificationsInGameInput = _enableChallengeNotificationsInGameObject.GetComponent<ItemToggleOptionsControl>();
        }

        // The language is stored as the dropdown's displayed text, which LoadPrefs maps back to an
        // option through GetDefaultOptionOnValue.
        _currentLanguage = _language.GetCurrentValueText();

        PlayerPrefs.SetString("GameLanguage", _currentLanguage);
        // Names are written only to FunNamesList in memory; this method writes no name to
        // PlayerPrefs.
        GameSetupScript.Instance.FunNamesList[1] = _bot1Input.GetText();
        GameSetupScript.Instance.FunNamesList[2] = _bot2Input.GetText();
        GameSetupScript.Instance.FunNamesList[3] = _bot3Input.GetText();
        GameSetupScript.Instance.FunNamesList[4] = _bot4Input.GetText();
        GameSetupScript.Instance.FunNamesList[5] = _bot5Input.GetText();
        GameSetupScript.Instance.FunNamesList[6] = _bot6Input.GetText();
        GameSetupScript.Instance.FunNamesList[7] = _bot7Input.GetText();



        // Trace: main goes from on to off, so in-game is set false, locked and _switchEnable
        // becomes true. Main goes back on, so in-game is unlocked, set true and the flag is
        // cleared. Later calls while main stays on leave the in-game value as the user set it.
        if (!_enableChallengeNotificationsInput.GetToggle())
        {
            _enableChallengeNotificationsInGameInput.SetToggle(false);
            _enableChallengeNotificationsInGameInput.SetInteractable(false);

            _switchEnable = true;
        }
        else
        {
            _enableChallengeNotificationsInGameInput.SetInteractable(true);
            if (_switchEnable)
            {
                _enableChallengeNotificationsInGameInput.SetToggle(true);
                _switchEnable = false;
            }
        }
        // Runs after the toggle states are settled, because fixNavigation decides from the main
        // toggle's current value.
        fixNavigation();



        // Stored as ints through GetToggleInt; LoadPrefs treats only 1 as on.
        PlayerPrefs.SetInt("EnableChallengeNotifications", _enableChallengeNotificationsInput.GetToggleInt());
        PlayerPrefs.SetInt("EnableChallengeNotificationsInGame", _enableChallengeNotificationsInGameInput.GetToggleInt());

        // Mirrors the same two states into the singleton, so running code sees them without
        // reading PlayerPrefs.
        GameSetupScript.Instance.EnableChallengeNotifications = _enableChallengeNotificationsInput.GetToggle();
        GameSetupScript.Instance.EnableChallengeNotificationsInGame = _enableChallengeNotificationsInGameInput.GetToggle();

    }

    /// <summary>
    /// Rewrites all seven bots on every call, whichever input changed. Bot N's current value
    /// replaces BotsStats[N - 1] through SetSkillValue and is also stored under BotNSkill, which
    /// LoadPrefs reads back.
    /// </summary>
    public void ChangeBotLevelValue()
    {
        if (!_initialized)
        {
            return;
        }

        GameSetupScript.Instance.BotsStats[0] = GameSetupScript.Instance.SetSkillValue(_bot1Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot1Skill", _bot1Input.GetCurrentValue());

        GameSetupScript.Instance.BotsStats[1] = GameSetupScript.Instance.SetSkillValue(_bot2Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot2Skill", _bot2Input.GetCurrentValue());

        GameSetupScript.Instance.BotsStats[2] = GameSetupScript.Instance.SetSkillValue(_bot3Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot3Skill", _bot3Input.GetCurrentValue());

        GameSetupScript.Instance.BotsStats[3] = GameSetupScript.Instance.SetSkillValue(_bot4Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot4Skill", _bot4Input.GetCurrentValue());

        GameSetupScript.Instance.BotsStats[4] = GameSetupScript.Instance.SetSkillValue(_bot5Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot5Skill", _bot5Input.GetCurrentValue());

        GameSetupScript.Instance.BotsStats[5] = GameSetupScript.Instance.SetSkillValue(_bot6Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot6Skill", _bot6Input.GetCurrentValue());

        GameSetupScript.Instance.BotsStats[6] = GameSetupScript.Instance.SetSkillValue(_bot7Input.GetCurrentValue());
        PlayerPrefs.SetInt("Bot7Skill", _bot7Input.GetCurrentValue());

    }

    /// <summary>
    /// Keeps navigation from landing on the locked in-game toggle. With the main toggle off, down
    /// from it goes to the back button and up from the back button comes back to it. With the main
    /// toggle on, the saved down target is restored. The null or non-null state of _oldDownNav
    /// makes repeated calls in the same state return early, so the original target is never
    /// overwritten by the back button.
    /// </summary>
    private void fixNavigation() {
        
        if (!_enableChallengeNotificationsInput.GetToggle())
        {
            if (_oldDownNav != null)
            {
                return;
            }
            _oldDownNav = _enableChallengeNotificationsInput.GetNavOnDown();
            _enableChallengeNotificationsInput.SetNavOnDown(_backButton);

            // Navigation is a struct, so it is copied, changed and assigned back for the change to
            // take effect.
            var navigation = _backButton.navigation;
            navigation.selectOnUp = _enableChallengeNotificationsInput.GetToggleObject();
            _backButton.navigation = navigation;
        }
        else
        {
            if (_oldDownNav == null) {
                return;
            }
            _enableChallengeNotificationsInput.SetNavOnDown(_oldDownNav);

            var navigation = _backButton.navigation;
            // Up from the back button is set to the in-game toggle, not to the saved value, and
            // _oldDownNav is cleared so the next switch-off can save the down target again.
            navigation.selectOnUp = _enableChallengeNotificationsInGameInput.GetToggleObject();
            _backButton.navigation = navigation;
            _oldDownNav = null;
        }

    }

}
