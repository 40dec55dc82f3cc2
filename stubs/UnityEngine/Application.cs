// Stand-in for Unity's application services: Application, Screen, Debug with its log callback,
// Input (touches that the host sets for a frame), SystemInfo, Analytics and CrashReporting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    /// <summary>
    /// Only these languages exist, so ReadSystemLanguage gives Unknown for every other UI language,
    /// where Unity would name it.
    /// </summary>
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Spanish = 34, Unknown = 42 }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1280 by 720 until SetResolution, which ignores fullscreen; in Unity these are
        /// read-only and give the real screen size.
        /// </summary>
        public static int width = 1280;
        public static int height = 720;
        public static float dpi = 0;
        public static int sleepTimeout;

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always true here; in the editor, Unity gives false outside Play Mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        /// <summary>The machine's UI language, as a device gives its own; Unknown when it names none.</summary>
        public static SystemLanguage systemLanguage = ReadSystemLanguage();
        static string sDataPath;

        /// <summary>Where saves go; settable here so that tests keep their own.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (sDataPath == null)
                    sDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SledgeGame");
                Directory.CreateDirectory(sDataPath);
                return sDataPath;
            }
            set { sDataPath = value; }
        }

        static SystemLanguage ReadSystemLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            if (!culture.IsNeutralCulture) culture = culture.Parent;
            SystemLanguage language;
            return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
        }

        internal static void ResetEvents()
        {
            logMessageReceived = null;
            targetFrameRate = -1;
        }

        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        /// <summary>Writes a blank PNG of the screen's size into persistentDataPath.</summary>
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, Png.Blank(Screen.width, Screen.height));
            Debug.Log("Screenshot saved: " + path);
        }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string line = (type == LogType.Log ? string.Empty : type + ": ") + message;
            Engine.Log.Add(line);
            Console.WriteLine(type == LogType.Exception ? line + "\n  " + stackTrace.Trim().Replace("\n", "\n  ") : line);
            LogCallback handlers = logMessageReceived;
            if (handlers != null) handlers(message, stackTrace, type);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Application.Write(LogType.Log, Text(message), Trace("Log", new System.Diagnostics.StackTrace(1))); }
        public static void LogError(object message) { Application.Write(LogType.Error, Text(message), Trace("LogError", new System.Diagnostics.StackTrace(1))); }

        public static void LogException(Exception e)
        {
            Application.Write(LogType.Exception, e.GetType().Name + ": " + e.Message, Trace("LogException", new System.Diagnostics.StackTrace(e)));
        }

        /// <summary>
        /// Does nothing; in Unity it pauses the editor.
        /// </summary>
        public static void Break() { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        /// <summary>Unity's form: the Debug call, then one "Class:Method()" line a frame of the game's code.</summary>
        static string Trace(string method, System.Diagnostics.StackTrace st)
        {
            StringBuilder sb = new StringBuilder("UnityEngine.Debug:" + method + "(Object)\n");
            foreach (System.Diagnostics.StackFrame f in st.GetFrames())
            {
                System.Reflection.MethodBase m = f.GetMethod();
                Type t = m == null ? null : m.DeclaringType;
                if (t == null) continue;
                string ns = t.Namespace ?? string.Empty;
                if (ns.StartsWith("System") || ns.StartsWith("Microsoft") || ns.StartsWith("Xunit") || ns == "UnityEngine") continue;
                sb.Append(t.FullName.Replace('+', '/')).Append(':').Append(m.Name).Append("()\n");
            }
            return sb.ToString();
        }
    }

    static class Png
    {
        /// <summary>A black RGB image.</summary>
        public static byte[] Blank(int width, int height)
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 3];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            BigEndian(header, 0, width);
            BigEndian(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            BigEndian(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            s.Write(body, 0, body.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            BigEndian(len, 0, (int)~crc);
            s.Write(len, 0, 4);
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode { None = 0, Space = 32, UpArrow = 273, DownArrow = 274, RightShift = 303 }

    public static class Input
    {
        /// <summary>The touches of this frame, set by the host.</summary>
        public static Touch[] touches = new Touch[0];

        public static Touch GetTouch(int index) { return touches[index]; }

        // The host gives touches only: no key or mouse button is ever pressed.
        public static bool GetKey(KeyCode key) { return false; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Built only from the machine name, so two machines with the same name get the
                // same identifier; Unity's identifier comes from the device.
                int h = 17;
                foreach (char c in Environment.MachineName) h = h * 31 + c;
                return h.ToString("x8");
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>Logs the event with its data.</summary>
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            // Only logs the event and returns nothing, while Unity's sends it and returns an
            // AnalyticsResult.
            Debug.Log("Analytics event " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
        }
    }
}

namespace UnityEngine.CrashLog
{
    public static class CrashReporting
    {
        /// <summary>
        /// Only logs; no crash reporter is set up.
        /// </summary>
        public static void Init(string appId, string version, string userId) { Debug.Log("Crash reporting set up for " + appId); }
    }
}
