// Stand-in for the publisher SDK's time keeper (ELBELIA.TimeManager), a real replacement on the
// device clock: named time stamps, kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using HM;
using UnityEngine;

namespace ELBELIA
{
    public class TimeManager : HMSingleton<TimeManager>
    {
        private static readonly JsonDataFile<DateTime> _file = new JsonDataFile<DateTime>("time-stamps.json");

        public static event Action<MonoBehaviour> OnTimeManagerUpdated;

        // Test hook: "now" is the device clock plus this offset. Only tests change it.
        public static TimeSpan ClockOffset { get; set; }

        private static DateTime Now => DateTime.UtcNow + ClockOffset;

        public void Initialize()
        {
            Stamps();
            Debug.Log("TimeManager: initialized");
            OnTimeManagerUpdated?.Invoke(this);
        }

        public bool HasKey(string key)
        {
            return Stamps().ContainsKey(key);
        }

        public void ResetTimeStampForKey(string key, double secondsInPast = 0)
        {
            Stamps()[key] = Now - TimeSpan.FromSeconds(secondsInPast);
            _file.Save();
        }

        // Whole seconds since the key's stamp; 0 with no stamp.
        public int ElapsedTimeForKey(string key)
        {
            DateTime stamp;
            return Stamps().TryGetValue(key, out stamp) ? (int)(Now - stamp).TotalSeconds : 0;
        }

        // Seconds left until the stamp plus the interval: 0 or less once passed, 0 with no stamp.
        public float FireTimeWithTimeInterval(double interval, string key)
        {
            DateTime stamp;
            return Stamps().TryGetValue(key, out stamp) ? (float)(stamp.AddSeconds(interval) - Now).TotalSeconds : 0f;
        }

        private static Dictionary<string, DateTime> Stamps()
        {
            return _file.Values;
        }
    }
}
