// Stand-in for Standard Assets' cross-platform input: virtual axes and buttons that the scripts
// register and read and the host sets. A button pressed is "down" for the frame that follows.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();
        static readonly Dictionary<string, VirtualButton> buttons = new Dictionary<string, VirtualButton>();

        static CrossPlatformInputManager()
        {
            Engine.onReset += () =>
            {
                axes.Clear();
                buttons.Clear();
            };
        }

        public class VirtualAxis
        {
            public string name { get; }
            public float GetValue { get; private set; }

            public VirtualAxis(string name) { this.name = name; }

            public void Update(float value) => GetValue = value;
            public void Remove() => UnRegisterVirtualAxis(name);
        }

        class VirtualButton
        {
            public int pressed_frame = -1;
            public bool held;
        }

        public static bool AxisExists(string name) => axes.ContainsKey(name);

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name)) Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name) => axes.Remove(name);
        public static float GetAxis(string name) => axes.TryGetValue(name, out var axis) ? axis.GetValue : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        public static void SetAxis(string name, float value)
        {
            if (!axes.ContainsKey(name)) RegisterVirtualAxis(new VirtualAxis(name));
            axes[name].Update(value);
        }

        static VirtualButton Button(string name) => buttons.TryGetValue(name, out var b) ? b : buttons[name] = new VirtualButton();

        public static bool GetButton(string name) => Button(name).held || Button(name).pressed_frame == Time.frameCount;
        public static bool GetButtonDown(string name) => Button(name).pressed_frame == Time.frameCount;

        public static void SetButtonDown(string name)
        {
            Button(name).pressed_frame = Time.frameCount;
            Button(name).held = true;
        }

        public static void SetButtonUp(string name) => Button(name).held = false;
    }
}

namespace UnityStandardAssets.CrossPlatformInput.Inputs
{
    // The scripts name this namespace and use nothing from it.
    public static class Placeholder { }
}
