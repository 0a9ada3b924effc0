// Stand-in for Unity's engine core: the device side (Time, Input, Screen, Application, Debug).
// Time and touches come from EngineHost's frames. Some answers are fixed: the screen is 1080 x 1920,
// no splash screen shows, there is no advertising id and this is a development build. The network
// state is a setting (reachable over a local network until set); the data folder and the product's
// name and identifier come from the GAME_* environment variables (see README).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;

        /// <summary>Game time: the sum of the frames' lengths so far.</summary>
        public static float time => (float)_time;
        public static float deltaTime { get; private set; }
        public static float realtimeSinceStartup => (float)_time;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt) => (frameCount, deltaTime, _time) = (frameCount + 1, dt, _time + dt);
        internal static void Reset() => (frameCount, deltaTime, _time) = (0, 0f, 0);
    }

    /// <summary>A touch from EngineHost.Touch is the mouse button of the next frame.</summary>
    public static class Input
    {
        internal static Vector2? _pendingTouch;
        private static bool _down;

        public static Vector3 mousePosition { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;

        public static bool GetMouseButtonDown(int button) => button == 0 && _down;

        internal static void BeginFrame()
        {
            _down = _pendingTouch.HasValue;
            mousePosition = _pendingTouch ?? mousePosition;
            _pendingTouch = null;
        }

        internal static void Reset() => (_pendingTouch, _down, mousePosition, multiTouchEnabled) = (null, false, Vector3.zero, true);
    }

    public static class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        private static string _dataPath;

        /// <summary>A setting; back to ReachableViaLocalAreaNetwork on EngineHost.Reset.</summary>
        public static NetworkReachability internetReachability { get; set; } =
            NetworkReachability.ReachableViaLocalAreaNetwork;

        /// <summary>For tests: the last address given to OpenURL (null after EngineHost.Reset).</summary>
        public static string LastOpenedURL { get; private set; }

        /// <summary>GAME_DATA_PATH, else "data" in the current directory; created if missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                _dataPath ??= Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "data");
                Directory.CreateDirectory(_dataPath);
                return _dataPath;
            }
        }

        public static string productName => Environment.GetEnvironmentVariable("GAME_PRODUCT_NAME") ?? "Game";
        public static string identifier => Environment.GetEnvironmentVariable("GAME_IDENTIFIER") ?? "com.example.game";
        public static int targetFrameRate { get; set; } = -1;
        public static bool isShowingSplashScreen => false;

        /// <summary>Points persistentDataPath at the folder (created if missing).</summary>
        public static void SetPersistentDataPath(string path)
        {
            _dataPath = Path.GetFullPath(path);
            Directory.CreateDirectory(_dataPath);
        }

        /// <summary>The device's browser is not rebuilt: prints "OpenURL: address".</summary>
        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>No device id here: false, and the callback is not called.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback) => false;

        internal static void Reset() =>
            (LastOpenedURL, internetReachability) = (null, NetworkReachability.ReachableViaLocalAreaNetwork);
    }

    /// <summary>Logs go to Console.Out. This counts as a development build.</summary>
    public static class Debug
    {
        public static bool isDebugBuild => true;

        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogError(object message) => Log("Error: " + message);

        /// <summary>Nothing: the renderer is not rebuilt.</summary>
        public static void DrawLine(Vector3 start, Vector3 end)
        {
        }
    }
}
