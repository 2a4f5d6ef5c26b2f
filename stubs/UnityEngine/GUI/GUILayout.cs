// Part of the stand-in for the Unity engine: immediate-mode GUILayout for the debug screens, pressed and read by the player.
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    /// <summary>
    /// Nothing is drawn: each OnGUI pass records what it shows, and a button the player pressed between
    /// frames returns true during the next frame.
    /// </summary>
    public static class GUILayout
    {
        private static List<string> s_Drawn = new List<string>();
        private static int s_DrawFrame = -1;
        private static HashSet<string> s_Pressed = new HashSet<string>();
        private static Dictionary<int, string> s_Typed = new Dictionary<int, string>();
        private static int s_InputFrame = -1;
        private static int s_FieldIndex;

        // For the player: what the last frame's OnGUI passes showed, in order: "text" for labels,
        // "[text]" for buttons, "{text}" for text fields.
        public static List<string> drawn
        {
            get { return s_DrawFrame == Time.frameCount ? s_Drawn : new List<string>(); }
        }

        // For the player: press the button labelled so.
        public static void Press(string label)
        {
            ForNextFrame();
            s_Pressed.Add(label);
        }

        // For the player: type text into the index-th text field (in drawing order, from 0).
        public static void Type(int index, string text)
        {
            ForNextFrame();
            s_Typed[index] = text;
        }

        private static void ForNextFrame()
        {
            if (s_InputFrame != Time.frameCount + 1)
            {
                s_InputFrame = Time.frameCount + 1;
                s_Pressed.Clear();
                s_Typed.Clear();
            }
        }

        private static void Draw(string entry)
        {
            if (s_DrawFrame != Time.frameCount)
            {
                s_DrawFrame = Time.frameCount;
                s_Drawn.Clear();
                s_FieldIndex = 0;
            }
            s_Drawn.Add(entry);
        }

        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            Draw(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            Draw("[" + text + "]");
            return s_InputFrame == Time.frameCount && s_Pressed.Remove(text);
        }

        public static string TextField(string text, params GUILayoutOption[] options)
        {
            Draw(null);
            int index = s_FieldIndex++;
            string typed;
            if (s_InputFrame == Time.frameCount && s_Typed.TryGetValue(index, out typed))
            {
                text = typed;
            }
            s_Drawn[s_Drawn.Count - 1] = "{" + text + "}";
            return text;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
    }
}
