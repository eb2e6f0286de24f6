// Stand-in for UnityEngine Screen, Resolution, Cursor and QualitySettings: a fixed 1920x1080 display holding what is set.
using System;

namespace UnityEngine
{
    // Each boot (tests boot several times in one process) starts these engine-wide settings afresh.
    internal static class ModulesReset
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void Reset()
        {
            Screen.Reset(); Cursor.Reset(); QualitySettings.Reset(); PhysicsWorld.Reset(); Shader.ResetGlobals();
            AudioListener.volume = 1f; AudioListener.pause = false;
            Physics.gravity = new Vector3(0f, -9.81f, 0f); Physics.queriesHitTriggers = true;
        }
    }

    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }
    public enum CursorLockMode { None = 0, Locked = 1, Confined = 2 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        /// <summary>
        /// The list of resolutions is fixed in this stub, unlike Unity, which reports the modes the
        /// display supports.
        /// </summary>
        static readonly Resolution[] all =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };
        static Resolution current = all[2];
        static FullScreenMode mode = FullScreenMode.FullScreenWindow;
        internal static void Reset() { current = all[2]; mode = FullScreenMode.FullScreenWindow; }

        public static int width => current.width;
        public static int height => current.height;
        public static Resolution currentResolution => current;
        public static Resolution[] resolutions => (Resolution[])all.Clone();
        public static bool fullScreen { get => mode != FullScreenMode.Windowed; set => mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static float brightness { get; set; } = 1f;

        public static void SetResolution(int width, int height, bool fullscreen) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, current.refreshRate);
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) => SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            // The new resolution takes effect at once in this stub, unlike Unity, which switches
            // only after the current frame ends.
            current = new Resolution { width = Math.Max(1, width), height = Math.Max(1, height), refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
            mode = fullscreenMode;
        }
    }

    public static class Cursor
    {
        internal static void Reset() { visible = true; lockState = CursorLockMode.None; }
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        static int level = 1;
        internal static void Reset() { level = 1; vSyncCount = 1; }
        /// <summary>
        /// This stub offers exactly two quality levels, unlike Unity, which uses the levels set up
        /// in the project.
        /// </summary>
        public static string[] names => new[] { "Low", "High" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static float shadowDistance { get; set; } = 40f;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
    }
}
