// Stand-in for the Google Play Games plug-in: Activate only prints (Social signs in without it);
// DebugLogEnabled is kept as set; the platform is supported.
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled { get; set; }

        public static void Activate()
        {
            Debug.Log("PlayGames: activated");
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public static class PlatformUtils
    {
        public static bool Supported => true;
    }
}
