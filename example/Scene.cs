/*
 * Builds a main-menu scene in code and then drives it one text line at a time through reflection.
 * Build first destroys anything an earlier Build made. NewObject creates each object inactive, and
 * Serialize fills in its private serialized fields. The UI controls' events are wired to the
 * panels, and only then are the objects marked active switched on, so each Awake sees finished
 * fields. Execute resolves a line's target through Resolve and Members, converts the arguments
 * with Convert, calls, sets or prints the member, and then advances frames with RunFrames.
 * _objects holds everything made, so that Destroy and Resolve can find it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using Helper;
using Prototype.NetworkLobby;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The scene as Unity would load it, and the UI events that a player's input would deliver.
/// </summary>
public static class Scene
{
    /// <summary>How much game time a line's coroutines may take at the most.</summary>
    public const float LineTimeLimit = 10f;

    /// <summary>
    /// Members strips NonPublic from these flags, so a line can reach only public members.
    /// Serialize uses all of the flags, so it can fill private serialized fields.
    /// </summary>
    private const BindingFlags AnyMember = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
    /// <summary>
    /// Kept in creation order. Resolve takes the last object with a given name, so a later object
    /// with a duplicate name hides an earlier one.
    /// </summary>
    private static readonly List<GameObject> _objects = new List<GameObject>();
    /// <summary>
    /// Objects made active wait here until the end of Build, while their fields are still being
    /// filled.
    /// </summary>
    private static readonly List<GameObject> _waking = new List<GameObject>();
    /// <summary>
    /// IncludeFields makes Print show public fields. IgnoreCycles writes null for a back-reference
    /// where serialization would otherwise throw.
    /// </summary>
    private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { IncludeFields = true, ReferenceHandler = ReferenceHandler.IgnoreCycles };

    public static void Build()
    {
        Destroy();
        SceneManager.LoadScene("MainMenu");
        NewObject("GamesparksManager").AddComponent<GamesparksManager>();
        NewObject("GameSetupScript").AddComponent<GameSetupScript>();
        NewObject("LevelDatabase").AddComponent<LevelDatabase>();
        NewObject("CampaignData").AddComponent<CampaignData>();
        NewObject("CampaignManager").AddComponent<CampaignManager>();
        NewObject("ItemDatabase").AddComponent<ItemDatabase>();
        NewObject("GameSparksMessages").AddComponent<GameSparksMessages>();
        BuildMenus();
        BuildLobby();
        BuildOptionsPanel();
        // As a loaded scene wakes: each object in order, once all serialized fields are set.
        _waking.ForEach(x => x.SetActive(true));
        // Cleared so the next Build starts empty and does not switch on objects that Destroy
        // already removed.
        _waking.Clear();
    }

    public static void Destroy()
    {
        _objects.ForEach(UnityEngine.Object.Destroy);
        _objects.Clear();
    }

    /// <summary>
    /// Runs one line: "Name.Member arg …" calls that public method of the scene object (or static
    /// class) of that name, or sets that field or property to the argument, or prints it when no
    /// argument is given. An argument "@Name.Member" passes that value. A returned IEnumerator runs
    /// as a coroutine; frames run until the coroutines end, LineTimeLimit at the most.
    /// </summary>
    public static void Execute(string line)
    {
        // Words are split on spaces, so no argument can contain a space. Blank lines and lines
        // starting with "#" do nothing.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        // LastIndexOf splits "A.B.C" into the path "A.B" and the member "C".
        int dot = words[0].LastIndexOf('.');
        // A first word such as "LobbyMainMenu.PlayerPanels[0]" names a list item. It is resolved
        // and printed, and any further words are ignored.
        if (words[0].EndsWith("]"))
        {
            Print(line.Trim(), Resolve(words[0]));
            return;
        }
        // Members returns the component that owns the member, or null when the member is static.
        var (target, members) = Members(Resolve(words[0].Substring(0, dot)), words[0].Substring(dot + 1));
        var args = words.Skip(1).ToArray();
        // Only the argument count is checked, not the types. With one argument, (int a, bool b =
        // false) fits but (int a, int b) does not. Among overloads that fit, the first one
        // reflection returns wins.
        var method = members.OfType<MethodInfo>().FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= args.Length && args.Length <= m.GetParameters().Length);
        if (method != null)
        {
            var parameters = method.GetParameters();
            // Parameters left out take their declared defaults.
            var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            var result = method.Invoke(target, values);
            // A returned IEnumerator is started on the target itself, so the target must be a
            // MonoBehaviour.
            if (result is IEnumerator routine)
            {
                ((MonoBehaviour)target).StartCoroutine(routine);
            }
            // Frames run even after a plain call, so coroutines and per-frame code act before
            // anything is printed.
            RunFrames();
            // A coroutine's result is never printed, only ordinary return values.
            if (method.ReturnType != typeof(void) && !(result is IEnumerator))
            {
                Print(line.Trim(), result);
            }
            // Convert makes a list argument empty for the method to fill, so the list is printed
            // under its word: "X.GetAll list" prints "list = [...]". "@" arguments are values that
            // already exist, so they are skipped.
            for (int i = 0; i < args.Length; i++)
            {
                if (values[i] is IList && !args[i].StartsWith("@"))
                {
                    Print(args[i], values[i]);
                }
            }
        }
        else if (args.Length > 0)
        {
            // With no fitting method, one argument sets the first member found, converted to that
            // field's or property's type.
            SetValue(target, members[0], Convert(args[0], ValueType(members[0])));
            RunFrames();
        }
        else
        {
            Print(line.Trim(), GetValue(target, members[0]));
        }
    }

    public static void RunFrames()
    {
        // Stops once LineTimeLimit of game time has passed since the start, or as soon as
        // NextFrame returns false.
        for (float end = Time.time + LineTimeLimit; Time.time < end && Time.NextFrame();)
        {
        }
    }

    private static void Print(string label, object value)
    {
        // Unity objects print only their name instead of their whole object graph.
        Console.WriteLine(label + " = " + (value is UnityEngine.Object obj ? obj.name : JsonSerializer.Serialize(value, _json)));
    }

    // "A.B[1].C": A is a scene object or a class; then members, and list items by index.
    public static object Resolve(string path)
    {
        // A leading name is first looked up among the scene objects. Failing that, it is matched
        // against the type names in the assemblies of Scene, GameSetupScript and GameObject. First
        // throws when nothing matches.
        var names = path.Split('.');
        object value = _objects.LastOrDefault(x => x.name == names[0]) ?? (object)new[] { typeof(Scene), typeof(GameSetupScript), typeof(GameObject) }
            .SelectMany(x => x.Assembly.GetTypes()).First(x => x.Name == names[0]);
        foreach (var name in names.Skip(1))
        {
            // "Items[2]" gives ["Items", "2"] and "Items" gives ["Items"], so each segment takes
            // at most one index.
            var parts = name.TrimEnd(']').Split('[');
            var (owner, members) = Members(value, parts[0]);
            // A method named inside a path is called with no arguments (the fallback in GetValue).
            value = GetValue(owner, members[0]);
            if (parts.Length > 1)
            {
                // The index is parsed as an int and used directly, so an index outside the list
                // throws.
                value = ((IList)value)[int.Parse(parts[1])];
            }
        }
        return value;
    }

    // A scene object's members are its components' members.
    private static (object, MemberInfo[]) Members(object owner, string name)
    {
        // A GameObject's components are tried in order, then the GameObject itself. The first
        // component with a member of that name wins, even over the GameObject's own member.
        var candidates = owner is GameObject gameObject ? gameObject.GetComponents<Component>().Append<object>(gameObject) : new[] { owner };
        foreach (var candidate in candidates)
        {
            // A static class is looked up on the Type itself rather than on typeof(Type).
            var members = (candidate as Type ?? candidate.GetType()).GetMember(name, AnyMember & ~BindingFlags.NonPublic);
            if (members.Length > 0)
            {
                // A null owner makes reflection call or read the member statically.
                return (candidate is Type ? null : candidate, members);
            }
        }
        throw new MissingMemberException(owner + " has no " + name);
    }

    private static Type ValueType(MemberInfo member) => member is PropertyInfo property ? property.PropertyType : ((FieldInfo)member).FieldType;

    private static object GetValue(object owner, MemberInfo member) => member switch
    {
        PropertyInfo property => property.GetValue(owner),
        FieldInfo field => field.GetValue(owner),
        _ => ((MethodInfo)member).Invoke(owner, null),
    };

    private static void SetValue(object owner, MemberInfo member, object value)
    {
        if (member is PropertyInfo property)
        {
            property.SetValue(owner, value);
        }
        else
        {
            ((FieldInfo)member).SetValue(owner, value);
        }
    }

    private static object Convert(string text, Type type)
    {
        // "@" is checked first, so an argument of any type can be a resolved value.
        if (text.StartsWith("@"))
        {
            return Resolve(text.Substring(1));
        }
        if (type.IsEnum)
        {
            // Enum values are parsed by name, case-sensitively, so "TimeTrial" works but
            // "timetrial" throws.
            return Enum.Parse(type, text);
        }
        // A list argument becomes a new, empty instance, and its text serves only as its label
        // when Print shows it.
        if (type != typeof(string) && typeof(IList).IsAssignableFrom(type))
        {
            return Activator.CreateInstance(type);
        }
        // The invariant culture makes "1.5" parse the same on every machine. For int? the text is
        // converted to int.
        return System.Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
    }

    private static GameObject NewObject(string name, bool active = true)
    {
        var gameObject = new GameObject(name);
        // Created inactive so that no Awake runs before Build has filled the serialized fields.
        // Adding components to an inactive object does not wake them.
        gameObject.SetActive(false);
        _objects.Add(gameObject);
        if (active)
        {
            // Objects made with active false stay hidden, like panels that the game shows later.
            _waking.Add(gameObject);
        }
        return gameObject;
    }

    // Fills serialized fields, as the scene file would: name, value, name, value…
    private static T Serialize<T>(T component, params object[] fields)
    {
        // Fields come in name, value pairs, so the count must be even. Each name is looked up on
        // T, including private fields.
        for (int i = 0; i < fields.Length; i += 2)
        {
            SetValue(component, typeof(T).GetField((string)fields[i], AnyMember), fields[i + 1]);
        }
        return component;
    }

    private static Dropdown NewDropdown(GameObject gameObject, Action changed, params string[] options)
    {
        var dropdown = gameObject.AddComponent<Dropdown>();
        dropdown.options.AddRange(options.Select(x => new Dropdown.OptionData { text = x }));
        // The selected index is discarded; every change simply calls changed.
        dropdown.onValueChanged.AddListener(value => changed());
        return dropdown;
    }

    // The main menu with the player's details and the online menu, and the race's menu.
    private static void BuildMenus()
    {
        var details = NewObject("PlayerDetailsCanvas");
        // The Text sits on the same object as PlayerDetailsCanvas.
        Serialize(details.AddComponent<PlayerDetailsCanvas>(), "_playerNameText", details.AddComponent<Text>());
        Serialize(NewObject("MainMenuScreenBehaviour").AddComponent<MainMenuScreenBehaviour>(), "_mainMenu", NewObject("MainMenu"), "_onlineMenu", NewObject("OnlineMenu"));
        // Made inactive, so DisplayLostConnectionPanel has a hidden panel to show.
        Serialize(NewObject("MenuBehaviour").AddComponent<MenuBehaviour>(), "_lostConnectionPanel", NewObject("LostConnectionPanel", false));
    }

    // The friends' lobby: eight player panels, each with its host icon, and its buttons and panels.
    private static void BuildLobby()
    {
        var lobby = NewObject("LobbyMainMenu").AddComponent<LobbyMainMenu>();
        lobby.GameSparksClientControl = NewObject("GamesparksClientControl").AddComponent<GamesparksClientControl>();
        for (int i = 0; i < 8; i++)
        {
            // Only PlayerPanel0 starts active, and all host icons start hidden.
            var panel = NewObject("PlayerPanel" + i, i == 0).AddComponent<LobbyPlayerPanel>();
            panel.NameText = panel.gameObject.AddComponent<Text>();
            panel.HostIcon = NewObject("HostIcon" + i, false).AddComponent<Image>();
            lobby.PlayerPanels.Add(panel);
        }
        // Every control starts hidden except FriendsPanel and the back button.
        Serialize(lobby, "_readyPanelButton", NewObject("ReadyPanelButton", false), "_startRaceButton", NewObject("StartRaceButton", false),
            "_raceTimePanel", NewObject("RaceTimePanel", false), "_friendsPanel", NewObject("FriendsPanel"), "_backButton", NewObject("LobbyBackButton").AddComponent<Button>());
    }

    // The gameplay options screen: its controls' events call ChangeValue and ChangeBotLevelValue.
    private static void BuildOptionsPanel()
    {
        var panel = NewObject("GamePlayOptions").AddComponent<GamePlayOptionsSubPanel>();
        var language = NewObject("Language");
        Serialize(language.AddComponent<ItemDropDownOptionsControl>(), "_dropdown", NewDropdown(language, panel.ChangeValue, "English", "French", "German", "Spanish"));
        Serialize(panel, "_languageObject", language);
        // GamePlayOptionsSubPanel needs a field named _bot<i>Object for each bot. With a BotCount
        // of 3, these are _bot1Object, _bot2Object and _bot3Object.
        for (int i = 1; i <= GameSetupScript.BotCount; i++)
        {
            var bot = NewObject("Bot" + i);
            var nameInput = bot.AddComponent<InputField>();
            nameInput.onValueChanged.AddListener(text => panel.ChangeValue());
            Serialize(bot.AddComponent<ItemInputBotNameControl>(), "_nameInput", nameInput, "_indexText", bot.AddComponent<Text>(),
                "_skillDropdown", NewDropdown(bot, panel.ChangeBotLevelValue, "Easy", "Medium", "Hard"));
            Serialize(panel, "_bot" + i + "Object", bot);
        }
        // ToArray forces the lazy Select, so each toggle is made exactly once, here and in order.
        // Both toggles start on.
        var toggles = new[] { "Notifications", "NotificationsInGame" }.Select(name =>
        {
            var toggle = NewObject(name).AddComponent<Toggle>();
            toggle.isOn = true;
            toggle.onValueChanged.AddListener(isOn => panel.ChangeValue());
            Serialize(toggle.gameObject.AddComponent<ItemToggleOptionsControl>(), "_toggle", toggle);
            return toggle;
        }).ToArray();
        var backButton = NewObject("BackButton").AddComponent<Button>();
        // Chains Notifications down to NotificationsInGame and then down to the back button, and
        // back up the same way. ItemToggleOptionsControl.GetNavOnDown reads these links.
        toggles[0].navigation = new Navigation { selectOnDown = toggles[1] };
        toggles[1].navigation = new Navigation { selectOnUp = toggles[0], selectOnDown = backButton };
        backButton.navigation = new Navigation { selectOnUp = toggles[1] };
        Serialize(panel, "_enableChallengeNotificationsObject", toggles[0].gameObject, "_enableChallengeNotificationsInGameObject", toggles[1].gameObject,
            "_multiplayerEnableText", NewObject("MultiplayerEnableText"), "_backButton", backButton);
    }
}
