// The start: what the Unity player does for the game here. It builds the prefabs and scenes,
// loads the menu and runs one frame after each typed command, in place of taps.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Object = UnityEngine.Object;

namespace Host
{
    /// <summary>
    /// Drives the game from typed text: Program hands each line to Run, Execute either handles a
    /// built-in command or falls through to Set or Call, which reach components by reflection, and
    /// Run then advances one frame and collects what the game logged through Output.
    /// </summary>
    public static class Game
    {
        /// <summary>
        /// Scenes.Register adds the prefabs and scenes, and it runs only on the first Start of the
        /// process; later Starts reuse what it added.
        /// </summary>
        static bool registered;
        /// <summary>
        /// Counts the Engine.log entries that Output has already returned, so each call returns
        /// only the newer entries.
        /// </summary>
        static int printed;
        /// <summary>
        /// Chat Text objects that have already been reported; HashSet.Add returns false for a known
        /// one, so each chat line is printed once.
        /// </summary>
        static readonly HashSet<Text> chat_printed = new HashSet<Text>();
        /// <summary>
        /// Last pointer position per object, used to work out the drag delta; the entry is removed
        /// on release.
        /// </summary>
        static readonly Dictionary<GameObject, Vector2> pointers = new Dictionary<GameObject, Vector2>();

        // Starts the game as a fresh run in folder, where the preferences and saves are kept, as in
        // the Unity project's folder.
        public static void Start(string folder = null)
        {
            // The directory is changed first so that the relative Assets/Resources path below, and
            // any preferences or saves, land in that folder.
            if (folder != null) Directory.SetCurrentDirectory(folder);
            Directory.CreateDirectory("Assets/Resources");
            Engine.Reset();
            if (!registered) Scenes.Register();
            registered = true;
            // The output counters start over with the fresh run, so nothing is skipped or repeated
            // from a previous run.
            printed = 0;
            chat_printed.Clear();
            // The menu is loaded and one frame is run, so its start-up log lines are ready for the
            // first Output call.
            Engine.Load("MainMenu");
            Engine.Frame();
        }

        /// <summary>
        /// Returns the command's own reply, then everything logged during the frame that follows.
        /// </summary>
        public static List<string> Run(string line)
        {
            var output = new List<string>();
            try
            {
                var o = Execute(line.Trim());
                if (o != null) output.Add(o);
            }
            catch (Exception e)
            {
                // Reflection's Invoke wraps what the called method throws in a
                // TargetInvocationException, so the inner message is shown. Errors become output
                // lines instead of stopping the command loop.
                output.Add("error: " + (e.InnerException ?? e).Message);
            }
            // A frame still runs after a failed command, but not after quit.
            if (!Engine.quit) Engine.Frame();
            output.AddRange(Output());
            return output;
        }

        // What the game logged (toasts, URLs and what was sent to others included) and new chat lines.
        public static List<string> Output()
        {
            var lines = Engine.log.Skip(printed).ToList();
            printed = Engine.log.Count;
            // chat is null while there is no ChatManager or GUI manager, as in the menu, and then
            // only log lines are returned.
            var chat = ChatManager.Instance != null && ChatManager.Instance.gui_manager != null ? ChatManager.Instance.gui_manager.chat : null;
            if (chat == null) return lines;
            // The Where both picks out unseen Texts and records them, in one step.
            foreach (var text in chat.GetComponentsInChildren<Text>().Where(chat_printed.Add)) lines.Add("chat: " + text.text);
            return lines;
        }

        static string Execute(string line)
        {
            // Quoted text stays one word with its quotes removed, e.g. `type ChatInput "hi all"`
            // gives type, ChatInput and hi all.
            var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            if (words.Length == 0) return null;
            // rest is the raw line after the first word, with spacing kept, for commands whose
            // argument is a path or text.
            string rest = line.Substring(line.IndexOf(words[0]) + words[0].Length).Trim();
            switch (words[0])
            {
                case "quit":
                    Engine.quit = true;
                    return null;
                case "wait":
                    Engine.Wait(Number(words[1]));
                    return null;
                case "screen":
                    return Screen();
                case "show":
                    return Show(Find<Transform>(rest).gameObject);
                case "type":
                    var field = Find<InputField>(words[1]);
                    // The text is cut from rest rather than taken from words, so inner spaces are
                    // kept: for `type ChatInput "hi all"`, rest is `ChatInput "hi all"`, which
                    // leaves hi all. onEndEdit is then invoked as if editing had ended.
                    field.text = rest.Substring(words[1].Length).Trim().Trim('"');
                    field.onEndEdit.Invoke(field.text);
                    return null;
                case "click":
                    var control = Find<Selectable>(rest);
                    if (!control.interactable) return "locked: " + rest;
                    // A Toggle is flipped. Any other Selectable is cast to Button, and if that
                    // cast fails it is reported as an error line.
                    if (control is Toggle toggle) toggle.isOn = !toggle.isOn;
                    else ((Button)control).onClick.Invoke();
                    return null;
                case "touch":
                case "drag":
                // release with four words is a pointer release on an object, e.g. `release
                // Joystick 150 150`. A shorter `release Jump` falls through to the button release
                // below.
                case "release" when words.Length == 4:
                    Pointer(words[0], Find<Transform>(words[1]).gameObject, new Vector2(Number(words[2]), Number(words[3])));
                    return null;
                case "press":
                    CrossPlatformInputManager.SetButtonDown(words[1]);
                    CrossPlatformInputManager.SetButtonUp(words[1]);
                    return null;
                case "hold":
                    CrossPlatformInputManager.SetButtonDown(words[1]);
                    return null;
                case "release":
                    CrossPlatformInputManager.SetButtonUp(words[1]);
                    return null;
                case "axis":
                    // The axis name is everything before the last space and the value is the last
                    // word: `axis m_Horizontal 1` sets m_Horizontal to 1.
                    CrossPlatformInputManager.SetAxis(rest.Substring(0, rest.LastIndexOf(' ')), Number(words.Last()));
                    return null;
                case "key":
                    // Key names are matched case-insensitively against KeyCode.
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    return null;
                case "aim":
                    // Aims at the first active object whose name equals the whole rest of the
                    // line.
                    Aim(Engine.Objects().First(g => g.name == rest && g.activeInHierarchy));
                    return null;
            }
            // Any other line is an assignment if it holds " = " with spaces around it; otherwise
            // it is a method call.
            int equals = line.IndexOf(" = ", StringComparison.Ordinal);
            if (equals > 0) return Set(line.Substring(0, equals).Trim(), line.Substring(equals + 3).Trim());
            return Call(words[0], words.Skip(1).ToArray());
        }

        /// <summary>
        /// The invariant culture makes "0.5" parse the same under any system locale.
        /// </summary>
        static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        // Commands stand for taps on what a scene binds: the shop, the coins and the ads' rewards are
        // reached by click and play only, and of the engine only the phone's pause.
        static readonly Type[] services = { typeof(PlayFabLogin), typeof(MoneyAdd), typeof(ItemInventory), typeof(Shop), typeof(Reklama) };

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this throws for any member of the listed
        /// service types or their subclasses, and for any Engine member except ApplicationPause.
        /// </summary>
        static void Reach(Type type, string member)
        {
            if (services.Any(s => s.IsAssignableFrom(type)) || type == typeof(Engine) && member != nameof(Engine.ApplicationPause))
                throw new ArgumentException("commands don't reach " + type.Name + "." + member);
        }

        #region Components and members

        // "Type" or "Type[i]": the i-th active component of that type; null for the other players
        // and the player, whose members are static. No other stand-in is reached.
        static object Target(string text, string member, out Type type)
        {
            // Splits the text into a name and an optional index: "GUIManager[1]" gives GUIManager
            // and 1.
            var m = Regex.Match(text, @"^(\w+)(?:\[(\d+)\])?$");
            string name = m.Groups[1].Value;
            // Looks up the first type with that simple name in the assemblies of these four types.
            type = new[] { typeof(GameManager), typeof(Engine), typeof(PhotonServer), typeof(Game) }.SelectMany(t => t.Assembly.GetTypes()).FirstOrDefault(t => t.Name == name)
                ?? throw new ArgumentException("no type " + name);
            Reach(type, member);
            // PhotonServer and Engine are given no instance, so only their static members are
            // reached.
            if (type == typeof(PhotonServer) || type == typeof(Engine)) return null;
            if (!typeof(Component).IsAssignableFrom(type)) throw new ArgumentException("no component or other player's part " + name);
            // type is an out parameter and a lambda can't capture it, so it is copied into a local
            // first.
            var component_type = type;
            int index = m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 0;
            // The index counts live components of that type in Engine.Live order; an index past
            // the end gives null and then an error.
            return Engine.Live<Component>().Where(c => component_type.IsInstanceOfType(c)).ElementAtOrDefault(index) ?? throw new ArgumentException("no active " + text);
        }

        static string Call(string path, string[] args)
        {
            // The path is split at its last dot: "GUIManager.Pause" gives target GUIManager and
            // method Pause.
            int dot = path.LastIndexOf('.');
            string name = path.Substring(dot + 1);
            var target = Target(path.Substring(0, dot), name, out var type);
            // Only static methods are tried when there is no target, and only instance methods
            // when there is one. Overloads are tried in turn.
            foreach (var m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).Where(m => m.Name == name && m.IsStatic == (target == null)))
            {
                var ps = m.GetParameters();
                bool rest = ps.Length > 0 && ps[ps.Length - 1].IsDefined(typeof(ParamArrayAttribute));
                // With a params parameter, at least the fixed parameters must be given; otherwise
                // the count must match exactly.
                if (rest ? args.Length < ps.Length - 1 : args.Length != ps.Length) continue;
                object[] values;
                try
                {
                    // Words beyond the fixed parameters go to the params parameter as one string
                    // array.
                    values = ps.Select((p, i) => rest && i == ps.Length - 1 ? args.Skip(i).ToArray() : Engine.Parse(args[i], p.ParameterType)).ToArray();
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidCastException)
                {
                    // An overload whose arguments don't parse is skipped, and the next one is
                    // tried.
                    continue;
                }
                var result = m.Invoke(target, values);
                // A non-void result is echoed as "= value".
                return m.ReturnType == typeof(void) ? null : "= " + result;
            }
            throw new ArgumentException("no method " + path + " taking " + args.Length + " arguments");
        }

        static string Set(string path, string value)
        {
            var parts = path.Split('.');
            // "Settings.x.y = v" names a component first, then a chain of members; Target checks
            // access using the first member's name.
            object target = Target(parts[0], parts.ElementAtOrDefault(1), out var type);
            for (int i = 1; i < parts.Length; i++)
            {
                // Both the member name and the member's type are checked, so a service can't be
                // reached through a field that holds it.
                Reach(type, parts[i]);
                const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;
                var field = type.GetField(parts[i], flags);
                var property = type.GetProperty(parts[i], flags);
                if (field == null && property == null) throw new ArgumentException("no member " + parts[i]);
                var member_type = field?.FieldType ?? property.PropertyType;
                Reach(member_type, parts[i]);
                if (i == parts.Length - 1)
                {
                    var v = Engine.Parse(value, member_type);
                    if (field != null) field.SetValue(target, v);
                    else property.SetValue(target, v);
                    return null;
                }
                // The walk continues into the member's value, using its runtime type for the next
                // lookup.
                target = field != null ? field.GetValue(target) : property.GetValue(target);
                type = target.GetType();
            }
            return null;
        }

        #endregion
        #region Objects on screen

        /// <summary>
        /// Builds the path of names from the root, e.g. GUI/general_panel/Pause.
        /// </summary>
        static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

        // The first active object whose path ends with path and that has a T.
        static T Find<T>(string path) where T : Component
        {
            // The leading slash makes matching start at a whole name: "Pause" matches
            // GUI/general_panel/Pause but not an object named NoPause.
            return Engine.Live<T>().FirstOrDefault(c => ("/" + PathOf(c.transform)).EndsWith("/" + path)) ?? throw new ArgumentException("no " + typeof(T).Name + " at " + path);
        }

        static void Pointer(string what, GameObject g, Vector2 position)
        {
            // The delta is measured from this object's last pointer position, and is zero on the
            // first touch.
            var data = new PointerEventData { position = position, delta = pointers.TryGetValue(g, out var last) ? position - last : Vector2.zero };
            pointers[g] = position;
            foreach (var c in g.GetComponents<Component>())
            {
                // Each component of the object receives the handler call that matches the verb, if
                // it implements that handler.
                if (what == "touch") (c as IPointerDownHandler)?.OnPointerDown(data);
                else if (what == "drag") (c as IDragHandler)?.OnDrag(data);
                else (c as IPointerUpHandler)?.OnPointerUp(data);
            }
            // Forgetting the position makes the next touch start again with a zero delta.
            if (what == "release") pointers.Remove(g);
        }

        // Turns the local player and its camera to face the object's middle.
        static void Aim(GameObject target)
        {
            // The local player is the first live PlayerManager whose photonView.isMine is true.
            var player = Engine.Live<PlayerManager>().First(p => p.photonView.isMine);
            var collider = target.GetComponentInChildren<Collider>();
            Vector3 middle = target.transform.position;
            if (collider != null)
            {
                // The middle of the collider's bounds is used; without a collider, the object's
                // position is used.
                collider.Bounds(out var min, out var max);
                middle = (min + max) / 2f;
            }
            var dir = middle - player.camera.position;
            // The body gets only yaw, from atan2(x, z); for example, dir (1, 0, 1) gives 45°.
            player.transform.rotation = Quaternion.Euler(0f, (float)Math.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, 0f);
            // The camera gets only pitch. It is negated because a positive x rotation tilts the
            // view down; a target straight above gives -90°.
            player.camera.localRotation = Quaternion.Euler(-(float)Math.Asin(dir.normalized.y) * Mathf.Rad2Deg, 0f, 0f);
        }

        static string Screen()
        {
            var lines = new List<string>();
            // Only active root objects are listed.
            foreach (var root in Engine.Objects().Where(g => g.transform.parent == null && g.activeInHierarchy))
            {
                // Lists the selectables, plus every text that isn't directly under a Button (a
                // button's own label already shows in its button line), ordered by path.
                var ui = root.GetComponentsInChildren<Selectable>().Cast<Component>().Concat(root.GetComponentsInChildren<Text>().Where(t => t.transform.parent?.GetComponent<Button>() == null)).OrderBy(c => PathOf(c.transform)).ToList();
                // Roots with no UI print only their name and position.
                if (ui.Count == 0) lines.Add(root.name + " " + root.transform.position);
                foreach (var c in ui) lines.Add(PathOf(c.transform) + " " + Describe(c));
            }
            return string.Join(Environment.NewLine, lines);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case Text t: return "\"" + t.text + "\"";
                case InputField f: return "[input \"" + f.text + "\"]";
                case Toggle t: return t.isOn ? "[toggle on]" : "[toggle off]";
                case Slider s: return "[slider " + s.value.ToString(CultureInfo.InvariantCulture) + "]";
                case Dropdown d: return "[dropdown " + d.value + "]";
                // A selectable's first child text is shown as its label.
                case Selectable s: return (s.interactable ? "[button" : "[button, locked") + string.Concat(s.GetComponentsInChildren<Text>().Take(1).Select(t => " \"" + t.text + "\"")) + "]";
            }
            return "";
        }

        static string Show(GameObject g)
        {
            var lines = new List<string> { PathOf(g.transform) + " tag " + g.tag + " at " + g.transform.position + (g.activeSelf ? "" : " inactive") };
            foreach (var c in g.GetComponents<Component>().Where(c => !(c is Transform)))
            {
                // Only public value-type, string and dictionary fields are listed.
                var fields = c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.FieldType.IsValueType || f.FieldType == typeof(string) || f.GetValue(c) is IDictionary);
                // A dictionary is printed as space-separated key:value pairs.
                lines.Add("  " + c.GetType().Name + " " + string.Join(", ", fields.Select(f => f.Name + "=" + (f.GetValue(c) is IDictionary d ? string.Join(" ", d.Keys.Cast<object>().Select(k => k + ":" + d[k])) : f.GetValue(c)))));
            }
            return string.Join(Environment.NewLine, lines);
        }

        #endregion
    }
}
