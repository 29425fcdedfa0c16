// Stand-in for the NativeShare plugin (outside library): logs what would be shared; there is no share sheet.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string subject, string filePath, string body, string url, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("[NativeShare] Share " + mimeType + ": subject '" + subject + "', body '" + body + "', file '" + filePath + "', url '" + url + "'");
    }
}
