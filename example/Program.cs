// The start, playing the host's part: opens the boot scene (which loads the game scene), runs
// frames of 1/60 s and reads commands, one a line, from standard input until its end. What the
// game logs and what the stand-ins print goes to standard output.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Program
{
    private const float FrameTime = 1f / 60f;
    private static readonly Regex _word = new Regex("\"([^\"]*)\"|(\\S+)");
    private static readonly Regex _tag = new Regex("<[^<>]*>");

    public static void Main(string[] args)
    {
        // The data folder: the first argument, else GAME_DATA_PATH, else ./data (the engine's choice).
        int frames = Scenes.Launch(args.Length > 0 ? args[0] : null);
        Console.WriteLine("start: game scene after " + frames + " frames");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A '#' starts a comment anywhere in a line.
            line = line.Split('#')[0];
            string[] words = _word.Matches(line).Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToArray();
            if (words.Length == 0)
            {
                continue;
            }
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line.Trim());
            }
            try
            {
                Run(words[0], words.Skip(1).ToArray());
            }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                Console.WriteLine("error: " + inner.GetType().Name + ": " + inner.Message);
            }
        }
        // The end of the input quits the game (OnDisable, OnDestroy; the player preferences are saved).
        EngineHost.Reset();
    }

    private static void Run(string command, string[] args)
    {
        switch (command)
        {
            case "frames":
                EngineHost.RunFrames(int.Parse(args[0]), FrameTime);
                return;
            case "tap":
                EngineHost.Touch(args.Length >= 2
                    ? new Vector2(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture))
                    : new Vector2(Screen.width / 2f, Screen.height / 2f));
                EngineHost.RunFrame(FrameTime);
                return;
            case "drag":
                EngineHost.Drag(Scenes.Find(args[0]) ?? throw new ArgumentException("no object " + args[0]),
                    new Vector2(float.Parse(args[1], CultureInfo.InvariantCulture), 0f), args.Length > 2 ? int.Parse(args[2]) : 10, FrameTime);
                return;
            case "pause":
            case "resume":
                EngineHost.Broadcast("OnApplicationPause", command == "pause");
                return;
            case "show":
                foreach ((GameObject go, string text) in Scenes.Texts().Where(t => !string.IsNullOrEmpty(t.Text)))
                {
                    Console.WriteLine("  " + go.name + ": " + _tag.Replace(text, "").Replace("\n", " / "));
                }
                return;
        }
        Member(command, args);
    }

    private static readonly string[] _hostActions =
        { "EngineHost.PointerDown", "EngineHost.PointerUp", "EngineHost.SendPointerEvent", "Random.InitState" };

    // [Object/]Type.member[.member...] [args]: calls a method, or prints a field or property, of the
    // scene's component of that type (or of the type itself when static). Only what a host does is
    // called: see MayCall.
    private static void Member(string command, string[] args)
    {
        int slash = command.LastIndexOf('/');
        string path = slash < 0 ? null : command.Substring(0, slash);
        string[] names = command.Substring(slash + 1).Split('.');
        if (names.Length < 2)
        {
            throw new ArgumentException("unknown command (frames N, tap [x y], drag Object dx [frames], pause, resume, show, Type.Method [args], Type.member)");
        }
        Type type = new[] { typeof(MainGameManager).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes())
            .OrderBy(t => t.IsNested).FirstOrDefault(t => t.Name == names[0]) ?? throw new ArgumentException("no type " + names[0]);
        object target = null;
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            target = (type == typeof(GameObject) ? (object)Scenes.Find(path ?? "") : Scenes.Get(type, path))
                ?? throw new ArgumentException("no " + type.Name + " in the scene" + (path == null ? "" : " on " + path));
        }
        for (int i = 1; i < names.Length - 1; i++)
        {
            target = Value(target, type, names[i]);
            type = target?.GetType() ?? throw new ArgumentException(names[i] + " is null");
        }
        string name = names[names.Length - 1];
        MethodInfo[] methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .Where(m => m.Name == name).ToArray();
        if (methods.Length == 0)
        {
            object value = Value(target, type, name);
            Console.WriteLine(command + " = " + Format(value));
            return;
        }
        MethodInfo[] callable = methods.Where(m => MayCall(type, m)).ToArray();
        if (callable.Length == 0)
        {
            throw new ArgumentException(type.Name + "." + name + " is not the host's to call");
        }
        foreach (MethodInfo method in callable)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (args.Length > parameters.Length || parameters.Skip(args.Length).Any(p => !p.IsOptional))
            {
                continue;
            }
            object[] values = new object[parameters.Length];
            bool ok = true;
            for (int i = 0; i < parameters.Length && ok; i++)
            {
                values[i] = parameters[i].DefaultValue;
                ok = i >= args.Length || TryConvert(args[i], parameters[i].ParameterType, out values[i]);
            }
            if (ok)
            {
                object result = method.Invoke(method.IsStatic ? null : target, values);
                if (method.ReturnType != typeof(void) && !(result is IEnumerator))
                {
                    Console.WriteLine(command + " = " + Format(result));
                }
                return;
            }
        }
        throw new ArgumentException("no " + type.Name + "." + name + " takes (" + string.Join(", ", args) + ")");
    }

    // A public method of the game's own components, as a button or an animation event would call
    // it (no property accessor, nothing of the saved state), or one of the host's actions.
    private static bool MayCall(Type type, MethodInfo method)
    {
        return _hostActions.Contains(type.Name + "." + method.Name)
            || method.DeclaringType.Assembly == typeof(MainGameManager).Assembly && typeof(Component).IsAssignableFrom(method.DeclaringType)
            && method.DeclaringType != typeof(StatePersister) && !method.IsSpecialName;
    }

    // A public field's or property's value.
    private static object Value(object target, Type type, string name)
    {
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
        FieldInfo field = type.GetField(name, flags);
        PropertyInfo property = field == null ? type.GetProperty(name, flags) : null;
        if (field == null && property == null)
        {
            throw new ArgumentException("no public " + type.Name + "." + name);
        }
        return field != null ? field.GetValue(target) : property.GetValue(target);
    }

    // An argument as the parameter's type: int, float, bool, string, enum, or an object's name
    // (a GameObject, or its component of the parameter's type).
    private static bool TryConvert(string text, Type type, out object value)
    {
        CultureInfo c = CultureInfo.InvariantCulture;
        value = null;
        try
        {
            if (type == typeof(string)) value = text;
            else if (type == typeof(int)) value = int.Parse(text, c);
            else if (type == typeof(long)) value = long.Parse(text, c);
            else if (type == typeof(float)) value = float.Parse(text, c);
            else if (type == typeof(double)) value = double.Parse(text, c);
            else if (type == typeof(bool)) value = bool.Parse(text);
            else if (type.IsEnum) value = Enum.Parse(type, text, true);
            else if (type == typeof(GameObject)) value = Scenes.Find(text);
            else if (typeof(Component).IsAssignableFrom(type)) value = Scenes.Get(type, text);
        }
        catch (FormatException)
        {
        }
        catch (ArgumentException)
        {
        }
        return value != null;
    }

    private static string Format(object value)
    {
        if (value is IEnumerable items && !(value is string))
        {
            return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        }
        return value is UnityEngine.Object o && o != null ? o.name : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "null";
    }
}
