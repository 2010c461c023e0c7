/*
 * Runs the game as a console program: Main boots StartScene through Host, then reads one command
 * per line until input ends or the game quits. Each command becomes one of three things: frames
 * run by Host.Frame with keys held, messages sent to the objects that would receive Input System
 * actions, or a button's onClick. After each command, Show prints the scene name, non-empty
 * labels, the fade overlay's opacity, the HP bar's fill and the buttons on screen. Map instead
 * prints a 25 by 15 character grid of the 32-unit tiles and objects around the camera.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host: does Unity's part. It loads StartScene, runs frames at 1/60 s and turns typed
/// commands into held keys, Input System actions and button clicks, then prints what a player
/// would see.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Boot();
        Show();
        string line;
        while (!Host.quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
        }
    }

    /// <summary>
    /// Loads StartScene and runs its first frame.
    /// </summary>
    public static void Boot()
    {
        Scenes.Register();
        // LoadScene only records the name; Host builds StartScene at the end of the Frame call
        // below, so the new objects' Start and Update first run in the next frame.
        SceneManager.LoadScene("StartScene");
        Host.Frame();
    }

    /// <summary>
    /// Carries out one typed command, then shows the screen.
    /// </summary>
    public static void Command(string line)
    {
        // Empty entries are dropped, so extra spaces do not matter, and a blank line returns
        // before Show prints anything.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        var keys = new KeyCode[0];
        try
        {
            if (words.Length == 0)
            {
                return;
            }
            if (words[0] == "wait" || words[0] == "hold")
            {
                // The frame count is the last word: "hold d+right 30" holds D and RightArrow for
                // 30 frames, "wait 10" runs 10 frames with nothing held, and a bare "wait" fails
                // to parse "wait" and falls to help.
                frames = int.Parse(words[words.Length - 1]);
            }
            if (words[0] == "hold" || words[0] == "press")
            {
                // Keys are joined by '+' and matched to KeyCode names ignoring case, so "press p"
                // gives KeyCode.P; a name that is not in KeyCode throws ArgumentException.
                keys = words[1].Split('+').Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            words = new[] { "help" };
        }

        switch (words[0])
        {
            case "wait":
            case "hold":
                Frames(frames, keys);
                break;
            case "press":
                // Press holds the keys for one frame, then runs a frame with none held, so they
                // are released and a later press registers as a new GetKeyDown.
                Frames(1, keys);
                Frames(1);
                break;
            case "activate":
                // The Activate action reaches the objects whose PlayerInput sends it.
                foreach (var go in Receivers<Tutorial>().Concat(Receivers<Repairable>()))
                {
                    go.SendMessage("OnActivate");
                }
                Frames(1);
                break;
            case "pause":
                foreach (var go in Receivers<HUD>())
                {
                    go.SendMessage("OnPause");
                }
                Frames(1);
                break;
            case "click":
                // Names match ignoring case and the first button found wins; "click" with no name
                // matches nothing.
                var button = Array.Find(UnityEngine.Object.FindObjectsOfType<Button>(), b => words.Length > 1 && b.gameObject.name.Equals(words[1], StringComparison.OrdinalIgnoreCase));
                if (button == null)
                {
                    Console.WriteLine("no such button on screen");
                    return;
                }
                button.onClick.Invoke();
                Frames(1);
                break;
            case "map":
                Map();
                return;
            default:
                Console.WriteLine("commands: wait N | hold KEYS N | press KEY | activate | pause | click NAME | map");
                return;
        }
        Show();
    }

    private static IEnumerable<GameObject> Receivers<T>() where T : Component
    {
        // Distinct keeps an object carrying several T components from being listed twice.
        return UnityEngine.Object.FindObjectsOfType<T>().Select(c => c.gameObject).Distinct();
    }

    private static void Frames(int frames, params KeyCode[] held)
    {
        // The loop stops as soon as a frame sets Host.quit, so a quit during "wait 600" skips the
        // remaining frames.
        for (int i = 0; i < frames && !Host.quit; i++)
        {
            Host.Frame(held);
        }
    }

    /// <summary>
    /// The scene, each text on screen, the HP bar's fill and the buttons.
    /// </summary>
    private static void Show()
    {
        if (Host.quit)
        {
            Console.WriteLine("(quit)");
            return;
        }
        var parts = new List<string> { "[" + Host.sceneName + "]" };
        // Only labels with non-empty text are printed, each as "name: text".
        parts.AddRange(UnityEngine.Object.FindObjectsOfType<TextMeshProUGUI>().Where(l => l.text != "").Select(l => l.gameObject.name + ": " + l.text));
        // The fade is shown only while the overlay's object is active; an alpha of 0.5 prints
        // "fade: 50%".
        if (Game.instance != null && Game.instance.sceneTransitioner._overlay.gameObject.activeSelf)
        {
            parts.Add("fade: " + (int)Math.Round(Game.instance.sceneTransitioner._overlay.color.a * 100) + "%");
        }
        var hud = UnityEngine.Object.FindObjectOfType<HUD>();
        if (hud != null)
        {
            // The fill is read from anchorMax.x: 0.75 prints "HP bar: 75%".
            parts.Add("HP bar: " + (int)Math.Round(hud.playerHPBar.rectTransform.anchorMax.x * 100) + "%");
        }
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>().Select(b => b.gameObject.name).ToArray();
        if (buttons.Length > 0)
        {
            parts.Add("buttons: " + string.Join(", ", buttons));
        }
        Console.WriteLine(string.Join(" | ", parts));
    }

    /// <summary>
    /// The tiles around the camera, with the player, bots, enemies, stations and ore pieces.
    /// </summary>
    private static void Map()
    {
        var generator = UnityEngine.Object.FindObjectOfType<LevelGenerator>();
        if (generator == null || Camera.main == null)
        {
            Console.WriteLine("no map in " + Host.sceneName);
            return;
        }
        // Later Mark calls overwrite earlier ones on the same tile, so the player's '@' wins over
        // everything and a rock's 'O' over a station, bot, enemy or ore piece.
        var marks = new Dictionary<(int, int), char>();
        Mark<Collectible>(marks, c => '*');
        Mark<Enemy>(marks, e => 'E');
        Mark<FollowPlayer>(marks, f => f.repairable.isFunctioning ? 'B' : 'b');
        Mark<PlayerUpgrade>(marks, p => 'S');
        Mark<Wall>(marks, w => 'O');
        Mark<PlayerMovement>(marks, p => '@');
        var centre = Camera.main.transform.position;
        // Floor division by the 32-unit tile size maps a position to its tile: x = 976 gives 30,
        // and x = -1 gives -1.
        int cx = Mathf.FloorToInt(centre.x / 32), cy = Mathf.FloorToInt(centre.y / 32);
        // Fifteen rows from cy + 7 down to cy - 7, so higher y prints first, each with 25 columns
        // from cx - 12 to cx + 12.
        for (int y = cy + 7; y >= cy - 7; y--)
        {
            var row = new char[25];
            for (int x = cx - 12; x <= cx + 12; x++)
            {
                // A marked object hides the tile under it; otherwise the tile id read from the
                // generator's tileMap picks the character.
                row[x - cx + 12] = marks.TryGetValue((x, y), out var mark) ? mark : Tile(new TileData(generator.tileMap.GetTileData(x, y)).tileId);
            }
            Console.WriteLine(new string(row));
        }
        Console.WriteLine("@ you  B/b bot (repaired/broken)  E enemy  S station  * ore piece  O rock  . floor  # wall  = wall top  i/s/g iron/silver/gold");
    }

    private static void Mark<T>(Dictionary<(int, int), char> marks, Func<T, char> mark) where T : Component
    {
        foreach (var component in UnityEngine.Object.FindObjectsOfType<T>())
        {
            var p = component.transform.position;
            marks[(Mathf.FloorToInt(p.x / 32), Mathf.FloorToInt(p.y / 32))] = mark(component);
        }
    }

    private static char Tile(int id)
    {
        // A negative id prints as a blank.
        if (id < 0)
        {
            return ' ';
        }
        if (id < 7)
        {
            return '.';
        }
        if (id < 14)
        {
            return '#';
        }
        if (id >= 35 && id < 42)
        {
            return '=';
        }
        // The remaining ids cycle in bands of seven: 20 gives (6 % 28) / 7 = 0, 'i'; 23 gives 1,
        // 's'; 30 gives 2, 'g'; 44 gives 30 % 28 = 2, then 0, 'i'.
        return "isg"[(id - 14) % 28 / 7];
    }
}
