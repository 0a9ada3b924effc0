// Stand-in for the NativeShare plug-in (the OS share sheet): prints what would be shared and keeps
// the last request.
using UnityEngine;

public static class NativeShare
{
    public sealed record Request(string Body, string FilePath, string Url, string Subject, string MimeType,
        bool Chooser, string ChooserText);

    // Test hook: the last share request, or null.
    public static Request LastShare { get; private set; }

    public static void Share(string body, string filePath, string url, string subject, string mimeType,
        bool chooser, string chooserText)
    {
        LastShare = new Request(body, filePath, url, subject, mimeType, chooser, chooserText);
        Debug.Log("Share: \"" + body + "\" file " + filePath + " url " + url + " (" + mimeType + ")");
    }
}
