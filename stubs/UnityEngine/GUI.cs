// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout), called from OnGUI: nothing is drawn.
// What a frame's OnGUI shows is kept (GUILayout.Shown: the buttons' and text areas' texts), and a run
// presses a button with GUILayout.Press(text): the next Button with that text returns true once.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
    }

    public static class GUILayout
    {
        static readonly List<string> s_Pressed = new List<string>();
        static readonly List<string> s_Shown = new List<string>();
        static int s_ShownFrame = -1;

        /// <summary>The texts of the buttons and text areas of the latest frame's OnGUI.</summary>
        public static IReadOnlyList<string> Shown { get { return s_ShownFrame == Time.frameCount || s_ShownFrame == Time.frameCount - 1 ? s_Shown : new List<string>(); } }
        /// <summary>The stand-in's own: the next Button with this text returns true, once.</summary>
        public static void Press(string text) { s_Pressed.Add(text); }

        static void Show(string text)
        {
            if (s_ShownFrame != Time.frameCount) { s_Shown.Clear(); s_ShownFrame = Time.frameCount; }
            s_Shown.Add(text);
        }

        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static bool Button(string text) { Show(text); return s_Pressed.Remove(text); }
        public static string TextArea(string text) { Show(text); return text; }
    }
}
