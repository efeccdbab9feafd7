/*
 * Builds the panel that Camera2Demo's serialized fields expect, as a loaded scene would: the
 * GameObject holding Camera2Demo is created inactive, the fields are set by reflection, and it is
 * then activated so that Awake runs with them in place.
 */
using System.Reflection;
using Evtebex.Camera2.Samples;
using UnityEngine;
using UnityEngine.UI;

namespace Evtebex.Camera2.Example
{
    public sealed class DemoPanel
    {
        public Camera2Demo Demo { get; private set; }
        public RawImage Preview { get; private set; }
        public Dropdown Devices { get; private set; }
        public Dropdown Resolutions { get; private set; }
        public Button Refresh { get; private set; }
        public Button Open { get; private set; }
        public Button Close { get; private set; }
        public Button Diagnostic { get; private set; }
        public Text State { get; private set; }
        public Text Info { get; private set; }
        public Text Error { get; private set; }

        public static DemoPanel Build()
        {
            var root = new GameObject("Camera2Demo");
            // AddComponent on an inactive object defers Camera2Demo's Awake until activation; were
            // root active, Awake would run inside AddComponent below with every serialized field
            // still null.
            root.SetActive(false);
            var panel = new DemoPanel { Demo = root.AddComponent<Camera2Demo>(), Preview = Add<RawImage>("Preview") };
            // Only the RawImage is kept on the panel; the AspectRatioFitter on the same object is
            // reached through Preview.gameObject.
            panel.Preview.gameObject.AddComponent<AspectRatioFitter>();
            panel.Devices = Add<Dropdown>("Devices");
            panel.Resolutions = Add<Dropdown>("Resolutions");
            panel.Refresh = Add<Button>("Refresh");
            panel.Open = Add<Button>("Open");
            panel.Close = Add<Button>("Close");
            panel.Diagnostic = Add<Button>("Diagnostic");
            panel.State = Add<Text>("State");
            panel.Info = Add<Text>("Info");
            panel.Error = Add<Text>("Error");
            // Names must match Camera2Demo's non-public instance fields exactly: GetField returns
            // null for a renamed or misspelled one and SetValue then throws
            // NullReferenceException, while a value of the wrong type makes SetValue throw
            // ArgumentException.
            var fields = new (string, Component)[]
            {
                ("m_preview", panel.Preview), ("m_devices", panel.Devices), ("m_resolutions", panel.Resolutions),
                ("m_refresh", panel.Refresh), ("m_open", panel.Open), ("m_close", panel.Close),
                ("m_diagnostic", panel.Diagnostic), ("m_state", panel.State), ("m_info", panel.Info), ("m_error", panel.Error),
            };
            foreach (var (name, value) in fields)
            {
                typeof(Camera2Demo).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(panel.Demo, value);
            }

            root.SetActive(true);
            return panel;
        }

        private static T Add<T>(string name) where T : Component
        {
            // Each control gets its own active GameObject, not a child of root, so its components
            // wake at once and activating root leaves them untouched.
            return new GameObject(name).AddComponent<T>();
        }
    }
}
