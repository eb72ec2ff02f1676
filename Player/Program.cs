// The start: plays the host's part and no more. It loads the scene, then reads commands from standard
// input, one a line:
//   frames N                  runs N frames
//   tap Type.Method [args]    calls a public method on the scene's instance of Type (Type#2: the second,
//                             Type@Name: the one on the object called Name)
//   show Type.member[.member] prints a value
//   touch down|up X Y         pointer input
//   key Escape                a key for the next frame (Escape is the Android Back button)
//   quit                      ends the game as the OS would
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Stubs;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        // The services start before the scene loads, so the environment variables holding the
        // server's addresses are already set when the scene's objects wake.
        Scene.StartServices();
        Scene.Load();
        string line;
        // Reading stops at the end of input or at "quit", and each non-empty line gets exactly one
        // reply line.
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit")
                break;
            if (line.Length > 0)
                Console.WriteLine(Run(line));
        }
        // The game quits before the server stops, so anything it sends while quitting still has a
        // listener to reach.
        Engine.Quit();
        Scene.StopServices();
        return 0;
    }

    /// <summary>Runs one command; returns what it prints.</summary>
    public static string Run(string line)
    {
        // Repeated spaces are dropped. A command missing a word throws IndexOutOfRangeException,
        // which the catch below turns into an "error:" reply instead of ending the loop.
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (words[0])
            {
                case "frames":
                    Engine.Step(int.Parse(words[1]));
                    return "ok";
                case "tap":
                    return Tap(words[1], words.Skip(2).ToArray());
                case "show":
                    return Format(Show(words[1]));
                case "touch":
                    // Invariant culture makes "1.5" parse the same on any locale. Any word other
                    // than "down" counts as up.
                    Engine.Touch(words[1] == "down", float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                    return "ok";
                case "key":
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                    return "ok";
            }
            return "unknown command: " + words[0];
        }
        catch (Exception e)
        {
            // Invoke wraps an exception thrown by the called method in TargetInvocationException,
            // so the inner message is the one reported.
            return "error: " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message;
        }
    }

    /// <summary>The scene's instance of "Type", "Type#N" or "Type@Name" (on the object called Name).</summary>
    static object Instance(string name, out Type type)
    {
        // The "#" part is split off first. For example, "UIMap@Canvas#2" gives type UIMap, object
        // name Canvas and index 2, which selects the second UIMap on an object called Canvas.
        string[] parts = name.Split('#');
        string[] named = parts[0].Split('@');
        parts[0] = named[0];
        // The full name is tried in the game's assembly first. Otherwise the first engine type
        // with that simple name is used.
        type = typeof(GameState).Assembly.GetType(parts[0]) ?? typeof(Engine).Assembly.GetTypes().FirstOrDefault(t => t.Name == parts[0]);
        if (type == null)
            throw new ArgumentException("no type " + parts[0]);
        // A type that is not a Component, such as a static class, yields a null instance, so only
        // its static members can be tapped or shown.
        if (!typeof(Component).IsAssignableFrom(type))
            return null;
        List<Component> found = Engine.Components(type).Where(c => named.Length == 1 || c.gameObject.name == named[1]).ToList();
        int index = parts.Length > 1 ? int.Parse(parts[1]) - 1 : 0;
        if (index >= found.Count)
            throw new ArgumentException("no " + name + " in the scene");
        return found[index];
    }

    static string Tap(string target, string[] args)
    {
        // The last dot is used so a type name with dots keeps them. For example,
        // "UIMap.ButtonSelect" gives type UIMap and method ButtonSelect.
        int dot = target.LastIndexOf('.');
        Type type;
        object instance = Instance(target.Substring(0, dot), out type);
        string methodName = target.Substring(dot + 1);
        // Overloads are told apart only by argument count, and the first match wins.
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (method == null)
            throw new ArgumentException("no method " + methodName + " with " + args.Length + " arguments");
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
            values[i] = Convert(args[i], parameters[i].ParameterType);
        object result = method.Invoke(method.IsStatic ? null : instance, values);
        // Void methods reply "ok"; any other method replies with its formatted result.
        return method.ReturnType == typeof(void) ? "ok" : Format(result);
    }

    static object Convert(string text, Type type)
    {
        // Enums are parsed by member name, e.g. "MainMenu". Other words go through ChangeType,
        // which throws for types it cannot build, and that is reported as an error.
        if (type.IsEnum)
            return Enum.Parse(type, text);
        return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static object Show(string path)
    {
        string[] parts = path.Split('.');
        Type type;
        object value = Instance(parts[0], out type);
        for (int i = 1; i < parts.Length; i++)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
            FieldInfo field = type.GetField(parts[i], flags);
            // When a field and a property share a name, the field wins.
            PropertyInfo property = field == null ? type.GetProperty(parts[i], flags) : null;
            if (field == null && property == null)
                throw new ArgumentException("no member " + parts[i] + " on " + type.Name);
            value = field != null ? field.GetValue(value) : property.GetValue(value);
            type = field != null ? field.FieldType : property.PropertyType;
            // The runtime type drives the next step, so members of a subclass held in a base-typed
            // member can be reached. On null, the declared type is kept.
            if (value != null)
                type = value.GetType();
        }
        return value;
    }

    static string Format(object value)
    {
        if (value == null)
            return "null";
        // Strings are checked before IEnumerable because a string is also a sequence of
        // characters.
        if (value is string s)
            return s;
        if (value is IEnumerable items)
            return "[" + string.Join(", ", items.Cast<object>().Select(Format)) + "]";
        // Numbers use invariant culture, e.g. 0.5f prints "0.5".
        if (value is IFormattable f)
            return f.ToString(null, CultureInfo.InvariantCulture);
        return value.ToString();
    }
}
