/*
 * Drives the scene from text commands: it hooks sound output, builds the scene, and then reads
 * standard input until it ends. Play handles each line and returns false for a line it cannot use,
 * which is then reported as an error. Frames only advance on a frames command, so keys, mouse and
 * scroll typed earlier take effect together in the next frame.
 */
using System;
using System.Globalization;
using TMPro;
using UnityEngine;

// The start: builds the game's scene and plays it from the commands typed on standard input.
Engine.SoundPlayed += (source, clip, volume) => Console.WriteLine($"sound {clip.name} at volume {volume:0.00} from {source.gameObject.name}");
// The sound handler above is attached first, so sounds played while the scene is built are printed
// too.
GameScene.Build();
Console.WriteLine("Scene built. Commands: press KEY, release KEY, down, up, mouse X Y, scroll DY, frames N, show PATH");

string line;
while ((line = Console.ReadLine()) != null)
{
    // Empty entries are dropped, so repeated spaces between words do not count as words.
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0 || words[0].StartsWith('#'))
    {
        continue;
    }
    if (!Play(words))
    {
        Console.WriteLine($"error: not understood: {line.Trim()}");
    }
}

static bool Play(string[] words)
{
    // Every word after the command is parsed as a number in the invariant culture, so "0.5" works
    // whatever the local settings. One bad word empties the array, so "mouse 10 abc" fails the
    // count check below. "show" skips parsing because its words form a path.
    float[] numbers = new float[words.Length - 1];
    for (int i = 1; i < words.Length; i++)
    {
        if (words[0] != "show" && !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i - 1]))
        {
            numbers = new float[0];
            break;
        }
    }
    switch (words[0])
    {
        case "press":
        case "release":
            // The key must be spelled as a KeyCode member, matching case; extra words make the
            // line fail.
            if (words.Length != 2 || !Enum.TryParse(words[1], out KeyCode key))
            {
                return false;
            }
            Engine.SetKey(key, words[0] == "press");
            return true;
        case "down":
        case "up":
            // Any words after down or up are ignored.
            Engine.SetMouseButton(words[0] == "down");
            return true;
        case "mouse":
            if (numbers.Length != 2)
            {
                return false;
            }
            Engine.SetMousePosition(numbers[0], numbers[1]);
            return true;
        case "scroll":
            if (numbers.Length != 1)
            {
                return false;
            }
            Engine.Scroll(numbers[0]);
            return true;
        case "frames":
            // The float check needs one number, and int.TryParse also rejects fractions, so
            // "frames 2.5" fails. A count of zero or less runs no frames.
            if (numbers.Length != 1 || !int.TryParse(words[1], out int count))
            {
                return false;
            }
            // The loop stops early once Debug.Break has paused play; later frames commands then
            // run nothing.
            for (int i = 0; i < count && !Engine.Paused; i++)
            {
                Engine.RunFrame();
            }
            if (Engine.Paused)
            {
                Console.WriteLine($"play is paused (Debug.Break); cursor visible: {Cursor.visible}");
            }
            return true;
        case "show":
            // The path words are joined with single spaces, so names with spaces such as "Main
            // Camera" can be found.
            string path = string.Join(' ', words, 1, words.Length - 1);
            GameObject shown = Engine.Find(path);
            if (shown == null)
            {
                Console.WriteLine($"error: no object {path}");
                // Returns true so the line is not also reported as not understood.
                return true;
            }
            Show(shown);
            return true;
        default:
            return false;
    }
}

static void Show(GameObject shown)
{
    Vector3 position = shown.transform.position;
    // Screen positions come from whichever camera Camera.main returns.
    Vector3 screen = Camera.main.WorldToScreenPoint(position);
    Console.WriteLine($"{shown.name}: active {shown.activeInHierarchy}, layer {LayerMask.LayerToName(shown.layer)}, "
        + $"at ({position.x:0.000}, {position.y:0.000}), screen ({screen.x:0}, {screen.y:0}), x scale {shown.transform.localScale.x}");
    Describe<SpriteRenderer>(shown, r => $"sprite {r.sprite}, colour {r.color}, sorting layer {r.sortingLayerName}");
    Describe<Animator>(shown, a => $"playing {a.CurrentState}");
    Describe<AudioSource>(shown, a => a.isPlaying ? "playing" : "paused");
    Describe<TextMeshPro>(shown, t => $"\"{t.text.Replace("\n", "\\n")}\", colour {t.color}");
    Describe<Camera>(shown, c => $"size {c.orthographicSize:0.00}, background {c.backgroundColor}");
    Describe<LineRenderer>(shown, l => $"from {l.GetPosition(0)} to {l.GetPosition(l.positionCount - 1)}, colours {l.startColor} {l.endColor}");
    Describe<Rigidbody2D>(shown, r => $"velocity {r.velocity}, spin {r.angularVelocity:0.00}");
    Describe<Joint2D>(shown, j => $"holding, breaks above {j.breakForce}");
    Describe<ParticleSystem>(shown, p => p.isPlaying ? "playing" : "stopped");
    Describe<Collider2D>(shown, c => $"enabled {c.enabled}, trigger {c.isTrigger}");
    Describe<ShowHint>(shown, h => $"enabled {h.enabled}");
}

static void Describe<T>(GameObject shown, Func<T, string> describe) where T : Component
{
    // GetComponent also matches subclasses, so the Collider2D line reports a CircleCollider2D.
    T component = shown.GetComponent<T>();
    if (component != null)
    {
        Console.WriteLine($"  {typeof(T).Name}: {describe(component)}");
    }
}
