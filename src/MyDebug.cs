/*
 * Wraps Unity's Debug.Log so messages print only in development builds; the colour-named variants
 * all forward to Log unchanged, so they add no colour or other formatting.
 */
using UnityEngine;

public static class MyDebug
{
    public static void Log(string logString)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(logString);
        }
    }

    public static void LogRed(string logString)
    {
        Log(logString);
    }
    public static void LogBlue(string logString)
    {
        Log(logString);
    }
    public static void LogGreen(string logString)
    {
        Log(logString);
    }
    public static void LogWhite(string logString)
    {
        Log(logString);
    }
    public static void LogGray(string logString)
    {
        Log(logString);
    }
}
