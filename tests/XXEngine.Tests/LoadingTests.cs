/*
 * Tests CSV reading, loading assets, shaders and scenes in Resources mode, the per-platform folder
 * names and paths, and the string, file-search and MD5 tools. Assets come from the Assets folder
 * that Engine sets as Application.dataPath. Static settings such as the load mode, the platform
 * and the folder name are set by each test, and put back in finally blocks where later tests
 * depend on them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace XXEngine.Tests
{
    public class LoadingTests
    {
        [Fact]
        public void CsvRowsAfterTheHeaderAreKeyedByTheirFirstColumn()
        {
            var rows = CSVHelper.Read("Data/table");

            Assert.Equal(new[] { "1", "2" }, rows.Keys.ToArray());
            Assert.Equal(new[] { "1", "Knight", "100" }, rows["1"]);
            Assert.Equal("80", rows["2"][2]);

            // This file goes into the Resources folder the reader uses: two header rows, one data
            // row with CRLF endings and a trailing blank line. Only key "1" results and "Knight"
            // has no trailing carriage return. So both header rows are skipped, the blank line is
            // dropped and CR is removed, while each row keeps its key column.
            File.WriteAllText(Path.Combine(Application.dataPath, "Resources/Data/crlf.csv"), "id,name\r\nint,string\r\n1,Knight\r\n\r\n");
            var crlf = CSVHelper.Read("Data/crlf");
            Assert.Equal(new[] { "1" }, crlf.Keys.ToArray());
            Assert.Equal(new[] { "1", "Knight" }, crlf["1"]);
        }

        [Fact]
        public void ResourcesModeLoadsAssetsFromResources()
        {
            SResources.Mode = LoadMode.Resources;

            Assert.Contains("Knight", ((TextAsset)SResources.Load("Data/table")).text);
            Assert.Equal("table", SResources.Load<TextAsset>("Data/table").name);
            // Loading the text asset as a Sprite gives null, as does a missing path; neither
            // throws.
            Assert.Null(SResources.Load<Sprite>("Data/table"));
            Assert.Null(SResources.Load("Data/missing"));
            // LoadAll returns the three frame sprites, named 1, 2 and 3, in that order.
            Assert.Equal(new[] { "1", "2", "3" }, SResources.LoadAll("Frames").Select(o => o.name));
            Assert.Equal(3, SResources.LoadAll<Sprite>("Frames").Length);
        }

        [Fact]
        public void ShadersAreFoundByNameOnDesktopAndLoadedOnMobile()
        {
            SResources.Mode = LoadMode.Resources;
            try
            {
                // Under the default editor platform the shader is found by its full name. On
                // Android, "Diffuse" is loaded, and on iPhone, "Mobile/Diffuse" gives null.
                Assert.Equal("Mobile/Diffuse", SResources.LoadShader("Mobile/Diffuse").name);
                Application.platform = RuntimePlatform.Android;
                Assert.Equal("Diffuse", SResources.LoadShader("Diffuse").name);
                Application.platform = RuntimePlatform.IPhonePlayer;
                Assert.Null(SResources.LoadShader("Mobile/Diffuse"));
            }
            finally
            {
                // The platform is static, so it is put back for the later tests.
                Application.platform = RuntimePlatform.WindowsEditor;
            }
        }

        [Fact]
        public void LoadSceneLoadsThePathsLastSegment()
        {
            SResources.Mode = LoadMode.Resources;

            SResources.LoadScene("Scenes/Battle");

            Assert.Equal("battle", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void PlatformFolderNamesAndPaths()
        {
            Assert.Equal("Android", SPathTools.GetPlatformFolderName(RuntimePlatform.Android));
            Assert.Equal("IOS", SPathTools.GetPlatformFolderName(RuntimePlatform.IPhonePlayer));
            Assert.Equal("Windows", SPathTools.GetPlatformFolderName(RuntimePlatform.OSXPlayer));
            // Android maps to "Android", iPhone to "IOS", OSXPlayer to "Windows" and Linux to
            // null. The paths below end in "Windows" while the platform is the Windows editor.
            Assert.Null(SPathTools.GetPlatformFolderName(RuntimePlatform.LinuxPlayer));
            Assert.Equal(Application.persistentDataPath + "/Windows", SPathTools.GetAppFilePath());
            Assert.Equal(Application.streamingAssetsPath + "/Windows", SPathTools.GetPlatformStreamingAssetsPathDataPath());

            SPathTools.PlatformFolderName = "Custom";
            try
            {
                // Once PlatformFolderName is set, it replaces the mapping for every platform,
                // Android included.
                Assert.Equal("Custom", SPathTools.GetPlatformFolderName(RuntimePlatform.Android));
                Assert.Equal(Application.persistentDataPath + "/Custom", SPathTools.GetPlatformPersistentDataPath());
            }
            finally
            {
                SPathTools.PlatformFolderName = "";
            }
            // The segment "Windows" becomes "Android", the leading slash is dropped and a trailing
            // one is added.
            Assert.Equal("a/Android/b/", SPathTools.GetChangePath("/a/Windows/b", "Windows", "Android"));
        }

        [Fact]
        public void Tools()
        {
            // Only the first letter is raised: the rest of "heLLo" keeps its case, and an empty
            // string stays empty.
            Assert.Equal("HeLLo", STools.ToUpTitle("heLLo"));
            Assert.Equal("A", STools.ToUpTitle("a"));
            Assert.Equal("", STools.ToUpTitle(""));

            string dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            File.WriteAllText(Path.Combine(dir, "sub", "data.txt"), "abc");
            Assert.Equal(Path.Combine(dir, "sub", "data.txt"), STools.FindFileByName(dir, "data"));
            // data.txt lies in the subfolder sub and is found by its name without the extension.
            // With false, the search does not enter sub and returns "".
            Assert.Equal("", STools.FindFileByName(dir, "data", false));

            // The expected value is the lowercase hex MD5 of the three bytes written above. A
            // missing file throws a plain Exception whose message starts with the text checked
            // below.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", STools.Md5File(Path.Combine(dir, "sub", "data.txt")));
            var e = Assert.Throws<Exception>(() => STools.Md5File(Path.Combine(dir, "none.txt")));
            Assert.StartsWith("md5file() fail, error:", e.Message);
        }
    }
}
