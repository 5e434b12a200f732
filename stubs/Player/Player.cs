// Stand-in for the engine's player (the host program): registers the game's three scenes, runs
// the frame loop and turns typed commands into touches, taps, drags and key presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public class Player
{
    public const string SCENE_START = "Start";

    private static readonly Type[] MANAGERS = new Type[]
    {
        typeof(CApplication), typeof(CTouchManager), typeof(CSoundManager), typeof(CMusicManager),
        typeof(CMusicSequencer), typeof(CLanguageManager), typeof(CStoreManager), typeof(CAdManager),
        typeof(CFacebookManager)
    };

    private static readonly string[] MENUS = { "Splash", "Main", "Play" };
    private static readonly string[] POPUPS = { "Default", "Ingame", "Error", "Wait", "Info" };
    private static readonly string[] CONTENTS = { "Settings", "Like", "Help", "Credits", "IngameQuit",
        "IngameContinue", "IngameEnd", "Error", "Wait", "Rate", "Login" };

    private readonly TextWriter m_output;

    public Player(TextWriter a_output, string a_dataPath, int a_width, int a_height, int a_seed)
    {
        m_output = a_output;
        StaticsReset();
        Directory.CreateDirectory(a_dataPath);
        EngineHost.Output = a_output;
        EngineHost.Reset(a_dataPath, a_width, a_height, a_seed);
        string activity = (string)typeof(CAndroid).GetField("ACTIVITY_CLASS", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        AndroidStandIn.Register(activity);
        EngineHost.SceneRegister(SCENE_START, StartBuild);
        EngineHost.SceneRegister("Menu", MenuBuild);
        EngineHost.SceneRegister("Game", GameBuild);
        EngineHost.SceneLoad(SCENE_START);
        EngineHost.Frame();
    }

    // A launch is a new process: the game scripts' static fields start again as their initialisers
    // left them (taken at the first launch; the game's own objects and arrays made anew).
    private static List<KeyValuePair<FieldInfo, object>> s_statics;

    /// <summary>
    /// Unlike a real new process, which runs every static initialiser again, this restores each
    /// writable static to the value seen at the first launch: arrays are copied shallowly, objects
    /// of the game's own assembly are remade through their parameterless constructor, other objects
    /// are shared as they are, and readonly statics keep whatever earlier launches left in them.
    /// </summary>
    private static void StaticsReset()
    {
        Assembly game = typeof(CApplication).Assembly;
        if (s_statics == null)
        {
            s_statics = new List<KeyValuePair<FieldInfo, object>>();
            foreach (Type type in game.GetTypes())
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsLiteral && !field.IsInitOnly)
                    {
                        s_statics.Add(new KeyValuePair<FieldInfo, object>(field, field.GetValue(null)));
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> pair in s_statics)
        {
            object value = pair.Value;
            if (value is Array)
            {
                value = ((Array)value).Clone();
            }
            else if (value != null && value.GetType().Assembly == game && !(value is UnityEngine.Object))
            {
                value = Activator.CreateInstance(value.GetType(), true);
            }
            pair.Key.SetValue(null, value);
        }
    }

    public bool QuitIs()
    {
        return EngineHost.QuitRequested;
    }

    // SCENES ----------------------------------------------------------
    private static void StartBuild()
    {
        foreach (Type manager in MANAGERS)
        {
            new GameObject(manager.Name).AddComponent(manager);
        }
    }

    private static void CameraMainBuild()
    {
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.orthographic = true;
    }

    private static void MenuManagerBuild(bool a_menus)
    {
        GameObject manager = new GameObject("CMenuManager");
        manager.SetActive(false);
        GameObject root = new GameObject("UI Root");
        root.transform.parent = manager.transform;
        root.AddComponent<UIRoot>();
        GameObject camera = new GameObject("Camera");
        camera.transform.parent = root.transform;
        camera.AddComponent<Camera>().orthographic = true;
        camera.AddComponent<UICamera>();

        CMenuManager menuManager = manager.AddComponent<CMenuManager>();
        if (a_menus)
        {
            menuManager.m_menuPrefabs = PrefabsLoad<AMenu>("Menus/", MENUS);
        }
        menuManager.m_popupPrefabs = PrefabsLoad<CMenuPopup>("Popups/", POPUPS);
        menuManager.m_popupContentPrefabs = PrefabsLoad<AMenu>("Contents/", CONTENTS);
        manager.SetActive(true);
    }

    private static T[] PrefabsLoad<T>(string a_folder, string[] a_names) where T : Component
    {
        T[] prefabs = new T[a_names.Length];
        for (int i = 0; i < a_names.Length; i++)
        {
            prefabs[i] = Resources.Load<T>(a_folder + a_names[i]);
        }
        return prefabs;
    }

    private static void MenuBuild()
    {
        CameraMainBuild();
        MenuManagerBuild(true);
    }

    private static void GameBuild()
    {
        CameraMainBuild();
        GameObject manager = new GameObject("CGameManager");
        manager.SetActive(false);
        CGameManager gameManager = manager.AddComponent<CGameManager>();
        gameManager.m_objectPrefab = Resources.Load<Transform>("Game/Object");
        gameManager.m_spritePrefab = Resources.Load<Transform>("Game/Sprite");
        manager.SetActive(true);
        MenuManagerBuild(false);
    }

    // COMMANDS --------------------------------------------------------
    public void Wait(float a_seconds)
    {
        // Waiting counts frames of the current Time.deltaTime rather than real time: 0.5 s at 1/30
        // s a frame rounds to 15 frames, any wait, even zero, runs at least one frame, and the
        // loop stops early once the game asks to quit.
        int frames = Mathf.Max(1, Mathf.RoundToInt(a_seconds / Time.deltaTime));
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Frame();
        }
    }

    public Transform UiFind(string a_path)
    {
        UICamera[] cameras = UnityEngine.Object.FindObjectsOfType(typeof(UICamera)) as UICamera[];
        foreach (UICamera camera in cameras)
        {
            Transform found = camera.transform.Find(a_path);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public bool Tap(string a_path)
    {
        Transform target = UiFind(a_path);
        bool tapped = target != null && UICamera.Tap(target.gameObject);
        if (!tapped)
        {
            EngineHost.Print(target == null ? "tap: no object " + a_path : "tap: not tappable " + a_path);
        }
        EngineHost.Frame();
        return tapped;
    }

    public bool Drag(string a_path, float a_dx)
    {
        Transform target = UiFind(a_path);
        bool dragged = target != null && UIScrollView.Drag(target.gameObject, a_dx);
        if (!dragged)
        {
            EngineHost.Print("drag: no scroll view " + a_path);
        }
        EngineHost.Frame();
        return dragged;
    }

    public void Swipe(params Vector2[] a_points)
    {
        for (int i = 0; i < a_points.Length; i++)
        {
            TouchSet(a_points[i], i == 0 ? TouchPhase.Began : TouchPhase.Moved);
            EngineHost.Frame();
        }
        TouchSet(a_points[a_points.Length - 1], TouchPhase.Ended);
        EngineHost.Frame();
        // As on a device, an ended touch is gone from Input.touches on the next frame, so the
        // touch list is emptied and one more frame runs.
        Input.TouchesSet(new Touch[0]);
        EngineHost.Frame();
    }

    private static void TouchSet(Vector2 a_world, TouchPhase a_phase)
    {
        Touch touch = new Touch();
        touch.fingerId = 0;
        touch.position = Camera.main.WorldToScreenPoint(new Vector3(a_world.x, a_world.y, 0f));
        touch.phase = a_phase;
        Input.TouchesSet(new Touch[] { touch });
    }

    public void Back()
    {
        // The phone's back button reaches Unity as KeyCode.Escape, so a back press is one Escape
        // key-down and one frame.
        Input.KeyDownSet(KeyCode.Escape);
        EngineHost.Frame();
    }

    public void Pause(bool a_paused)
    {
        EngineHost.ApplicationPause(a_paused);
        EngineHost.Frame();
    }

    public void Quit()
    {
        Application.Quit();
    }

    public List<string> Screen(string a_filter)
    {
        List<string> lines = new List<string>();
        foreach (GameObject root in EngineHost.SceneObjects())
        {
            if (root.transform.parent == null)
            {
                ScreenAdd(lines, root.transform, string.Empty, false);
            }
        }
        return lines.FindAll(line => string.IsNullOrEmpty(a_filter) || line.Contains(a_filter));
    }

    private static void ScreenAdd(List<string> a_lines, Transform a_transform, string a_path, bool a_ui)
    {
        GameObject item = a_transform.gameObject;
        if (!item.activeSelf)
        {
            return;
        }
        if (a_ui)
        {
            UILabel label = item.GetComponent<UILabel>();
            UIWidget widget = item.GetComponent<UIWidget>();
            a_lines.Add("ui " + a_path + (label != null ? " \"" + label.text + "\"" : string.Empty) + (widget != null ? " " + ColorName(widget.color) : string.Empty));
        }
        SpriteRenderer sprite = item.GetComponent<SpriteRenderer>();
        if (sprite != null && sprite.enabled && sprite.sprite != null && sprite.color.a > 0f)
        {
            a_lines.Add("sprite " + item.name + " " + sprite.sprite.name + " " + ColorName(sprite.color) + " " + PositionName(a_transform.position));
        }
        TextMesh text = item.GetComponent<TextMesh>();
        Color textColor = text != null ? text.renderer.material.color : new Color(0f, 0f, 0f, 0f);
        if (text != null && text.renderer.enabled && !string.IsNullOrEmpty(text.text) && textColor.a > 0f)
        {
            a_lines.Add("text " + item.name + " \"" + text.text.Replace("\n", "\\n") + "\" " + ColorName(textColor) + " " + PositionName(a_transform.position));
        }
        bool ui = a_ui || item.GetComponent<UICamera>() != null;
        for (int i = 0; i < a_transform.childCount; i++)
        {
            Transform child = a_transform.GetChild(i);
            ScreenAdd(a_lines, child, a_ui ? a_path + "/" + child.name : child.name, ui);
        }
    }

    private static string ColorName(Color a_color)
    {
        Color32 color = a_color;
        return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
    }

    private static string PositionName(Vector3 a_position)
    {
        return string.Format(CultureInfo.InvariantCulture, "{0:0.00},{1:0.00}", a_position.x, a_position.y);
    }

    private static Vector2 PointParse(string a_text)
    {
        string[] parts = a_text.Split(',');
        return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture));
    }

    // Runs one typed command; returns false once the game has quit.
    public bool Execute(string a_line)
    {
        string line = a_line.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
        {
            return !EngineHost.QuitRequested;
        }
        m_output.WriteLine("> " + line);
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = line.Substring(words[0].Length).Trim();
        switch (words[0])
        {
            case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
            case "tap": Tap(rest); break;
            case "drag":
                {
                    int split = rest.LastIndexOf(' ');
                    Drag(rest.Substring(0, split), float.Parse(rest.Substring(split + 1), CultureInfo.InvariantCulture));
                    break;
                }
            case "touch": Swipe(PointParse(rest)); break;
            case "swipe":
                {
                    List<Vector2> points = new List<Vector2>();
                    for (int i = 1; i < words.Length; i++)
                    {
                        points.Add(PointParse(words[i]));
                    }
                    Swipe(points.ToArray());
                    break;
                }
            case "back": Back(); break;
            case "pause": Pause(true); break;
            case "resume": Pause(false); break;
            case "offline": PhoneNetwork.Online = false; break;
            case "online": PhoneNetwork.Online = true; break;
            case "screen":
                foreach (string shown in Screen(rest))
                {
                    m_output.WriteLine(shown);
                }
                break;
            case "quit": Quit(); break;
            default: m_output.WriteLine("unknown command: " + words[0]); break;
        }
        return !EngineHost.QuitRequested;
    }

    public static int Main(string[] a_args)
    {
        int width = 480, height = 800;
        int seed = Environment.TickCount;
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-player");
        for (int i = 0; i + 1 < a_args.Length; i += 2)
        {
            switch (a_args[i])
            {
                case "--screen":
                    string[] size = a_args[i + 1].Split('x');
                    width = int.Parse(size[0]);
                    height = int.Parse(size[1]);
                    break;
                case "--data": data = a_args[i + 1]; break;
                case "--seed": seed = int.Parse(a_args[i + 1]); break;
                default: Console.Error.WriteLine("usage: --screen WxH --data DIR --seed N"); return 2;
            }
        }
        Player player = new Player(Console.Out, data, width, height, seed);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!player.Execute(line))
            {
                return 0;
            }
        }
        player.Quit();
        return 0;
    }
}
