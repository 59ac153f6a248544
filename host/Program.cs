// The start: runs the game as the engine would, with the game-server stand-in, and delivers typed
// lines as the event system would:
//   Screen.Method [args]     call a screen's public handler (e.g. LoginScreen.SignInWithWelsanoAccountClickEvent);
//                            an event argument left out is null; an argument naming a field of the
//                            screen hands on that element
//   Screen.field=value       set an input field's text, a toggle or a text (e.g. LoginScreen.inputEmailAddress=a@b.c)
//   click Name [n]           click the n-th active button (from 0) whose name starts with Name
//   key escape               press the back key for one frame
//   frames N                 run N frames (0.1 s each)
//   show                     print the active screens with their texts, and the popup
//   quit
// With no more input it runs the frames that are due and shows what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        using (Scene.StartServer())
        {
            Scene.Build();
            Engine.Frames(100);
            Console.WriteLine(Show());
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try { Console.WriteLine(Run(line.Trim())); }
                catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
            }
        }
        return 0;
    }

    public static string Run(string line)
    {
        if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
        string[] words = line.Split(' ', 2);
        if (words[0] == "frames") { Engine.Frames(int.Parse(words[1])); return string.Empty; }
        if (words[0] == "show") return Show();
        if (words[0] == "click") { Click(words[1].Split(' ')); return string.Empty; }
        if (words[0] == "key") { Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); Engine.Frame(); return string.Empty; }
        int dot = line.IndexOf('.');
        MonoBehaviour screen = Scene.Screens.Values.First(s => s.GetType().Name == line.Substring(0, dot));
        string rest = line.Substring(dot + 1);
        int eq = rest.IndexOf('=');
        if (eq > 0 && (rest.IndexOf(' ') < 0 || rest.IndexOf(' ') > eq))
        {
            Set(screen, rest.Substring(0, eq), rest.Substring(eq + 1));
        }
        else
        {
            string[] call = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            MethodInfo method = screen.GetType().GetMethods().First(m => m.Name == call[0] && m.GetParameters().Length >= call.Length - 1 && m.GetParameters().Skip(call.Length - 1).All(p => p.HasDefaultValue || !p.ParameterType.IsValueType));
            object[] args = method.GetParameters().Select((p, i) => i + 1 < call.Length ? Argument(screen, call[i + 1], p.ParameterType) : (p.HasDefaultValue ? p.DefaultValue : null)).ToArray();
            method.Invoke(screen, args);
        }
        Engine.Frames(5);
        return string.Empty;
    }

    /// <summary>Clicks the n-th active button (from 0) whose object's name starts with the given name.</summary>
    static void Click(string[] nameAndIndex)
    {
        Button button = Scene.Screens.Values.SelectMany(s => s.GetComponentsInChildren<Button>())
            .Where(b => b.gameObject.activeInHierarchy && b.name.StartsWith(nameAndIndex[0]))
            .ElementAt(nameAndIndex.Length > 1 ? int.Parse(nameAndIndex[1]) : 0);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button.gameObject);
        button.onClick.Invoke();
        Engine.Frames(5);
    }

    /// <summary>A typed argument: the screen's field of that name (as a scene hands an element to a click), else the value.</summary>
    static object Argument(MonoBehaviour screen, string word, Type type)
    {
        FieldInfo field = screen.GetType().GetField(word, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        return field != null && type.IsAssignableFrom(field.FieldType) ? field.GetValue(screen) : Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    static void Set(MonoBehaviour screen, string fieldName, string value)
    {
        object target = screen.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(screen);
        if (target is InputField input) input.text = value;
        else if (target is Toggle toggle) toggle.isOn = bool.Parse(value);
        else if (target is Text text) text.text = value;
        else throw new ArgumentException(fieldName + " is not an input field, toggle or text");
    }

    /// <summary>The active screens with their non-empty texts and input fields, and the open popup.</summary>
    public static string Show()
    {
        var lines = new List<string>();
        foreach (var screen in Scene.Screens.Values.Where(s => s.gameObject.activeInHierarchy))
        {
            var texts = screen.GetComponentsInChildren<Text>().Where(t => t.gameObject.activeInHierarchy && t.text.Length > 0).Select(t => t.name + "=" + t.text)
                .Concat(screen.GetComponentsInChildren<InputField>().Where(i => i.text.Length > 0).Select(i => i.name + "=" + i.text));
            lines.Add("[" + screen.GetType().Name + "] " + string.Join(" | ", texts));
        }
        return string.Join(Environment.NewLine, lines);
    }
}
