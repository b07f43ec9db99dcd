// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, RectOffset) and text enums: keeps values, draws nothing.
namespace UnityEngine
{
    /// <summary>
    /// Label calls here do nothing, and GetLastRect always returns the rectangle (0, 0, 1, 1),
    /// whereas Unity returns the rectangle of the last layout control drawn.
    /// </summary>
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        public static void Label(Rect position, string text, GUIStyle style)
        {
        }
    }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
        {
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUILayoutUtility
    {
        public static Rect GetLastRect()
        {
            return new Rect(0f, 0f, 1f, 1f);
        }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Color textColor { get; set; }
    }

    public class RectOffset
    {
        public int top { get; set; }
        public int bottom { get; set; }
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }
}
