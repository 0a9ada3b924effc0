/*
 * Connects the game to Google Play Games through Unity's Social API and registers itself in the
 * shared Toolbox on Awake. InitPlatform must run before Authenticate, because _serviceAvailable
 * starts false and an earlier call reports failure without trying. Scores go to a leaderboard
 * looked up by name and mapped to its Android ID through the serialized _leaderboards table.
 * Reporting and showing the leaderboard do nothing until the local user is authenticated.
 */
using System;
using UnityEngine;
using GooglePlayGames;
using SecPlayerPrefs;

public class GameCenterManager : MonoBehaviour
{
    [SerializeField]
    private Leaderboard[] _leaderboards;

    /// <summary>
    /// Set only by InitPlatform. It decides whether Authenticate contacts the platform.
    /// </summary>
    private bool _serviceAvailable;

    public bool IsAuthenticated
    {
        get
        {
            return Social.localUser.authenticated;
        }
    }

    public string Username
    {
        get
        {
            // Null, not an empty name, while signed out.
            return IsAuthenticated ? Social.localUser.userName : null;
        }
    }

    void Awake()
    {
        Toolbox.Instance.gameCenterManager = this;
    }

    public void InitPlatform()
    {
        MyDebug.Log("GCM: Init platform");

        bool isPlayServiceAvailable = IsPlayServicesAvailable();
        if (!isPlayServiceAvailable)
        {
            MyDebug.Log("GCM: Play service is NOT available");
            // The stored flag marks that a run without Play services was seen. On the first such
            // run the service is still treated as available and the platform is activated. On
            // later runs the method returns before activation.
            if (SecurePlayerPrefs.HasKey("PlayServiceChecked"))
            {
                _serviceAvailable = false;
                return;
            }
            else
            {
                SecurePlayerPrefs.SetBool("PlayServiceChecked", true);
                SecurePlayerPrefs.Save();
                _serviceAvailable = true;
            }
        }
        else
        {
            MyDebug.Log("GCM: Play service is available");
            _serviceAvailable = true;
            // Clearing the flag makes a later run without Play services count as a first one
            // again.
            if (SecurePlayerPrefs.HasKey("PlayServiceChecked"))
            {
                SecurePlayerPrefs.DeleteKey("PlayServiceChecked");
            }
        }
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
    }

    public void Authenticate(Action<bool, string> OnAuthenticate)
    {
        if (_serviceAvailable)
        {
            Social.localUser.Authenticate(OnAuthenticate);
        }
        else
        {
            OnAuthenticate(false, "GCM: No Play service");
        }
    }

    public void ReportScore(string leaderboardName, long score)
    {
        if (IsAuthenticated)
        {
            string id = null;
            // Linear search by name where the first match wins. No match leaves id null, so
            // nothing is reported.
            for (int i = 0; i < _leaderboards.Length; i++)
            {
                if (_leaderboards[i].name == leaderboardName)
                {
                    id = _leaderboards[i].androidID;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(id))
            {
                MyDebug.Log("GCM: Reporting to LB with ID: " + id);
                Social.ReportScore(score, id, delegate (bool success)
                {
                    if (success)
                    {
                        MyDebug.LogGreen("GCM: Score reported to " + leaderboardName);
                    }
                    else
                    {
                        MyDebug.LogRed("GCM: Score NOT reported to " + leaderboardName);
                    }
                });
            }
        }
    }

    public void ShowLeaderboard()
    {
        if (IsAuthenticated)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public bool IsPlayServicesAvailable()
    {
        return GooglePlayGames.OurUtils.PlatformUtils.Supported;
    }

    [Serializable]
    public class Leaderboard
    {
        public string name;
        public string iosID;
        public string androidID;
    }
}
