/*
 * Stand-in for Unity's immediate-mode GUI, not the engine itself: each call that src/ makes
 * describes what it draws on the stand-in's screen (Engine.cs) instead of rendering it, and a
 * button reports the click that the player gave its number.
 */
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUISkin
    {
        public GUIStyle label = new GUIStyle(), button = new GUIStyle();

        public GUIStyle GetStyle(string styleName)
        {
            // Any name other than button gives the label style here, whereas Unity looks the name
            // up among the skin's styles.
            return styleName.ToLower() == "button" ? button : label;
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();

        /// <summary>Every character is 10 wide and a line 20 high.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            return new Vector2 { x = (content.text ?? string.Empty).Length * 10, y = 20 };
        }
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.white;
    }

    public class GUIContent
    {
        public string text;

        public GUIContent(string text)
        {
            this.text = text;
        }
    }

    public class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin;
        public static int depth;
        public static Color color;
        public static Matrix4x4 matrix;
        internal static Stack<Vector2> groups = new Stack<Vector2>();

        /// <summary>The state that each OnGUI call begins with.</summary>
        internal static void Reset()
        {
            skin = null;
            depth = 0;
            color = Color.white;
            groups.Clear();
        }

        public static void BeginGroup(Rect position)
        {
            Vector2 at = groups.Count > 0 ? groups.Peek() : new Vector2();
            groups.Push(new Vector2 { x = at.x + position.x, y = at.y + position.y });
        }

        public static void EndGroup()
        {
            groups.Pop();
        }

        public static void DrawTexture(Rect position, Texture2D image)
        {
            if (image == null)
                return;
            Vector2 at = groups.Count > 0 ? groups.Peek() : new Vector2();
            string line = string.Format("image {0} at {1:0},{2:0} {3:0}x{4:0}", image.name, at.x + position.x, at.y + position.y, position.width, position.height);
            Engine.Draw(color.a < 1 ? line + " " + (int)System.Math.Round(color.a * 100) + "%" : line);
        }

        /// <summary>
        /// scaleMode and alphaBlend are ignored here, whereas Unity scales and blends by them.
        /// </summary>
        public static void DrawTexture(Rect position, Texture2D image, ScaleMode scaleMode, bool alphaBlend)
        {
            DrawTexture(position, image);
        }

        /// <summary>A label drawn again with the same text, as a shadow is, shows once in its last colour.</summary>
        public static void Label(Rect position, string text)
        {
            Color c = skin.label.normal.textColor;
            Engine.DrawLabel(text, string.Format("text #{0:X2}{1:X2}{2:X2}: {3}", (int)(c.r * 255 + .5f), (int)(c.g * 255 + .5f), (int)(c.b * 255 + .5f), text.TrimEnd('\n').Replace("\n", "\n    ")));
        }

        /// <summary>
        /// The position is ignored: Unity clicks a button by the mouse within its rectangle, while
        /// here the click comes by the button's number.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            return Engine.Button(text);
        }

        public static bool Button(Rect position, Texture2D image)
        {
            return Engine.Button(image == null ? string.Empty : image.name);
        }
    }

    public static class GUILayout
    {
        /// <summary>
        /// These do nothing here, whereas Unity lays out the controls placed between them.
        /// </summary>
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginVertical() { }
        public static void EndVertical() { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }

        public static GUILayoutOption ExpandHeight(bool expand)
        {
            return new GUILayoutOption();
        }

        public static GUILayoutOption ExpandWidth(bool expand)
        {
            return new GUILayoutOption();
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUI.Button(new Rect(), text);
        }

        public static bool Button(Texture2D image, params GUILayoutOption[] options)
        {
            return GUI.Button(new Rect(), image);
        }
    }
}
