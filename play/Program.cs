/*
 * Drives the game from standard input. Start registers the scene builders, queues MenuScene and
 * runs one frame to build it. Each later line goes through Do, which turns it into Input state and
 * Engine frames, and Screen's summary is then printed. A command that throws prints only its
 * message, and the loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the engine's part (builds the scenes, runs frames, passes typed input and button presses)
/// and prints a line of what the screen shows after each command.
/// </summary>
public static class Program
{
    /// <summary>
    /// Only objects with these names are counted, after Screen strips (Clone) from pool copies;
    /// anything else appears only through labels or the ship.
    /// </summary>
    static readonly string[] shown = { "Enemy1", "Enemy2", "Enemy3", "Boss", "Bullet", "BulletEnemy", "Coin", "Gift",
        "[Explosion]Egg", "[Explosion]Dead", "Life", "Shield", "Main", "Options", "ExitPopup", "GameOver", "Victory", "Settings" };

    public static void Main()
    {
        Console.WriteLine(Start());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Console.WriteLine(Do(line));
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    public static string Start()
    {
        Scenes.Register();
        Application.LoadLevel("MenuScene");
        // LoadLevel only queues the scene, so this frame is what builds it and sends Start before
        // the first summary.
        Engine.Frame();
        return Screen();
    }

    public static string Do(string command)
    {
        var words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "tap":
                // A button press: the public handler of that name on the active behaviour that has it.
                var button = Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(b => b.GetType().GetMethod(words[1]) != null);
                if (button == null) return "no button " + words[1];
                Engine.Send(button, words[1]);
                Engine.Frame();
                break;
            case "key":
                // Frame clears keysDown at its end, so the key is down for exactly this one frame.
                Input.keysDown.Add(Enum.Parse<KeyCode>(words[1]));
                Engine.Frame();
                break;
            case "drag":
                var ship = Object.FindObjectOfType<SpaceShip>();
                if (ship == null) return "no ship";
                var camera = Object.FindObjectOfType<Camera>();
                // Pixels per world unit: with the stub camera, 960 / (2 * 4.8) = 100, so a ship at
                // (0, -3.8) under a camera at the origin starts the drag at pixel (320, 100).
                float scale = camera.pixelHeight / (2 * camera.orthographicSize);
                var from = (ship.transform.position - camera.transform.position) * scale + new Vector3(camera.pixelWidth / 2, camera.pixelHeight / 2);
                Input.mouseHeld = true;
                // 51 frames: the first one presses at the ship's own point, and the rest move x in
                // even steps to the target while y stays the same.
                for (int i = 0; i <= 50; i++)
                {
                    Input.mousePosition = Vector3.Lerp(from, new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), from.y), i / 50f);
                    Engine.Frame();
                }
                // The extra frame after release is the one in which the pressed object gets
                // OnMouseUp.
                Input.mouseHeld = false;
                Engine.Frame();
                break;
            case "wait":
                // Frames are 0.02 s long, so wait 1 runs 50 frames.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            default:
                return "commands: tap METHOD, key Escape, drag X, wait S";
        }
        return Screen();
    }

    /// <summary>
    /// The scene; the labels shown; the ship; and how many of each moving part, icon and open panel there are.
    /// </summary>
    public static string Screen()
    {
        var active = Engine.objects.Where(g => g.activeInHierarchy).ToList();
        var labels = active.Select(g => g.GetComponent<UILabel>()?.text ?? g.GetComponent<tk2dTextMesh>()?.text).Where(t => !string.IsNullOrEmpty(t));
        var ship = active.Select(g => g.GetComponent<SpaceShip>()).FirstOrDefault(s => s != null);
        // Index i lines up with active because Select keeps order; positions are local, so panels
        // parked 500 or more from their parent are not counted.
        var counts = active.Select(g => g.name.Replace("(Clone)", ""))
            .Where((name, i) => shown.Contains(name) && Math.Abs(active[i].transform.localPosition.x) < 500 && Math.Abs(active[i].transform.localPosition.y) < 500)
            .GroupBy(name => name).Select(g => g.Key + " " + g.Count());
        var parts = new[] { Engine.scene, string.Join(", ", labels), ship == null ? null : "ship " + ship.transform.position + " " + ship.shipSprite.spriteName, string.Join(", ", counts) };
        return string.Join(" | ", parts.Where(p => !string.IsNullOrEmpty(p)));
    }
}
