// The player's side of the start: settings, the frame loop, and the commands (show, click, type, toggle,
// slide, wait, load, quit). Program.cs feeds it standard input; tests call the same methods.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Settings
    {
        public string GameHost = "127.0.0.1";
        public int GamePort = 8888;
        public string HttpUrl = "http://127.0.0.1:8081/api/game/";
        public string HostMap = "ipinfo.io=127.0.0.1:8081";
        public string DataDir = "./data";
        public string FirstScene = "Main_2";

        public static Settings FromEnvironment()
        {
            var s = new Settings();
            s.GameHost = Env("GAME_HOST", s.GameHost);
            s.GamePort = int.Parse(Env("GAME_PORT", s.GamePort.ToString(CultureInfo.InvariantCulture)),
                CultureInfo.InvariantCulture);
            s.HttpUrl = Env("HTTP_URL", s.HttpUrl);
            s.HostMap = Env("HOST_MAP", s.HostMap);
            s.DataDir = Env("DATA_DIR", s.DataDir);
            s.FirstScene = Env("FIRST_SCENE", s.FirstScene);
            return s;
        }

        static string Env(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        // "a=b,c=d" (also ';' between pairs).
        public Dictionary<string, string> ParseHostMap()
        {
            var map = new Dictionary<string, string>();
            foreach (var pair in (HostMap ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) map[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            return map;
        }
    }

    public static class Player
    {
        public const float FrameSeconds = 0.02f; // about 50 frames a second
        public static bool Quitting { get; private set; }
        static DateTime nextFrame = DateTime.UtcNow;

        // Exceptions and errors the game logged (Debug.LogException / LogError), newest last; with
        // HOST_TRACE=1 they are also printed to standard error with their stack.
        public static readonly List<string> Errors = new List<string>();
        static bool logHooked;

        // ---- start ----

        // Applies the settings: the game's server address and HTTP base, the WWW host map, the data and
        // Resources folders, and the scene builder. Must run before anything reads HttpURL.
        public static void Configure(Settings s)
        {
            WarpConfig.warp_host = s.GameHost;
            WarpConfig.warp_port = s.GamePort;
            string oldBase = WarpConfig.httpRequest;
            WarpConfig.httpRequest = s.HttpUrl;
            // HttpURL's fields are computed from httpRequest when the class is first used; moving them to the
            // new base keeps them in step when a test process configures more than once (invoking the type
            // initializer again does not change them).
            foreach (var f in typeof(HttpURL).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                if (f.GetValue(null) is string url && url.StartsWith(oldBase, StringComparison.Ordinal))
                    f.SetValue(null, s.HttpUrl + url.Substring(oldBase.Length));
            Engine.HostMap = s.ParseHostMap();
            Engine.DataFolder = Path.GetFullPath(s.DataDir);
            Directory.CreateDirectory(Engine.DataFolder);
            Engine.ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
            Engine.BuildScene = Scenes.Build;
            Quitting = false;
            if (!logHooked)
            {
                logHooked = true;
                bool trace = Environment.GetEnvironmentVariable("HOST_TRACE") == "1";
                Application.logMessageReceived += (text, stack, type) =>
                {
                    if (type != LogType.Exception && type != LogType.Error) return;
                    lock (Errors) Errors.Add(type + ": " + text);
                    if (trace) Console.Error.WriteLine(type + ": " + text + "\n" + stack);
                };
            }
        }

        // Configures and builds the first scene.
        public static void Start(Settings s = null)
        {
            s = s ?? Settings.FromEnvironment();
            Configure(s);
            Build(s.FirstScene);
        }

        // Loads a scene at once (as SceneManager.LoadScene does at the end of a frame).
        public static void Build(string scene)
        {
            Engine.LoadSceneNow(scene);
        }

        // ---- frames ----

        // One frame, paced to about 50 a second.
        public static void Step()
        {
            var now = DateTime.UtcNow;
            if (nextFrame > now) Thread.Sleep(nextFrame - now);
            nextFrame = DateTime.UtcNow.AddSeconds(FrameSeconds);
            Engine.Frame();
        }

        public static void Wait(float seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            do Step(); while (DateTime.UtcNow < end);
        }

        // Runs frames until the condition holds or the time is up; true when it held.
        public static bool WaitFor(Func<bool> condition, float seconds)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                if (condition()) return true;
                if (DateTime.UtcNow >= end) return false;
                Step();
            }
        }

        // Runs frames until `show` contains the text.
        public static bool WaitForText(string text, float seconds)
        {
            return WaitFor(() => Show().Contains(text), seconds);
        }

        // ---- commands ----

        // Runs one command line and returns what it printed (its own output and what the game printed
        // meanwhile, e.g. "OpenURL ...").
        public static string Run(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            var saved = Console.Out;
            var sw = new StringWriter();
            Console.SetOut(new Capture(sw));
            try
            {
                Execute(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("EXCEPTION " + Describe(e));
            }
            finally
            {
                Console.Out.Flush();
                Console.SetOut(saved);
            }
            return sw.ToString();
        }

        static string Describe(Exception e)
        {
            if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            var frame = (e.StackTrace ?? "").Split('\n').FirstOrDefault()?.Trim();
            return e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(frame) ? "" : " " + frame);
        }

        static void Execute(string line)
        {
            string cmd = line, rest = "";
            int sp = line.IndexOf(' ');
            if (sp > 0)
            {
                cmd = line.Substring(0, sp);
                rest = line.Substring(sp + 1).Trim();
            }
            switch (cmd)
            {
                case "show":
                    Console.Write(Show());
                    break;
                case "click":
                    Click(rest);
                    break;
                case "type":
                    {
                        // PATH TEXT: the path has no spaces in its first part up to the first space that
                        // follows an existing object; names may hold spaces, so try the longest path first.
                        var (go, text) = SplitPathAndValue(rest);
                        if (go == null) return;
                        Type(go, text);
                        break;
                    }
                case "toggle":
                    {
                        var (go, value) = SplitPathAndValue(rest);
                        if (go == null) return;
                        if (value != "on" && value != "off")
                        {
                            Console.WriteLine("ERROR toggle wants on or off: " + value);
                            return;
                        }
                        SetToggle(go, value == "on");
                        break;
                    }
                case "slide":
                    {
                        var (go, value) = SplitPathAndValue(rest);
                        if (go == null) return;
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
                        {
                            Console.WriteLine("ERROR not a number: " + value);
                            return;
                        }
                        Slide(go, v);
                        break;
                    }
                case "wait":
                    {
                        if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float s))
                        {
                            Console.WriteLine("ERROR not a number: " + rest);
                            return;
                        }
                        Wait(s);
                        break;
                    }
                case "load":
                    if (string.IsNullOrEmpty(rest))
                    {
                        Console.WriteLine("ERROR load wants a scene name");
                        return;
                    }
                    if (!Scenes.Known(rest))
                    {
                        Console.WriteLine("ERROR unknown scene: " + rest);
                        return;
                    }
                    Build(rest);
                    break;
                case "quit":
                    Quit();
                    break;
                default:
                    Console.WriteLine("ERROR unknown command: " + cmd);
                    break;
            }
        }

        public static void Quit()
        {
            if (Quitting) return;
            Quitting = true;
            Engine.Quit();
        }

        // ---- taps and typing ----

        public static void Click(string path)
        {
            var go = Find(path);
            if (go == null) return;
            Click(go);
        }

        public static void Click(GameObject go)
        {
            bool any = false;
            Input.mousePosition = Camera.main.WorldToScreenPoint(go.transform.position); // the tap lands on the object
            var data = new PointerEventData(EventSystem.current);
            foreach (var h in go.GetComponents<IPointerDownHandler>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled) continue;
                h.OnPointerDown(data);
                any = true;
            }
            var button = go.GetComponent<Button>();
            if (button != null)
            {
                if (!button.isActiveAndEnabled || !button.interactable)
                {
                    Console.WriteLine("ERROR button is not interactable: " + PathOf(go));
                    return;
                }
                button.onClick.Invoke();
                any = true;
            }
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null)
            {
                if (!toggle.isActiveAndEnabled || !toggle.interactable)
                {
                    Console.WriteLine("ERROR toggle is not interactable: " + PathOf(go));
                    return;
                }
                toggle.isOn = !toggle.isOn;
                any = true;
            }
            if (!any) Console.WriteLine("ERROR nothing to click at " + PathOf(go));
        }

        // Focuses the field and puts the text in, as a player who selects the field and types (or pastes)
        // it; onValueChanged fires with the new text.
        public static void Type(GameObject go, string text)
        {
            var field = go.GetComponent<InputField>();
            if (field == null || !field.isActiveAndEnabled || !field.interactable)
            {
                Console.WriteLine("ERROR no input field at " + PathOf(go));
                return;
            }
            field.Select();
            field.text = text ?? "";
        }

        public static void SetToggle(GameObject go, bool on)
        {
            var toggle = go.GetComponent<Toggle>();
            if (toggle == null || !toggle.isActiveAndEnabled || !toggle.interactable)
            {
                Console.WriteLine("ERROR no toggle at " + PathOf(go));
                return;
            }
            toggle.isOn = on;
        }

        public static void Slide(GameObject go, float value)
        {
            var slider = go.GetComponent<Slider>();
            if (slider == null || !slider.isActiveAndEnabled || !slider.interactable)
            {
                Console.WriteLine("ERROR no slider at " + PathOf(go));
                return;
            }
            slider.value = value;
        }

        // "PATH VALUE" where the path may contain spaces: the longest prefix that names an object wins.
        static (GameObject, string) SplitPathAndValue(string rest)
        {
            var whole = Find(rest, false);
            if (whole != null) return (whole, ""); // no value: e.g. `type PATH` clears a field
            int idx = rest.Length;
            while (idx > 0)
            {
                idx = rest.LastIndexOf(' ', idx - 1);
                if (idx <= 0) break;
                var go = Find(rest.Substring(0, idx), false);
                if (go != null) return (go, rest.Substring(idx + 1));
            }
            int first = rest.IndexOf(' ');
            string p = first < 0 ? rest : rest.Substring(0, first);
            Find(p); // prints the error
            return (null, null);
        }

        // ---- paths ----

        // Active root objects, in creation order.
        public static List<GameObject> Roots()
        {
            return Engine.RootObjects().FindAll(g => g.activeSelf);
        }

        static List<GameObject> ActiveChildren(GameObject go)
        {
            var list = new List<GameObject>();
            foreach (Transform t in go.transform)
                if (t.gameObject.activeSelf && !Knowledge.HeldClosed(t.gameObject)) list.Add(t.gameObject);
            return list;
        }

        // Display names of a sibling list: a repeated name gets [1], [2]... after its first use.
        static List<string> Names(List<GameObject> siblings)
        {
            var seen = new Dictionary<string, int>();
            var names = new List<string>();
            foreach (var g in siblings)
            {
                seen.TryGetValue(g.name, out int n);
                seen[g.name] = n + 1;
                names.Add(n == 0 ? g.name : g.name + "[" + n + "]");
            }
            return names;
        }

        public static GameObject Find(string path) => Find(path, true);

        public static GameObject Find(string path, bool report)
        {
            if (string.IsNullOrEmpty(path))
            {
                if (report) Console.WriteLine("ERROR empty path");
                return null;
            }
            var parts = path.Trim().Trim('/').Split('/');
            var level = Roots();
            GameObject found = null;
            for (int i = 0; i < parts.Length; i++)
            {
                var names = Names(level);
                int at = names.IndexOf(parts[i]);
                if (at < 0)
                {
                    if (report)
                        Console.WriteLine("ERROR no active object '" + parts[i] + "' at " +
                                          (i == 0 ? "the top" : string.Join("/", parts, 0, i)));
                    return null;
                }
                found = level[at];
                level = ActiveChildren(found);
            }
            return found;
        }

        public static string PathOf(GameObject go)
        {
            var parts = new List<string>();
            for (var t = go.transform; t != null; t = t.parent)
            {
                var siblings = t.parent == null ? Roots() : ActiveChildren(t.parent.gameObject);
                int i = siblings.IndexOf(t.gameObject);
                parts.Insert(0, i < 0 ? t.gameObject.name : Names(siblings)[i]);
            }
            return string.Join("/", parts);
        }

        // ---- show ----

        // The active objects of the screen, two spaces of indent per level, with what a player can read or
        // use: texts in quotes, <sprite> of an image showing one, [button], [input "value"],
        // [toggle on|off], [slider value]. Objects with nothing to read or use below them are left out.
        public static string Show()
        {
            var sb = new StringBuilder();
            var roots = Roots();
            var names = Names(roots);
            for (int i = 0; i < roots.Count; i++) ShowObject(roots[i], names[i], 0, sb);
            return sb.ToString();
        }

        static bool ShowObject(GameObject go, string name, int depth, StringBuilder sb)
        {
            var line = new StringBuilder();
            line.Append(' ', depth * 2).Append(name);
            bool content = Describe(go, line);
            var children = ActiveChildren(go);
            var childNames = Names(children);
            var inner = new StringBuilder();
            for (int i = 0; i < children.Count; i++)
                if (ShowObject(children[i], childNames[i], depth + 1, inner)) content = true;
            if (!content) return false;
            sb.Append(line).Append('\n').Append(inner);
            return true;
        }

        static bool Describe(GameObject go, StringBuilder line)
        {
            bool content = false;
            foreach (var c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t when t.enabled && !string.IsNullOrEmpty(t.text):
                        line.Append(" \"").Append(OneLine(t.text)).Append('"');
                        content = true;
                        break;
                    case InputField f:
                        line.Append(" [input \"").Append(OneLine(f.text)).Append("\"]");
                        content = true;
                        break;
                    case Toggle tg:
                        line.Append(tg.isOn ? " [toggle on]" : " [toggle off]");
                        content = true;
                        break;
                    case Slider s:
                        line.Append(" [slider ").Append(s.value.ToString(CultureInfo.InvariantCulture)).Append(']');
                        content = true;
                        break;
                    case Image img when img.enabled && img.sprite != null && !string.IsNullOrEmpty(img.sprite.name):
                        line.Append(" <").Append(img.sprite.name).Append('>');
                        content = true;
                        break;
                    case Button b:
                        line.Append(b.interactable && b.enabled ? " [button]" : " [button off]");
                        content = true;
                        break;
                }
            }
            return content;
        }

        static string OneLine(string s) => s.Replace("\r", "").Replace("\n", "\\n");

        // Collects what is printed while a command runs; Run returns it (Program prints it).
        class Capture : TextWriter
        {
            readonly TextWriter capture;
            public Capture(TextWriter capture) { this.capture = TextWriter.Synchronized(capture); }
            public override Encoding Encoding => Encoding.UTF8;
            public override void Write(char value) { capture.Write(value); }
            public override void Write(string value) { capture.Write(value); }
            public override void WriteLine(string value) { capture.WriteLine(value); }
        }
    }
}
