// Stand-in for the Taptic plug-in (the device's vibration motor): supported; each pulse is printed.
using UnityEngine;

public enum TapticImpact
{
    Light
}

public enum TapticNotification
{
    Warning
}

public static class TapticManager
{
    public static bool IsSupport()
    {
        return true;
    }

    public static void Impact(TapticImpact impact)
    {
        Debug.Log("Taptic: impact " + impact);
    }

    public static void Notification(TapticNotification notification)
    {
        Debug.Log("Taptic: notification " + notification);
    }
}
