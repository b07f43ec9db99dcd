// Stand-in for Unity's Screen and SystemInfo: a phone-sized screen whose size and orientation the app (or a test) sets; device facts of this machine.
using System;

namespace UnityEngine
{
    public static class Screen
    {
        static int s_Width;
        static int s_Height;
        static ScreenOrientation s_Orientation;

        static Screen()
        {
            ResetState();
        }

        internal static void ResetState()
        {
            s_Width = 1080;
            s_Height = 1920;
            s_Orientation = ScreenOrientation.Portrait;
        }

        public static int width
        {
            get { return s_Width; }
        }

        public static int height
        {
            get { return s_Height; }
        }

        public static float dpi
        {
            // A fixed value, where Unity reports the device's own dpi.
            get { return 480f; }
        }

        public static Resolution currentResolution
        {
            get
            {
                Resolution r = new Resolution();
                r.width = s_Width;
                r.height = s_Height;
                return r;
            }
        }

        public static ScreenOrientation orientation
        {
            get { return s_Orientation; }
            set
            {
                s_Orientation = value;
                bool portrait = value == ScreenOrientation.Portrait;
                if (portrait != (s_Height >= s_Width))
                {
                    int w = s_Width;
                    s_Width = s_Height;
                    s_Height = w;
                }
            }
        }

        /// <summary>
        /// fullscreen is ignored and the size changes at once, whereas Unity applies a new
        /// resolution when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }

        public override string ToString()
        {
            return width + " x " + height;
        }
    }

    /// <summary>
    /// Unity's other orientations, such as upside-down portrait, landscape right and auto-rotation,
    /// are absent.
    /// </summary>
    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
                {
                    byte[] hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
                    return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
                }
            }
        }

        public static string deviceModel
        {
            get { return Environment.MachineName; }
        }

        public static string operatingSystem
        {
            get { return Environment.OSVersion.ToString(); }
        }
    }
}
