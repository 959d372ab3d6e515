/*
 * Drives the simulated engine from typed command lines. Start hooks Stage's builder to scene
 * loads, loads Stage and runs one frame. After that, each Run call parses one line and either
 * advances frames, feeds Input, sends a trigger contact, or reaches into objects by reflection.
 * Objects are named by a root name plus a child path, components by their type name, and "-" picks
 * a static type. A failure comes back as a "cannot do" line instead of an exception.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the engine's side from typed commands: frames, keys, axes, clicks, trigger contacts, and the calls that
/// buttons, signals and animation events make. README lists the commands.
/// </summary>
public static class Host
{
    private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

    /// <summary>Starts as a new process: the Stage scene is loaded and its first frame run.</summary>
    public static void Start()
    {
        Engine.Reset();
        // Removing the handler before adding it leaves exactly one handler when Start runs again,
        // so Stage is not built twice on one load.
        SceneManager.sceneLoaded -= Stage.OnSceneLoaded;
        SceneManager.sceneLoaded += Stage.OnSceneLoaded;
        SceneManager.LoadScene("Stage");
        Engine.Frame();
    }

    /// <summary>Runs one command line and returns what it prints, or why it cannot be done.</summary>
    public static string Run(string line)
    {
        // Runs of spaces count as one separator, and blank lines and lines starting with # print
        // nothing.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith('#')) return "";
        try
        {
            switch (words[0])
            {
                case "wait":
                    // Seconds become frames at 60 a second, rounded: 0.5 gives 30 frames, 0.01
                    // gives 1, and zero or less gives none.
                    for (var frames = Math.Round(Number(words[1]) * 60); frames > 0; frames--) Engine.Frame();
                    return "";
                case "key":
                    Input.Press(Enum.Parse<KeyCode>(words[1]));
                    return "";
                case "axis":
                    Input.SetAxis(words[1], (float)Number(words[2]));
                    return "";
                case "click":
                    Input.Click(new Vector3((float)Number(words[1]), (float)Number(words[2]), 0));
                    return "";
                case "touch":
                    return Touch(Find(words[1]), Find(words[2]));
                case "call":
                    return Call(words[1], words[2], words[3], string.Join(' ', words.Skip(4)));
                case "get":
                    // Each dotted segment is read from the value before it, starting at the
                    // target.
                    var value = words[3].Split('.').Aggregate(Target(words[1], words[2]), (target, member) => Member(target, member));
                    return $"{words[1]} {words[2]} {words[3]} = {Show(value)}";
            }
            return $"cannot do '{line}': unknown command";
        }
        catch (Exception e)
        {
            // Reflection wraps an exception thrown inside an invoked method, so the inner message
            // is shown instead of the wrapper's.
            return $"cannot do '{line}': {(e as TargetInvocationException)?.InnerException?.Message ?? e.Message}";
        }
    }

    /// <summary>A root object by name, then its children by path; inactive ones too.</summary>
    public static GameObject Find(string path)
    {
        // Splits at the first slash only: 'Avatar/TargetPoints/Chest' gives root 'Avatar' and the
        // path 'TargetPoints/Chest' for Transform.Find.
        var names = path.Split('/', 2);
        // Inactive transforms are included, so an inactive root is still found; when two roots
        // share a name, the first one listed wins.
        var root = UnityEngine.Object.FindObjectsOfType<Transform>(true).FirstOrDefault(t => t.parent == null && t.name == names[0]);
        var found = names.Length == 1 ? root : root?.Find(names[1]);
        return found == null ? throw new ArgumentException($"no object {path}") : found.gameObject;
    }

    /// <summary>OTHER's collider enters OBJECT's trigger, when both are active and their colliders enabled.</summary>
    private static string Touch(GameObject target, GameObject other)
    {
        var collider = other.GetComponent<Collider>();
        if (!target.activeInHierarchy || !other.activeInHierarchy || collider?.enabled != true || target.GetComponent<Collider>()?.enabled != true)
            return $"no contact: {target.name} and {other.name} are not both active with enabled colliders";
        // The contact goes to each script on OBJECT that has OnTriggerEnter, with no physics step
        // involved.
        target.SendMessage("OnTriggerEnter", collider);
        return "";
    }

    private static string Call(string path, string component, string method, string text)
    {
        var target = Target(path, component);
        var type = target as Type ?? target.GetType();
        // With text, the public method needs a first parameter and defaults on all the rest;
        // without text, it needs defaults on every parameter. If no method fits, First throws and
        // Run reports it.
        var found = type.GetMethods().First(m => m.Name == method && m.GetParameters().Length >= (text.Length > 0 ? 1 : 0)
            && m.GetParameters().Skip(text.Length > 0 ? 1 : 0).All(p => p.HasDefaultValue));
        var args = found.GetParameters().Select((p, i) => i == 0 && text.Length > 0 ? Argument(text, p.ParameterType) : p.DefaultValue);
        found.Invoke(target is Type ? null : target, args.ToArray());
        return "";
    }

    /// <summary>The component of that type name on the object ("GameObject" is the object), or a static class for "-".</summary>
    private static object Target(string path, string component) =>
        path == "-"
            ? typeof(Engine).Assembly.GetTypes().Concat(typeof(KaGameManager).Assembly.GetTypes()).First(t => t.Name == component)
            : component == "GameObject" ? Find(path)
            : Find(path).GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == component)
              ?? throw new ArgumentException($"no {component} on {path}");

    /// <summary>
    /// Climbs the base types because private members declared on a base class are not returned from
    /// the derived type; at each level a field is tried before a property.
    /// </summary>
    private static object Member(object target, string name)
    {
        var type = target as Type ?? target.GetType();
        var instance = target is Type ? null : target;
        for (; type != null; type = type.BaseType)
        {
            if (type.GetField(name, Members) is { } field) return field.GetValue(instance);
            if (type.GetProperty(name, Members) is { } property) return property.GetValue(instance);
        }
        throw new ArgumentException($"no member {name}");
    }

    /// <summary>
    /// A component parameter takes the first matching component on the object, subtypes included.
    /// Anything else is parsed as a number and converted, so '2.6' for an int gives 3.
    /// </summary>
    private static object Argument(string text, Type type) =>
        type == typeof(string) ? text
        : type == typeof(bool) ? bool.Parse(text)
        : type.IsEnum ? Enum.Parse(type, text)
        : type == typeof(GameObject) ? Find(text)
        : typeof(Component).IsAssignableFrom(type) ? Find(text).GetComponents<Component>().First(type.IsInstanceOfType)
        : Convert.ChangeType(Number(text), type, CultureInfo.InvariantCulture);

    private static double Number(string text) => double.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>
    /// Strings are matched before IEnumerable because a string is also a char sequence; floats keep
    /// up to three decimals, so 1.23456 shows as '1.235'.
    /// </summary>
    private static string Show(object value) => value switch
    {
        null => "null",
        string text => text,
        float number => number.ToString("0.###", CultureInfo.InvariantCulture),
        UnityEngine.Object unityObject => unityObject.name,
        IEnumerable items => string.Join(", ", items.Cast<object>().Select(Show)),
        _ => value.ToString(),
    };
}
