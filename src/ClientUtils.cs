/*
 * Maps the running Unity platform to a one-byte id, and that id to a folder name used to pick
 * per-platform resources; getOSName chains the two.
 */
using UnityEngine;

public static class ClientUtils {

    /// <summary>
    /// Ids run from 0 to 3. Any other value, including the 9 returned for unlisted platforms, has
    /// no folder name.
    /// </summary>
    public static readonly byte ANDROID = 0;
    public static readonly byte IPHONE = 1;
    public static readonly byte WINDOWS = 2;
    public static readonly byte OSX = 3;

    public static string getFolderNameById(byte id)
    {
        if (id == ANDROID)
        {
            return "Android";
        }
        else if (id == IPHONE)
        {
            return "Iphone";
        }
        else if (id == WINDOWS)
        {
            return "Windows";
        }
        else if (id == OSX)
        {
            return "OSX";
        }
        // Reached for ids outside 0 to 3, so callers that build paths from the name get null.
        return null;
    }

    public static byte getIdByPlateform() {
        if (Application.platform == RuntimePlatform.Android)
        {
            return ANDROID;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return IPHONE;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            return WINDOWS;
        }
        else if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            // The editor maps to the same id as the standalone player, so it reads the same
            // per-platform folder.
            return WINDOWS;
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            return OSX;
        }
        else if (Application.platform == RuntimePlatform.OSXEditor)
        {
            return OSX;
        }
        return 9;
    }

    public static string getOSName() {
        return getFolderNameById(getIdByPlateform());
    }
}
