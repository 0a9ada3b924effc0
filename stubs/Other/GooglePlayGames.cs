// Stand-in for the Google Play Games plug-in: activating it puts the sign-in stand-in (Social)
// in place; the platform is supported.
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
