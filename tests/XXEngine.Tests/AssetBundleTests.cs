/*
 * Builds a throwaway set of zip files that stand for asset bundles, with manifests listing each
 * bundle's dependencies, and drives the bundle manager and SResources through them. Dir is written
 * once for the class and shared by every test. xUnit makes a new instance per test, so the
 * constructor points the manager at Dir and switches SResources to bundle mode each time. Each
 * test ends by unloading bundles, destroying the manager's GameObject and stepping a frame so the
 * deferred destroy happens, then restoring Resources mode.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace XXEngine.Tests
{
    public class AssetBundleTests
    {
        /// <summary>
        /// Static, so the files are written once, when the class is first used, and every test
        /// reads the same folder.
        /// </summary>
        static readonly string Dir = WriteBundles();

        static string WriteBundles()
        {
            // The bundles sit in a folder named Windows, the same name as the main manifest bundle
            // written into it; the streaming-assets test relies on Dir's parent holding this
            // folder.
            string dir = Directory.CreateTempSubdirectory().CreateSubdirectory("Windows").FullName;
            // Each manifest line reads "bundle: dependencies", so ui.main.ld and ui.shop.ld both
            // depend on common.ld, while common.ld and scenes.u3d depend on nothing.
            Bundle(dir, "Windows", "AssetBundleManifest", "common.ld:\nui.main.ld: common.ld\nui.shop.ld: common.ld\nscenes.u3d:\n");
            Bundle(dir, "common.ld", "Font.txt", "font");
            Bundle(dir, "ui.main.ld", "Panel.txt", "panel", "Icon.png", "icon");
            Bundle(dir, "ui.shop.ld", "Shop.txt", "shop", "Coin.txt", "coin");
            Bundle(dir, "scenes.u3d", "Battle.unity", "scene");
            string sub = Directory.CreateDirectory(Path.Combine(dir, "sub")).FullName;
            // A second manifest in sub lists gone.ld, which is given no file, to test a bundle
            // that cannot open.
            Bundle(sub, "Extra", "AssetBundleManifest", "extra.ld:\ngone.ld:\n");
            Bundle(sub, "extra.ld", "Gem.txt", "gem");
            return dir;
        }

        /// <summary>
        /// Entries come as name and content pairs, and an odd count would index past the end; each
        /// bundle is a zip whose entries hold that text as UTF-8 bytes.
        /// </summary>
        static void Bundle(string dir, string name, params string[] entries)
        {
            using (var zip = ZipFile.Open(Path.Combine(dir, name), ZipArchiveMode.Create))
            {
                for (int i = 0; i < entries.Length; i += 2)
                {
                    using (var w = zip.CreateEntry(entries[i]).Open()) w.Write(Encoding.UTF8.GetBytes(entries[i + 1]));
                }
            }
        }

        /// <summary>
        /// Starts a manager on the test bundles; Close unloads all and destroys it.
        /// </summary>
        public AssetBundleTests()
        {
            SAssetBundleManager.SetAssetBundlePath(Dir);
            SResources.Mode = LoadMode.Assetbundle;
            Assert.NotNull(SAssetBundleManager.Instance);
        }

        static void Close()
        {
            // Loads Font from common first, then unloads every bundle; the frame step is needed
            // because Destroy only takes effect on the engine loop.
            SAssetBundleManager.LoadAsset("common", "Font");
            SResources.UnLoadAllAssetBundle();
            Object.Destroy(SAssetBundleManager.Instance.gameObject);
            Engine.Step();
            SResources.Mode = LoadMode.Resources;
        }

        [Fact]
        public void LoadOpensTheDependencyFirstAndCachesTheAsset()
        {
            Object panel = null;
            // Engine.Logged returns the log text written during the call, so the order of the two
            // bundle names shows that common.ld, the dependency, opened first.
            string log = Engine.Logged(() => panel = SResources.Load("UI/Main/Panel"));

            Assert.Equal("panel", ((TextAsset)panel).text);
            Assert.True(log.IndexOf("common.ld") < log.IndexOf("ui.main.ld"));
            Assert.True(SAssetBundleManager.IsLoadAssetBundle("common.ld"));
            // A second load is expected to return the same cached object, not a fresh one.
            Assert.Same(panel, SResources.Load<TextAsset>("UI/Main/Panel"));
            Assert.Contains("SResources Load Method resPath Is Null...", Engine.Logged(() => Assert.Null(SResources.Load(""))));
            Assert.Contains("res not contain", Engine.Logged(() => Assert.Null(SResources.Load("UI/Main/Missing"))));
            Close();
        }

        [Fact]
        public void LoadAllGivesTheBundlesAssetsAndLoadSceneOpensTheSceneBundle()
        {
            SResources.Load("UI/Shop/Shop");
            // The last path segment names no asset here: the test expects every asset of
            // ui.shop.ld, Coin and Shop, whatever their order.
            Assert.Equal(new[] { "Coin", "Shop" }, SResources.LoadAll("UI/Shop/All").Select(o => o.name).OrderBy(n => n));
            // ui.main.ld holds Panel.txt and Icon.png, so two assets come back; only Panel comes
            // back when TextAsset is asked for, because the png is not made a TextAsset.
            Assert.Equal(2, SResources.LoadAll("UI/Main/All").Length);
            Assert.Equal(new[] { "Panel" }, SResources.LoadAll<TextAsset>("UI/Main/All").Select(o => o.name));

            SResources.LoadScene("Scenes/Battle");
            Assert.True(SAssetBundleManager.IsLoadAssetBundle("scenes.u3d"));
            // The scene entry is Battle.unity, yet the active scene's name is expected in lower
            // case.
            Assert.Equal("battle", SceneManager.GetActiveScene().name);
            Close();
        }

        [Fact]
        public void WithoutABundlePathTheBundlesComeFromStreamingAssets()
        {
            // Closes the manager the constructor made, so that a new one starts with the blank
            // bundle path set below.
            Close();
            SAssetBundleManager.AssetBundlePath = "";
            // Dir ends in the Windows folder, so its parent is given as streaming assets; the
            // manager is expected to find the bundles from there and to store the resolved path,
            // which is checked against SPathTools.GetAppFilePath.
            Application.streamingAssetsPath = Path.GetDirectoryName(Dir);
            try
            {
                SResources.Mode = LoadMode.Assetbundle;
                Assert.Equal("panel", ((TextAsset)SResources.Load("UI/Main/Panel")).text);
                Assert.Equal(SPathTools.GetAppFilePath(), SAssetBundleManager.AssetBundlePath);
                Close();
            }
            finally
            {
                // Reset even when an assert fails, so later tests do not see this path.
                Application.streamingAssetsPath = null;
            }
        }

        [Fact]
        public void AsyncLoadsReportProgressThenTheResultAcrossFrames()
        {
            var progress = new List<float>();
            TextAsset asset = null;
            Object[] all = null;
            SAssetBundleManager.LoadAssetAnync<TextAsset>("ui.main", "Panel", (a, p) => { progress.Add(p); asset = a; });
            Assert.Null(asset);
            // Over two frames the callback is expected to report 0, 0.5 and 1, the last call
            // bringing the loaded asset.
            Engine.Step(2);
            Assert.Equal(new[] { 0f, 0.5f, 1f }, progress);
            Assert.Equal("panel", asset.text);
            SAssetBundleManager.LoadAllAssetsAsync("ui.main", (a, p) => all = a);
            Engine.Step(2);
            Assert.Equal(2, all.Length);

            var bundleProgress = new List<float>();
            // Destroys the manager and steps a frame, so the next Instance access gives a new
            // manager for the lower-level bundle calls.
            Object.Destroy(SAssetBundleManager.Instance.gameObject);
            Engine.Step();
            var relation = SAssetBundleManager.Instance.LoadAssetBundleAsync("ui.main.ld", (n, p) => bundleProgress.Add(p));
            Assert.False(relation.IsBundleLoadFinish);
            // The dependency common.ld is expected to be open at once, while ui.main.ld itself is
            // still loading.
            Assert.True(SAssetBundleManager.IsLoadAssetBundle("common.ld"));
            Engine.Step(2);
            Assert.Equal(new[] { 0f, 0.5f, 1f }, bundleProgress);
            Assert.True(relation.IsBundleLoadFinish);
            // Asset names are matched here without regard to case: "panel" finds Panel.txt.
            Assert.Equal("panel", ((TextAsset)relation.AssetBundleLoader.ResLoader.LoadAsset("panel")).text);

            // a bundle in the manifest's subfolder, and one whose file is missing
            SAssetBundleManager.LoadManifestAsset("sub/Extra");
            var extra = SAssetBundleManager.Instance.LoadAssetBundleAsync("extra.ld", null);
            var gone = SAssetBundleManager.Instance.LoadAssetBundleAsync("gone.ld", null);
            Engine.Step(2);
            Assert.Equal("gem", ((TextAsset)extra.AssetBundleLoader.ResLoader.LoadAsset("Gem")).text);
            // gone.ld is in the manifest but has no file, so it gets no ResLoader and never counts
            // as finished.
            Assert.Null(gone.AssetBundleLoader.ResLoader);
            Assert.False(gone.IsBundleLoadFinish);
            Close();
        }

        [Fact]
        public void UnloadingReleasesBundlesThatNothingStillReferences()
        {
            var panel = SResources.Load("UI/Main/Panel");
            var shop = SResources.Load("UI/Shop/Shop");
            var coin = SResources.Load("UI/Shop/Coin");

            SResources.UnLoadAsset("UI/Main/Panel");
            // Unloading the only cached asset of ui.main.ld closes that bundle and destroys the
            // asset, so the engine's null makes panel == null true; common.ld stays open because
            // ui.shop.ld still depends on it.
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("ui.main.ld"));
            Assert.True(panel == null);
            Assert.True(SAssetBundleManager.IsLoadAssetBundle("common.ld"));

            SResources.UnLoadAsset(shop, coin);
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("ui.shop.ld"));
            // With ui.shop.ld gone, nothing depends on common.ld any more, so it closes too.
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("common.ld"));
            Assert.True(shop == null && coin == null);

            var again = SResources.Load("UI/Main/Panel");
            SResources.UnLoadAllAssetBundle();
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("ui.main.ld"));
            Assert.True(again == null);
            // No Close here: the manager is destroyed directly and the mode is reset by hand.
            Object.Destroy(SAssetBundleManager.Instance.gameObject);
            Engine.Step();
            SResources.Mode = LoadMode.Resources;
        }

        [Fact]
        public void BundlesWithoutCachedAssetsAreUnloadedAndDroppedDependenciesReload()
        {
            SResources.Load("UI/Main/Panel");
            SAssetBundleManager.LoadAsset("common", "Font");
            SAssetBundleManager.LoadAssetBundle("ui.shop.ld");
            // The bundle name is given without its .ld suffix; ui.shop.ld was opened without
            // loading any asset, so it closes.
            SAssetBundleManager.UnLoadBundle("ui.shop");
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("ui.shop.ld"));

            SResources.UnLoadAsset("UI/Main/Panel");
            // Font was taken from common directly through LoadAsset, yet common.ld is expected to
            // close with its last dependent, and the next LoadAsset opens it again.
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("common.ld"));
            var font = SAssetBundleManager.LoadAsset("common", "Font");
            Assert.True(font != null);

            SResources.UnLoadAsset(font);
            SResources.LoadScene("Scenes/Battle");
            SResources.UnLoadAllAssetBundle();
            Assert.False(SAssetBundleManager.IsLoadAssetBundle("scenes.u3d"));
            Object.Destroy(SAssetBundleManager.Instance.gameObject);
            Engine.Step();
            SResources.Mode = LoadMode.Resources;
        }

        [Fact]
        public void CachedAssetsAreReleasedByTheirKeyAndListedByType()
        {
            var cache = new SAssetBundleObjects();
            var text = SAssetBundleManager.LoadAsset("ui.main", "Panel");
            // Keys are free strings that the caller picks; the cache does not derive them from the
            // asset.
            cache.AddResObj("ui/main/panel", text);
            cache.AddResObj("icon", SAssetBundleManager.LoadAsset("ui.main", "Icon"));

            // Icon comes from a png, so only the text asset matches TextAsset.
            Assert.Equal(new[] { text }, cache.GetAllResObjs<TextAsset>());
            cache.ReleaseResObj("ui/main/panel");
            Assert.False(cache.IsLoadRes("ui/main/panel"));
            Close();
        }
    }
}
