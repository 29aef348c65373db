// The start: does the engine's part for the scripts in src/ and no more. It builds each scene in
// code (no scene files), runs frames of the stand-in engine in stubs/, turns typed keys into key
// presses and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Play
{
    // One letter an object; P is the player. The camera stops at y 0, 10, 20 and 30, and each
    // level is the ten rows around its stop. The top row is y 34.
    const string SampleScene = @"
#########4########
#................#
#................#
#................#
#................#
#................#
#................#
#................#
#................#
#########.########
#########3########
#................#
#................#
#................#
#................#
#................#
#................#
#................#
#................#
#########.########
#########2########
#.d......D########
####B#############
#.j......#.f.#####
#..P..b..#...WWWm#
#........#...#####
####O#####.......#
#...X.NN.........#
#.........IIIII..#
########1#########
########.#########
#................#
#................#
#................#
#................#
#................#
#................#
#................#
#................#
##################";

    static readonly Dictionary<char, string> Abilities = new Dictionary<char, string>
    {
        ['j'] = "Jump", ['b'] = "PushBoulder", ['d'] = "Door", ['m'] = "Melt", ['f'] = "FreezeWater"
    };

    public static string Scene;
    public static bool Quit;
    static Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    static readonly List<GameObject> slots = new List<GameObject>();
    static readonly List<Image> icons = new List<Image>();
    static GameObject textBox;
    static Sprite selectedBorder;
    static PlayerCamera cam;
    static int width;

    static Play()
    {
        SceneManager.sceneLoaded += Build;
        Application.quitting += () => Quit = true;
    }

    public static void Main()
    {
        Start();
        Console.Write(Screen());
        for (string line; !Quit && (line = Console.ReadLine()) != null;)
        {
            Type(line);
            if (!Quit) Console.Write(Screen());
        }
    }

    public static void Start()
    {
        Quit = false;
        SceneManager.LoadScene("MainMenu");
        Engine.Frame();
    }

    static void Build(string scene)
    {
        if (scene == "SampleScene")
        {
            Load(34, SampleScene.Trim().Split('\n'));
            return;
        }
        Scene = scene;
        UIButton ui = new GameObject(scene).AddComponent<UIButton>();
        buttons = scene == "MainMenu"
            ? new Dictionary<string, Action> { ["start"] = ui.StartGame, ["quit"] = ui.QuitGame }
            : new Dictionary<string, Action> { ["menu"] = ui.BackToMenu, ["quit"] = ui.QuitGame };
    }

    /// <summary>In a menu a line names a button; in the level each letter is a key, held for
    /// 8 frames, then 60 more frames run.</summary>
    public static void Type(string line)
    {
        line = line.Trim().ToLowerInvariant();
        if (Scene != "SampleScene")
        {
            if (buttons.TryGetValue(line, out Action press))
            {
                press();
                Run(2);
            }
            return;
        }
        foreach (char c in line.Where(c => "wasdeqr123456".Contains(c)))
        {
            KeyCode key = Enum.Parse<KeyCode>(char.IsDigit(c) ? "Alpha" + c : char.ToUpper(c).ToString());
            Engine.Press(key);
            Run(8);
            Engine.Release(key);
            Run(60);
        }
    }

    static void Run(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Frame();
    }

    /// <summary>Builds SampleScene, from an empty scene, out of a map whose first row lies at y
    /// <paramref name="top"/> and whose first column at x -9.</summary>
    public static void Load(int top, params string[] rows)
    {
        Engine.Clear();
        Scene = "SampleScene";
        width = rows.Max(r => r.Length);
        int playerRow = Array.FindIndex(rows, r => r.Contains('P'));
        GameObject player = Tile("Player", 'P', false, rows[playerRow].IndexOf('P') - 9, top - playerRow);
        cam = Set(new GameObject("Main Camera").AddComponent<PlayerCamera>(), ("moveSpeed", 1f));

        UIManager ui = new GameObject("Canvas").AddComponent<UIManager>();
        Sprite normalBorder = new Sprite("normalBorder");
        selectedBorder = new Sprite("selectedBorder");
        slots.Clear();
        icons.Clear();
        for (int i = 0; i < 6; i++)
        {
            GameObject slot = new GameObject("Slot");
            slot.SetActive(false);
            slot.AddComponent<Image>().sprite = normalBorder;
            slots.Add(slot);
            GameObject icon = new GameObject("Icon");
            icon.SetActive(false);
            icon.transform.SetParent(slot.transform);
            icons.Add(icon.AddComponent<Image>());
        }
        textBox = new GameObject("TextBox");
        textBox.SetActive(false);
        Set(ui, ("originalSlotImages", icons.ToList()), ("textboxText", textBox.AddComponent<TextMeshProUGUI>()), ("textBox", textBox),
            ("eIndicator", new GameObject("E")), ("normalBorder", normalBorder), ("selectedBorder", selectedBorder));

        GameObject level = new GameObject("Interactables");
        Set(player.AddComponent<Player>(), ("currentInteractables", level), ("playerCollider", player.GetComponent<Collider2D>()),
            ("playerCam", cam), ("uiManager", ui), ("animator", player.AddComponent<Animator>()), ("moveSpeed", 0.25f), ("bufferFrames", 5f));
        foreach (string sound in new[] { "Jump", "BoulderSfx", "DoorSfx", "Melt", "Freeze" })
            new GameObject(sound).AddComponent<AudioSource>();

        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        GameObject ice = Tile("Ice", 'I', true, 0, 0, "Ice"), water = Tile("Water", 'W', false, 0, 0, "Water");
        ice.transform.SetParent(prefabs.transform);
        water.transform.SetParent(prefabs.transform);
        Texts(ice.AddComponent<Ice>(), "The ice melted away!", "A block of ice.", ("water", water));
        Texts(water.AddComponent<Water>(), "The water froze over!", "Deep water blocks the way.", ("ice", ice));

        for (int r = 0; r < rows.Length; r++)
            for (int c = 0; c < rows[r].Length; c++)
            {
                int x = c - 9, y = top - r;
                char letter = rows[r][c];
                GameObject o = letter switch
                {
                    '#' => Tile("Wall", '#', false, x, y),
                    'N' => Tile("NonPlacable", 'N', true, x, y, "NonPlacable"),
                    'I' => GameObject.Instantiate(ice, new Vector3(x, y, 0), Quaternion.identity),
                    'W' => GameObject.Instantiate(water, new Vector3(x, y, 0), Quaternion.identity),
                    >= '1' and <= '4' => Tile("Finish" + letter, letter, true, x, y, "LevelEnd"),
                    'B' or 'O' or 'D' or 'X' => Tile("Obstacle", letter, false, x, y, letter == 'X' ? "Spikes" : "Untagged"),
                    'j' or 'b' or 'd' or 'm' or 'f' => Tile("Monster", letter, false, x, y),
                    _ => null
                };
                if (o == null || letter == '#' || letter == 'N') continue;
                o.transform.SetParent(level.transform);
                if (letter == 'B') Texts(o.AddComponent<Barrier>(), "You jumped over the barrier!", "A tall barrier blocks the way.", ("jumpSpeed", 1f));
                if (letter == 'D') Texts(o.AddComponent<Door>(), "The door swung open!", "A locked door blocks the way.");
                if (letter == 'O')
                {
                    o.transform.position = new Vector3(x, y, -1);
                    Texts(o.AddComponent<Boulder>(), "You pushed the boulder!", "A heavy boulder blocks the way.", ("boulderSpeed", 0.25f));
                }
                if (letter == 'X')
                    Texts(o.AddComponent<Spikes>(), "", "Sharp spikes block the way.", ("flattenedSpikes", new Sprite("x")),
                        ("spriteRenderer", o.GetComponent<SpriteRenderer>()), ("collider2D", o.GetComponent<Collider2D>()));
                if (Abilities.TryGetValue(letter, out string ability))
                    Texts(o.AddComponent<Monster>(), $"The {ability} monster joined your party!", "Your party is full.",
                        ("ability", ability), ("uiSprite", new Sprite(ability)));
            }
    }

    /// <summary>An object with a blank sprite named by its map letter and a collider.</summary>
    static GameObject Tile(string name, char letter, bool trigger, int x, int y, string tag = "Untagged")
    {
        GameObject o = new GameObject(name) { tag = tag };
        o.transform.position = new Vector3(x, y, 0);
        o.AddComponent<SpriteRenderer>().sprite = new Sprite(letter.ToString());
        o.AddComponent<Collider2D>().isTrigger = trigger;
        return o;
    }

    static void Texts<T>(T script, string success, string failure, params (string, object)[] fields) =>
        Set(script, fields.Append(("successText", success)).Append(("failureText", failure)).ToArray());

    /// <summary>Sets inspector fields, as the scene would.</summary>
    static T Set<T>(T script, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
        return script;
    }

    /// <summary>A menu's name and buttons, or the camera's ten rows in map letters, then the level,
    /// the party slots (the selected one marked *) and the textbox text while it shows.</summary>
    public static string Screen()
    {
        if (Scene != "SampleScene") return $"{Scene}\nButtons: {string.Join(", ", buttons.Keys)}\n";
        var screen = new StringBuilder();
        Vector3 player = Player.instance.transform.position;
        int cameraY = Mathf.RoundToInt(cam.transform.position.y);
        for (int y = cameraY + 4; y > cameraY - 6; y--)
        {
            for (int x = -9; x < width - 9; x++)
                screen.Append(x == Mathf.RoundToInt(player.x) && y == Mathf.RoundToInt(player.y) ? 'P'
                    : Physics2D.OverlapPoint(new Vector3(x, y, 0))?.GetComponent<SpriteRenderer>().sprite.name[0] ?? '.');
            screen.Append('\n');
        }
        screen.Append($"Level {Mathf.RoundToInt(cameraY / 10f) + 1}  Party:");
        for (int i = 0; i < slots.Count; i++)
            if (slots[i].activeSelf)
                screen.Append($" [{(icons[i].gameObject.activeSelf ? icons[i].sprite.name : " ")}{(slots[i].GetComponent<Image>().sprite == selectedBorder ? "*" : "")}]");
        if (textBox.activeSelf) screen.Append("  Text: " + textBox.GetComponent<TextMeshProUGUI>().text);
        return screen.Append('\n').ToString();
    }
}
