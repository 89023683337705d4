// What the Unity editor would hold for the game: helpers that make objects, controls bound to
// their handlers as a scene binds them, and a filler that gives each empty serialized reference
// a child object named after it, as the scenes only need such objects to exist.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Host
{
    static class Builder
    {
        public static GameObject Go(string name, Transform parent = null, bool active = true, Vector3 position = default(Vector3))
        {
            var g = new GameObject(name);
            if (parent != null) g.transform.SetParent(parent, false);
            g.transform.localPosition = position;
            g.SetActive(active);
            return g;
        }

        public static GameObject Go(string name, GameObject parent, bool active = true) => Go(name, parent == null ? null : parent.transform, active);

        public static T Ui<T>(GameObject parent, string name, bool active = true) where T : Component, new() => Go(name, parent, active).AddComponent<T>();

        public static Text Label(GameObject parent, string name, string text = null)
        {
            var t = Ui<Text>(parent, name);
            t.text = text ?? name;
            return t;
        }

        // A button with an image and a label named as it is, calling method on target when clicked.
        public static Button Btn(GameObject parent, string name, Object target = null, string method = null, object argument = null, bool active = true)
        {
            var b = Ui<Button>(parent, name, active);
            b.gameObject.AddComponent<Image>();
            Label(b.gameObject, name);
            if (target != null && argument == null) b.onClick.AddPersistentListener(target, method);
            else if (target != null) b.onClick.AddPersistentListener(target, method, argument);
            return b;
        }

        public static InputField Field(GameObject parent, string name, Object target = null, string method = null, bool on_end = true)
        {
            var f = Ui<InputField>(parent, name);
            if (target != null) (on_end ? f.onEndEdit : f.onValueChanged).AddPersistentListener(target, method);
            return f;
        }

        public static T Bind<T>(T control, Object target, string method) where T : Selectable
        {
            var e = control.GetType().GetField("onValueChanged").GetValue(control);
            ((UnityEngine.Events.UnityEventBase)e).AddPersistentListener(target, method);
            return control;
        }

        public static GameObject Prefab(string path, string tag = "Untagged")
        {
            var g = Go(path.Split('/').Last());
            g.tag = tag;
            Engine.Prefab(path, g);
            return g;
        }

        public static T Add<T>(this GameObject g, Action<T> setup) where T : Component, new()
        {
            var c = g.AddComponent<T>();
            setup(c);
            return c;
        }

        static bool Serial(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        // Empty references get a child object of their name; empty arrays, lists and nested
        // settings get an empty value, as Unity never leaves them null.
        public static void Fill(object holder, GameObject owner)
        {
            foreach (var f in holder.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.IsDefined(typeof(HideInInspector)) || f.DeclaringType.Assembly != typeof(GameManager).Assembly) continue;
                var value = f.GetValue(holder);
                var t = f.FieldType;
                if (value is Object o ? o : value != null)
                {
                    if (t.IsClass && !(value is Object) && !(value is IEnumerable) && Serial(t)) Fill(value, owner);
                    continue;
                }
                if (t == typeof(GameObject)) value = Go(f.Name, owner);
                else if (t == typeof(Transform)) value = Go(f.Name, owner).transform;
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract) value = Go(f.Name, owner).AddComponent(t);
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (typeof(IList).IsAssignableFrom(t) || Serial(t)) Fill(value = Activator.CreateInstance(t), owner);
                else continue;
                f.SetValue(holder, value);
            }
        }
    }
}
