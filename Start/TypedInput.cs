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
    /// component type (or of the one named, "Type.Method@name"; or a static one), as a button
    /// wired to it would (a vector argument is written "x,y" or "x,y,z,w"); "click name" taps the
    /// active button of that object name; "screen" prints every active UI Text, then the account's
    /// gold and gems (no script of the hangar shows them); "axis name value" sets an Input axis;
    /// "button name" presses an Input button for one frame.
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
                    if (MMO.Client.Unity.Reseption.Rc.Instance != null)
                        Console.WriteLine("account: gold " + MMO.Client.Unity.Reseption.Rc.Instance.Golds + ", gems " + MMO.Client.Unity.Reseption.Rc.Instance.Money);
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

        /// <summary>A tap on the active button of that object name, such as one the code made and wired.</summary>
        static void Click(string name)
        {
            UnityEngine.UI.Button button = (UnityEngine.UI.Button)Named(typeof(UnityEngine.UI.Button), name);
            if (button != null)
                button.OnPointerClick(null);
            else
                Console.WriteLine("click: no active button " + name);
        }

        /// <summary>A vector argument written "x,y" or "x,y,z,w".</summary>
        static object Vector(Type type, string text)
        {
            float[] v = Array.ConvertAll(text.Split(','), c => float.Parse(c, CultureInfo.InvariantCulture));
            return type == typeof(Vector2) ? (object)new Vector2(v[0], v[1]) : new Vector4(v[0], v[1], v[2], v[3]);
        }

        static void Press(string[] words)
        {
            string[] target = words[1].Split('@');
            words[1] = target[0];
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
                object on = m.IsStatic ? null : target.Length > 1 ? Named(type, target[1]) : UnityEngine.Object.FindObjectOfType(type);
                if (!m.IsStatic && on == null)
                {
                    Console.WriteLine("press: no active " + type.FullName + (target.Length > 1 ? " on " + target[1] : ""));
                    return;
                }
                object[] args = new object[count];
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        Type pt = ps[i].ParameterType;
                        string a = words[i + 2];
                        args[i] = pt.IsEnum ? Enum.Parse(pt, a, true) : pt == typeof(Vector2) || pt == typeof(Vector4) ? Vector(pt, a) : Convert.ChangeType(a, pt, CultureInfo.InvariantCulture);
                    }
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException || e is OverflowException || e is IndexOutOfRangeException)
                {
                    Console.WriteLine("press: bad argument for " + words[1] + ": " + e.Message);
                    return;
                }
                try
                {
                    m.Invoke(on, args);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            Console.WriteLine("press: no public method " + words[1] + " taking " + count + " arguments");
        }

        /// <summary>The component of that type on the active object of that name.</summary>
        static UnityEngine.Object Named(Type type, string name)
        {
            foreach (Component c in UnityEngine.Object.FindObjectsOfType<Component>())
                if (c.name == name && type.IsInstanceOfType(c))
                    return c;
            return null;
        }
    }
}
