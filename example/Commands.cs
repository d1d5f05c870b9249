/*
 * Turns one text line into one action on the game's objects. Run splits the line into words,
 * dispatches on the first word and, for most commands, ends with one Host.Frame so the action's
 * effects are in place before the next line. Objects are looked up by Find, which prefers active
 * objects and accepts a Name#k suffix. ShowScreen numbers repeated names among active canvas
 * objects in Host.Objects order, so its Name#k matches Find's as long as no active object of that
 * name lies outside the canvas. The only state kept between lines is the joystick object currently
 * held.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Invector;
using Invector.CharacterController;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// The host's hands and eyes: one command a line, acting on objects by the names `show` prints.
/// A name seen more than once is told apart as Name#2, Name#3... in creation order.
/// </summary>
public class Commands
{
    /// <summary>
    /// Printed by help, after an unknown command word and after a missing-argument error.
    /// </summary>
    public const string Help =
        "commands: click NAME | press NAME [X Y] | drag NAME X Y | release NAME | slider NAME VALUE\n" +
        "          joystick DX DY (0 0 lets go) | wait SECONDS | send NAME METHOD [VALUE] | show [NAME] | quit";

    /// <summary>
    /// Receives every message from the commands; exceptions thrown by the game's own code go to
    /// Debug.LogException instead.
    /// </summary>
    readonly TextWriter output;
    /// <summary>
    /// The joystick object that the last joystick command pressed and has not yet lifted, or null.
    /// </summary>
    GameObject joystickHeld;

    public Commands(TextWriter output) { this.output = output; }

    /// <summary>Starts a play session: scene 0 is registered, loaded and run for one frame.</summary>
    public static void Start()
    {
        Host.Reset();
        Host.RegisterScene(0, Scene0.Build);
        Host.LoadScene(0);
        Host.Frame();
    }

    /// <summary>Runs one command line; false when it asks to quit.</summary>
    public bool Run(string line)
    {
        // A null separator splits on any whitespace, and RemoveEmptyEntries drops the gaps, so "
        // press  Stick 1 2 " gives press, Stick, 1, 2.
        string[] w = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines whose first word starts with # return before the frame, so they
        // cost no game time.
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        try
        {
            // Only the command word is case-insensitive; object and method names in later words
            // must match exactly.
            switch (w[0].ToLowerInvariant())
            {
                case "quit": return false;
                // help, wait, show and unknown words return from inside the switch, so they skip
                // the shared Host.Frame below; wait leaves advancing time to Host.Run.
                case "help": output.WriteLine(Help); return true;
                case "wait": Host.Run(Number(w[1])); return true;
                case "show":
                    if (w.Length > 1) ShowObject(Find(w[1])); else ShowScreen();
                    return true;
                case "click":
                    var button = Find(w[1]).GetComponent<Button>();
                    if (button == null) output.WriteLine(w[1] + " is not a button");
                    else if (!button.Click()) output.WriteLine(w[1] + " can't be tapped now (hidden or not interactable)");
                    break;
                case "press":
                    // Coordinates are read only when both are given: "press Stick 5" has three
                    // words, so X is ignored and the position is (0, 0).
                    Pointer<IPointerDownHandler>(Find(w[1]), w.Length > 3 ? Position(w[2], w[3]) : Vector2.zero, (h, d) => h.OnPointerDown(d));
                    break;
                case "drag":
                    // drag needs both coordinates; a missing one throws IndexOutOfRangeException,
                    // reported as a missing argument.
                    Pointer<IDragHandler>(Find(w[1]), Position(w[2], w[3]), (h, d) => h.OnDrag(d));
                    break;
                case "release":
                    // A finger lifted from a button that has gone away touches nothing.
                    GameObject released = Find(w[1]);
                    // Returning here also skips Pointer's "not on screen" message.
                    if (!released.activeInHierarchy) break;
                    // Up comes before Exit, the order in which a lifted finger leaves a control.
                    Pointer<IPointerUpHandler>(released, Vector2.zero, (h, d) => h.OnPointerUp(d));
                    Pointer<IPointerExitHandler>(released, Vector2.zero, (h, d) => h.OnPointerExit(d));
                    break;
                case "slider":
                    var slider = Find(w[1]).GetComponent<Slider>();
                    // A slider must be active, enabled and interactable to be set.
                    if (slider == null || !slider.isActiveAndEnabled || !slider.interactable) output.WriteLine(w[1] + " is not a slider on screen");
                    else slider.value = Number(w[2]);
                    break;
                case "joystick":
                    Joystick(Number(w[1]), Number(w[2]));
                    break;
                case "send":
                    // Every word after the method name is rejoined with single spaces into one
                    // string argument: "send Player Say hello   there" passes "hello there". With
                    // no value the argument is null.
                    Find(w[1]).SendMessage(w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
                    break;
                default:
                    output.WriteLine("unknown command " + w[0] + "\n" + Help);
                    return true;
            }
            // Every command that breaks out of the switch gets this frame, including one that only
            // printed a message such as "is not a button".
            Host.Frame();
        }
        catch (IndexOutOfRangeException) { output.WriteLine("missing argument\n" + Help); }
        catch (FormatException) { output.WriteLine("not a number in: " + line); }
        catch (KeyNotFoundException e) { output.WriteLine(e.Message); }
        // An exception in the game's own handlers is logged and play goes on, as Unity does.
        catch (Exception e) { Debug.LogException(e); }
        // Every path except quit returns true, errors included, so a bad line never ends the
        // session.
        return true;
    }

    /// <summary>
    /// InvariantCulture makes "0.5" parse the same under any system locale; "0,5" throws
    /// FormatException.
    /// </summary>
    static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);
    static Vector2 Position(string x, string y) => new Vector2(Number(x), Number(y));

    /// <summary>An object by name, or Name#k for the k-th of that name; shown objects come first.</summary>
    public static GameObject Find(string name)
    {
        // A # at index 0 is not a suffix, so "#3" is looked up as it stands.
        int k = 1, hash = name.LastIndexOf('#');
        // When the text after # is not an integer, the whole string, # included, is the name.
        // TryParse has set k to 0 by then, hence the reset to 1.
        if (hash > 0 && int.TryParse(name.Substring(hash + 1), out k)) name = name.Substring(0, hash);
        else k = 1;
        // Counting starts among active objects only: "BuyButton#2" is the second active BuyButton.
        // If fewer than k are active, the count restarts over all objects, hidden ones included.
        // Because Skip of a non-positive count skips nothing, Name#0 gives the first object.
        GameObject g = Host.Objects.Where(o => o.name == name && o.activeInHierarchy).Skip(k - 1).FirstOrDefault()
                       ?? Host.Objects.Where(o => o.name == name).Skip(k - 1).FirstOrDefault();
        return g ?? throw new KeyNotFoundException("no object named " + name + " (show prints the names)");
    }

    /// <summary>
    /// The event carries only a position and no event system. It reaches each component on the
    /// object itself that implements T, not components on children.
    /// </summary>
    void Pointer<T>(GameObject g, Vector2 position, Action<T, PointerEventData> call)
    {
        if (!g.activeInHierarchy) { output.WriteLine(g.name + " is not on screen"); return; }
        var data = new PointerEventData(null) { position = position };
        foreach (T handler in g.GetComponents<T>()) call(handler, data);
    }

    /// <summary>
    /// Any earlier hold is lifted first, so each joystick command is a fresh press followed by one
    /// drag, and "joystick 0 0" only lets go.
    /// </summary>
    void Joystick(float dx, float dy)
    {
        if (joystickHeld != null)
        {
            Pointer<IPointerUpHandler>(joystickHeld, Vector2.zero, (h, d) => h.OnPointerUp(d));
            joystickHeld = null;
        }
        if (dx == 0 && dy == 0) return;
        // The first Joystick found is used. The drag position is (dx, dy) exactly as given, with
        // no offset from the stick's own place.
        var stick = UnityEngine.Object.FindObjectOfType<Joystick>();
        if (stick == null) { output.WriteLine("no joystick on screen"); return; }
        joystickHeld = stick.gameObject;
        Pointer<IPointerDownHandler>(joystickHeld, Vector2.zero, (h, d) => h.OnPointerDown(d));
        Pointer<IDragHandler>(joystickHeld, new Vector2(dx, dy), (h, d) => h.OnDrag(d));
    }

    /// <summary>What a player sees: the texts, buttons and bars on screen, the player and the enemies near.</summary>
    void ShowScreen()
    {
        MenuManager menu = MenuManager.Instance;
        // Prints "?" for the screen when there is no MenuManager instance.
        output.WriteLine($"-- time {Time.time:0.00}s, timeScale {Time.timeScale:0.##}, screen {(menu ? menu.state.ToString() : "?")}");
        // Only active objects whose root object is named Canvas count as on screen.
        List<GameObject> ui = Host.Objects.Where(o => o.activeInHierarchy && o.transform.root.name == "Canvas").ToList();
        var counts = new Dictionary<string, int>();
        // Names are numbered only when repeated, in list order, with numbering starting at 1: two
        // active BuyButtons print as BuyButton#1 and BuyButton#2, and a unique name stays bare.
        // The counter advances once per call, and ToDictionary calls Name once per object.
        string Name(GameObject o) => ui.Count(x => x.name == o.name) > 1 ? o.name + "#" + (counts[o.name] = counts.GetValueOrDefault(o.name) + 1) : o.name;
        var names = ui.ToDictionary(o => o, Name);
        output.WriteLine("texts:   " + string.Join(" | ", ui.Select(o => o.GetComponent<Text>()).Where(t => t && t.text.Length > 0)
            .Select(t => names[t.gameObject] + " \"" + t.text + "\"")));
        output.WriteLine("buttons: " + string.Join(" | ", ui.Select(o => o.GetComponent<Button>()).Where(b => b && b.enabled)
            .Select(b => names[b.gameObject] + (b.interactable ? "" : " (off)"))));
        // A bar is any Image whose object name contains Bar or Fill. Its fill is shown as a
        // percentage: fillAmount 0.42 prints 42%.
        output.WriteLine("bars:    " + string.Join(" | ", ui.Select(o => o.GetComponent<Image>()).Where(i => i && (i.name.Contains("Bar") || i.name.Contains("Fill")))
            .Select(i => names[i.gameObject] + " " + (i.fillAmount * 100).ToString("0") + "%")));
        var sliders = ui.Select(o => o.GetComponent<Slider>()).Where(s => s).ToList();
        if (sliders.Count > 0) output.WriteLine("sliders: " + string.Join(" | ", sliders.Select(s => s.name + " " + s.value.ToString("0.##", CultureInfo.InvariantCulture))));
        var player = vThirdPersonController.instance;
        if (player)
            output.WriteLine($"player:  at {player.transform.position} health {player.currentHealth:0}/{player.maxHealth:0} stamina {player.currentStamina:0}/{player.maxStamina:0}");
        // Dead enemies are excluded from both counts.
        var zombies = UnityEngine.Object.FindObjectsOfType<v_AIController>().Where(z => !z.isDead).ToList();
        var stalkers = UnityEngine.Object.FindObjectsOfType<EnemyBot>().Where(s => !s.isDead).ToList();
        if (player && zombies.Count + stalkers.Count > 0)
        {
            // The zombies are cast to Component so both kinds go into one sequence. The nearest is
            // chosen by straight-line distance to the player.
            Component nearest = zombies.Select(z => (Component)z).Concat(stalkers).OrderBy(e => Vector3.Distance(e.transform.position, player.transform.position)).First();
            output.WriteLine($"enemies: {zombies.Count} zombies, {stalkers.Count} stalkers, nearest {nearest.name} at {nearest.transform.position}, "
                             + $"{Vector3.Distance(nearest.transform.position, player.transform.position):0.0} away");
        }
    }

    /// <summary>A component's public values: numbers, flags, texts, vectors and the names of what it points at.</summary>
    static string Fields(MonoBehaviour m)
    {
        var values = new List<string>();
        // Only public instance fields are read; properties and non-public fields never appear.
        foreach (var f in m.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
        {
            object v = f.GetValue(m);
            // The first matching arm wins. Floats are printed with at most two decimals. Unity
            // object references print their name, and a null reference prints "none". Any other
            // type, such as a list or an array, is left out.
            string text = v switch
            {
                float x => x.ToString("0.##", CultureInfo.InvariantCulture),
                bool or int or string or Enum or Vector3 or Vector2 => v.ToString(),
                UnityEngine.Object o => o ? o.name : "none",
                _ => null
            };
            if (text != null) values.Add(f.Name + " " + text);
        }
        // With no printable field the result is empty, so the component's line ends at its type
        // name.
        return values.Count == 0 ? "" : ": " + string.Join(", ", values);
    }

    void ShowObject(GameObject g)
    {
        output.WriteLine($"{g.name}: {(g.activeInHierarchy ? "shown" : "hidden")}, at {g.transform.position}, rotation {g.transform.eulerAngles}, tag {g.tag}");
        foreach (Component c in g.GetComponents<Component>())
        {
            // Arm order decides the detail shown: Text, Image, Button, Slider and vCharacter are
            // matched before the general MonoBehaviour arm, so those components show their
            // specific value instead of their field list.
            string detail = c switch
            {
                Text t => " \"" + t.text + "\"",
                Image i => " sprite " + (i.sprite ? i.sprite.name : "none") + ", fill " + (i.fillAmount * 100).ToString("0") + "%",
                Button b => b.interactable ? " interactable" : " not interactable",
                Slider s => " value " + s.value.ToString("0.##", CultureInfo.InvariantCulture),
                vCharacter ch => $" health {ch.currentHealth:0}/{ch.maxHealth:0}",
                AudioSource a => " clip " + (a.clip ? a.clip.name : "none") + (a.isPlaying ? ", playing" : "") + ", volume " + a.volume.ToString("0.##", CultureInfo.InvariantCulture),
                Renderer r => r.gameObject.activeInHierarchy ? " shown" : " hidden",
                MonoBehaviour m => Fields(m),
                _ => ""
            };
            output.WriteLine("  " + c.GetType().Name + detail);
        }
    }
}
