// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI, GUIText and Gizmos. There is no screen, so nothing
// is drawn; a button reports a click only when one was queued for it (QueueClick, for tests or a host).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public string text { get; set; } = "";
        public string tooltip { get; set; } = "";
        public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
    }

    public class GUISkin : ScriptableObject { }

    public static class GUI
    {
        static readonly List<string> s_Clicks = new List<string>();
        static GUISkin s_Skin;

        /// <summary>Makes the next Button drawn with this text or tooltip report a click.</summary>
        internal static void QueueClick(string textOrTooltip) { lock (s_Clicks) s_Clicks.Add(textOrTooltip); }

        public static Color color { get; set; } = Color.white;
        /// <summary>Tooltip of the control under the mouse; no mouse hovers here, so it is what was last set.</summary>
        public static string tooltip { get; set; } = "";
        public static GUISkin skin { get => s_Skin ? s_Skin : (s_Skin = ScriptableObject.CreateInstance<GUISkin>()); set => s_Skin = value; }

        public static void Label(Rect position, string text) { }
        public static bool Button(Rect position, GUIContent content)
        {
            lock (s_Clicks)
            {
                int i = s_Clicks.FindIndex(c => c == content.text || (content.tooltip != "" && c == content.tooltip));
                if (i < 0) return false;
                s_Clicks.RemoveAt(i);
                return true;
            }
        }
    }

    public enum EventType { KeyDown = 4, KeyUp = 5, Layout = 8 }

    /// <summary>The GUI event being handled. No device feeds events here, so the current one is a layout pass unless
    /// a host sets another.</summary>
    public class Event
    {
        public static Event current { get; internal set; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public KeyCode keyCode { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }

    public static class GUILayout
    {
        public static void Label(string text) { }
        public static void Space(float pixels) { }
    }

    /// <summary>Legacy on-screen text element: keeps its text.</summary>
    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
    }

    /// <summary>Scene-view helpers; they draw nothing here but keep their colour and matrix state.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
    }
}
