// Stand-in for the Unity engine (UnityEngine): input, screen and device information on a machine with no game device.
// Nothing is pressed or touched unless the internal Set* calls (for tests or a host) put it there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode
    {
        None = 0, Tab = 9, Escape = 27, Space = 32,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304, LeftAlt = 308,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton4 = 334, JoystickButton5 = 335,
        Joystick1Button0 = 350, Joystick2Button0 = 370,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public float pressure { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Key/button state with the frame of its last change, so Down/Up answer only in that frame, as Unity's do.
        static readonly Dictionary<KeyCode, (bool held, int frame)> s_Keys = new Dictionary<KeyCode, (bool, int)>();
        static readonly (bool held, int frame)[] s_Mouse = new (bool, int)[3];
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Touch[] s_Touches = new Touch[0];
        static string[] s_Joysticks = new string[0];

        internal static void SetKey(KeyCode key, bool held) { lock (s_Keys) s_Keys[key] = (held, Time.frameCount); }
        internal static void SetTouches(params Touch[] touches) => s_Touches = touches ?? new Touch[0];
        internal static void SetAxis(string axisName, float value) { lock (s_Axes) s_Axes[axisName] = value; }
        /// <summary>The joysticks connected, by name; their buttons are keys (JoystickButton0...) set with SetKey.</summary>
        internal static void SetJoysticks(params string[] names) => s_Joysticks = names ?? new string[0];

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) { lock (s_Keys) return s_Keys.TryGetValue(key, out var s) && s.held; }
        public static bool GetKeyDown(KeyCode key) { lock (s_Keys) return s_Keys.TryGetValue(key, out var s) && s.held && s.frame == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { lock (s_Keys) return s_Keys.TryGetValue(key, out var s) && !s.held && s.frame == Time.frameCount; }

        public static bool GetMouseButton(int button) => CheckButton(button).held;
        public static bool GetMouseButtonDown(int button) { var s = CheckButton(button); return s.held && s.frame == Time.frameCount; }
        public static bool GetMouseButtonUp(int button) { var s = CheckButton(button); return !s.held && s.frame == Time.frameCount && s.frame > 0; }
        static (bool held, int frame) CheckButton(int b)
        {
            if (b < 0 || b > 2) throw new ArgumentException("Invalid mouse button index.");
            return s_Mouse[b];
        }

        /// <summary>The value of a virtual axis; with no device moving it, 0.</summary>
        public static float GetAxis(string axisName) { lock (s_Axes) return s_Axes.TryGetValue(axisName, out var v) ? v : 0f; }

        public static Touch[] touches => (Touch[])s_Touches.Clone();
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index) => s_Touches[index];
        public static string[] GetJoystickNames() => (string[])s_Joysticks.Clone();
    }

    public static class Screen
    {
        /// <summary>No display here: the size of the game's landscape reference screen, 1280x720.</summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        /// <summary>0 when the display's density is unknown, as here.</summary>
        public static float dpi => 0f;
        public static bool fullScreen { get; set; }
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>Seconds before the screen dims; -2 (Unity's SleepTimeout.SystemSetting) leaves it to the system.</summary>
        public static int sleepTimeout { get; set; } = -2;
    }

    public static class SystemInfo
    {
        static string s_Id;

        /// <summary>Hex hash of this machine's identity (machine-id file or host name plus user), the same on every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string seed = null;
                foreach (var f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    try { if (File.Exists(f)) { seed = File.ReadAllText(f).Trim(); break; } } catch (IOException) { } catch (UnauthorizedAccessException) { }
                if (string.IsNullOrEmpty(seed)) seed = Environment.MachineName + "/" + Environment.UserName;
                using (var sha = SHA1.Create())
                    return s_Id = string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(seed)).Select(b => b.ToString("x2")));
            }
        }
        public static string deviceName => Environment.MachineName;
        public static string processorType
        {
            get
            {
                try
                {
                    var line = File.Exists("/proc/cpuinfo") ? File.ReadLines("/proc/cpuinfo").FirstOrDefault(l => l.StartsWith("model name")) : null;
                    if (line != null) return line.Substring(line.IndexOf(':') + 1).Trim();
                }
                catch (IOException) { }
                return Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") ?? (Environment.Is64BitOperatingSystem ? "x86_64" : "x86");
            }
        }
        /// <summary>Physical memory in megabytes (0 when the system doesn't say).</summary>
        public static int systemMemorySize
        {
            get
            {
                try
                {
                    var line = File.Exists("/proc/meminfo") ? File.ReadLines("/proc/meminfo").FirstOrDefault(l => l.StartsWith("MemTotal:")) : null;
                    if (line != null) return (int)(long.Parse(new string(line.Where(char.IsDigit).ToArray())) / 1024);
                }
                catch (IOException) { }
                return 0;
            }
        }
        // There is no graphics device: Unity's own answers for running without one.
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsMemorySize => 0;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => false;
    }

    public static class Handheld
    {
        /// <summary>No vibrator here; the count of requests is kept so callers' effect can be seen.</summary>
        internal static int VibrateCount;
        public static void Vibrate() => System.Threading.Interlocked.Increment(ref VibrateCount);
    }
}
