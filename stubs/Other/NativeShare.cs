// Stand-in for the NativeShare plug-in (the OS share sheet): prints what would be shared and keeps
// the last request.
using UnityEngine;

public static class NativeShare
{
    public sealed record Request(string Body, string FilePath);

    // Test hook: the last share request, or null.
    public static Request LastShare { get; private set; }

    public static void Share(string body, string filePath, string url, string subject, string mimeType,
        bool chooser, string chooserText)
    {
        LastShare = new Request(body, filePath);
        Debug.Log("Share: \"" + body + "\" file " + filePath + " url " + url + " (" + mimeType + ")");
    }
}
