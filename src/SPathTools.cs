/*
 * Builds per-platform storage paths by appending a platform folder name to Unity's persistent data
 * and streaming assets roots. The static PlatformFolderName, when set, overrides the detected name
 * for every path built afterwards. GetChangePath rewrites one folder name inside a slash-separated
 * path.
 */
using UnityEngine;

namespace XXEngine
{
    public class SPathTools
    {
        public static string PlatformFolderName = "";

        public static string GetPlatformFolderName(RuntimePlatform platform)
        {
            // A non-empty override wins regardless of the platform argument.
            if (!string.IsNullOrEmpty(PlatformFolderName))
            {
                return PlatformFolderName;
            }
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "IOS";
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    // macOS editor and player share the "Windows" folder name. Unlisted platforms
                    // get null, which string concatenation turns into an empty folder, e.g.
                    // "<root>/".
                    return "Windows";
                default:
                    return null;
            }
        }

        public static string GetPlatformPersistentDataPath()
        {
            return Application.persistentDataPath + "/" + GetPlatformFolderName(UnityEngine.Application.platform);
        }
        public static string GetPlatformStreamingAssetsPathDataPath()
        {
            return Application.streamingAssetsPath + "/" + GetPlatformFolderName(UnityEngine.Application.platform);
        }

        public static string GetAppFilePath()
        {
            return GetPlatformPersistentDataPath();
        }

        /// <summary>
        /// Example: ("/a/Windows/b", "Windows", "Android") gives "a/Android/b/". Empty segments are
        /// dropped, so a leading slash is lost and a trailing slash is always added. Every segment
        /// equal to curPath is replaced.
        /// </summary>
        public static string GetChangePath(string tmpPath, string curPath, string targetPath)
        {
            string tmpPathStr = "";
            string[] folders = tmpPath.Split('/');
            foreach (string folder in folders)
            {
                if (string.IsNullOrEmpty(folder)) continue;
                if (folder.Equals(curPath))
                {
                    tmpPathStr += targetPath + '/';
                }
                else
                {
                    tmpPathStr += folder + '/';
                }
            }
            return tmpPathStr;
        }
    }
}
