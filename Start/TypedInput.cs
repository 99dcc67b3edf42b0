using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.StandIn;

namespace GameStart
{
    /// <summary>
    /// Lines typed on the standard input, carried out between frames as the engine delivers
    /// touches: "press Type.Method [args]" calls a public method of the active object of that
    /// component type (or a static one), as a button wired to it would; "screen" prints every
    /// active UI Text; "click name" taps the active UI Button of that name; "axis name value" sets
    /// an Input axis; "button name" presses an Input button for one frame.
    /// </summary>
    public static class TypedInput
    {
        static readonly ConcurrentQueue<string> s_lines = new ConcurrentQueue<string>();

        public static void Start()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                    s_lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        static string s_scene;
        static float s_sceneStart;

        /// <summary>
        /// Carries out the next line that came in, one a frame, as touches come to what is on
        /// screen: the boot scene ("Start") takes none, and a scene takes them once it has been up
        /// for a second.
        /// </summary>
        public static void Drain()
        {
            if (Application.loadedLevelName != s_scene)
            {
                s_scene = Application.loadedLevelName;
                s_sceneStart = Time.time;
            }
            string line;
            float value;
            if (s_scene != "Start" && Time.time - s_sceneStart >= 1f && s_lines.TryDequeue(out line))
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) return;
                if (words[0] == "screen")
                {
                    foreach (UnityEngine.UI.Text text in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
                        Console.WriteLine(text.name + ": " + text.text);
                }
                else if (words[0] == "axis" && words.Length == 3 && float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    Host.SetAxis(words[1], value);
                else if (words[0] == "button" && words.Length == 2)
                    Host.PressButton(words[1]);
                else if (words[0] == "press" && words.Length >= 2)
                    Press(words);
                else if (words[0] == "click" && words.Length == 2)
                    Click(words[1]);
                else
                    Console.WriteLine("unknown input: " + line);
            }
        }

        /// <summary>Taps the active UI Button whose object has this name.</summary>
        static void Click(string name)
        {
            foreach (UnityEngine.UI.Button button in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>())
            {
                if (button.name == name)
                {
                    button.OnPointerClick(null);
                    return;
                }
            }
            Console.WriteLine("click: no active button " + name);
        }

        static void Press(string[] words)
        {
            int dot = words[1].LastIndexOf('.');
            Type type = dot > 0 ? typeof(EntryPoint.AppEntry).Assembly.GetType(words[1].Substring(0, dot)) : null;
            if (type == null)
            {
                Console.WriteLine("press: no type " + words[1]);
                return;
            }
            string name = words[1].Substring(dot + 1);
            int count = words.Length - 2;
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (m.Name != name || ps.Length != count) continue;
                object target = m.IsStatic ? null : UnityEngine.Object.FindObjectOfType(type);
                if (!m.IsStatic && target == null)
                {
                    Console.WriteLine("press: no active " + type.FullName);
                    return;
                }
                object[] args = new object[count];
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        Type pt = ps[i].ParameterType;
                        string a = words[i + 2];
                        args[i] = pt.IsEnum ? Enum.Parse(pt, a, true) : Convert.ChangeType(a, pt, CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException)
                {
                    Console.WriteLine("press: bad argument for " + words[1] + ": " + e.Message);
                    return;
                }
                try
                {
                    m.Invoke(target, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            Console.WriteLine("press: no public method " + words[1] + " taking " + count + " arguments");
        }
    }
}
