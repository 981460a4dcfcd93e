using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Turns typed lines into the input the engine would give: clicks, actions, key presses, contacts
/// and waits. Each command is followed by a second of frames.
/// </summary>
public static class Commands
{
    private const string Usage = "commands: click NAME [value] | press ACTION [x y] | release ACTION | key"
        + " | touch NAME | leave NAME | hit NAME | wait SECONDS | look";

    public static void Run(string line, TextWriter output)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var arg = words.Length > 1 ? words[1] : null;
        GameObject Target() => Find(arg) ?? throw new ArgumentException($"no active object named {arg}");
        try
        {
            switch (words.FirstOrDefault())
            {
                case "click": Click(Target(), words.Length > 2 ? Number(words[2]) : null); break;
                case "press": Action(arg).Perform(words.Length > 3 ? new Vector2(Number(words[2]), Number(words[3])) : (object)1f); break;
                case "release": Action(arg).Cancel(); break;
                case "key": Keyboard.current.Press(); break;
                case "touch": Meet(Target(), "OnTriggerEnter2D"); break;
                case "leave": Meet(Target(), "OnTriggerExit2D"); break;
                case "hit": Hit(Target()); break;
                case "wait": Engine.Seconds(Number(arg)); break;
                case "look": output.Write(Look()); break;
                default: output.WriteLine(Usage); return;
            }
        }
        catch (Exception e)
        {
            output.WriteLine($"{line}: {e.Message}");
            return;
        }
        Engine.Seconds(1);
    }

    /// <summary>
    /// The active object of the open scene with this name, or null.
    /// </summary>
    public static GameObject Find(string name) =>
        Engine.SceneObjects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    /// <summary>
    /// The stand-in for the screen: each active object of the open scene with its position, a
    /// scale other than 1, its Animator's true bools and any text or slider value; then the music
    /// playing.
    /// </summary>
    public static string Look()
    {
        var text = new StringBuilder();
        foreach (var o in Engine.SceneObjects.Where(o => o.activeInHierarchy))
        {
            var p = o.transform.position;
            text.Append(FormattableString.Invariant($"{o.name} ({p.x:0.##}, {p.y:0.##})"));
            if (o.transform.localScale.x != 1) text.Append(FormattableString.Invariant($" x{o.transform.localScale.x:0.##}"));
            var animator = o.GetComponent<Animator>();
            if (animator != null && animator.TrueBools.Any()) text.Append(" " + string.Join(" ", animator.TrueBools));
            var label = o.GetComponent<TextMeshProUGUI>();
            var slider = o.GetComponent<Slider>();
            if (label != null) text.Append($" \"{label.text}\"");
            else if (slider != null) text.Append(FormattableString.Invariant($" {slider.value:0.##}"));
            text.AppendLine();
        }
        var music = UnityEngine.Object.FindFirstObjectByType<MusicController>()?.GetComponent<AudioSource>();
        if (music != null && music.isPlaying)
            text.AppendLine(FormattableString.Invariant($"Music \"{music.clip.name}\" volume {music.volume:0.##}"));
        return text.ToString();
    }

    /// <summary>
    /// Pointer enter and down reach the enabled pointer handlers, then the button's onClick runs
    /// if it is interactable, as the event system does; a value given moves a slider there.
    /// </summary>
    private static void Click(GameObject target, float? value)
    {
        if (target.GetComponent<IPointerEnterHandler>() is Behaviour { isActiveAndEnabled: true } enter)
            ((IPointerEnterHandler)enter).OnPointerEnter(new PointerEventData());
        if (target.GetComponent<IPointerDownHandler>() is Behaviour { isActiveAndEnabled: true } down)
            ((IPointerDownHandler)down).OnPointerDown(new PointerEventData());
        var slider = target.GetComponent<Slider>();
        if (slider != null && value != null) slider.value = value.Value;
        var button = target.GetComponent<Button>();
        if (button != null && button.interactable) button.onClick.Invoke();
    }

    /// <summary>
    /// An action of the "Player" map of InputHandler's controls asset.
    /// </summary>
    private static InputAction Action(string name)
    {
        var controls = (InputActionAsset)typeof(InputHandler).GetField("playerControls", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Singleton<InputHandler>.Instance);
        return controls.FindActionMap("Player").FindAction(name);
    }

    /// <summary>
    /// The player and the target each get the trigger message with the other's collider.
    /// </summary>
    private static void Meet(GameObject target, string message)
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        player.SendMessage(message, target.GetComponent<Collider2D>());
        target.SendMessage(message, player.GetComponent<Collider2D>());
    }

    /// <summary>
    /// The player lands on the target: both get OnCollisionEnter2D with the other.
    /// </summary>
    private static void Hit(GameObject target)
    {
        var player = GameObject.FindGameObjectWithTag("Player");
        player.SendMessage("OnCollisionEnter2D", new Collision2D(target));
        target.SendMessage("OnCollisionEnter2D", new Collision2D(player));
    }

    private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
