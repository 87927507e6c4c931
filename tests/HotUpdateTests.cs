/*
 * Tests AssetsLoadHelper's hot update against the test server. Init publishes a config that lists
 * one Lua script, one page and one AR group with their files, then runs InitConfig. Later
 * downloads are gated by versions stored through PlayerPrefs and PlayerDataManager. Tests cover
 * config fallback, re-fetching only what is new, loading pages and dialogs, refreshing the config
 * in the background, and fetching the AR group. Run turns a callback-taking method into a blocking
 * call by stepping frames until the callback fires.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HotUpdateTests
{
    static AssetsLoadHelper Helper => AssetsLoadHelper.Instance;

    static void Run(Action<Action> call)
    {
        var done = false;
        call(() => done = true);
        Scene.Until(() => done);
    }

    /// <summary>A new scene whose server holds a config with the script s1, the page main and the AR group g1, after InitConfig.</summary>
    static void Init()
    {
        Scene.New();
        // The config uses single-quoted JSON. Remote files sit under a per-kind folder plus an
        // android segment, with asset paths relative to baseServerUrl.
        Scene.Put("think/config/android/appversionconfig", "{'appVersionConfig':{'baseServerUrl':'" + Scene.Server + "/think'," +
            "'luaScriptsObjects':[{'UniqueName':'s1','assetPath':'/s1.lua.txt','version':1}]," +
            "'pagesVersionObjects':[{'UniqueName':'main','assetPath':'/main','version':1}]," +
            "'aRSceneVersionGroups':[{'basePath':'/g1','uniqueName':'g1','imageTarget':{'assetPath':'/a.png;/b.png','version':1}," +
            "'arSceneAndroid':{'assetPath':'/scene','version':1},'dependenciesAssests':[{'UniqueName':'dep','assetPath':'/dep.bin','version':1}]}]}}");
        Scene.Put("think/scripts/android/s1.lua.txt", "Log('s1')");
        Scene.Put("think/pages/android/main", "{'main':{'components':[{'type':'BaseUIPage'}]}}");
        Run(Helper.InitConfig);
    }

    [Fact]
    public void InitConfigTakesTheServersConfigAndScripts()
    {
        Init();
        Assert.Equal(Scene.Server + "/think", Helper.activeConfig.baseServerUrl);
        // The fetched config bundle stays loaded under this key.
        Assert.True(Helper.checkAssetBundleLoaded("/appOnlineVersionConfig"));
        Assert.Equal(1, PlayerPrefs.GetInt("APP_LUA_SCRIPT_PREFIXs1"));
        Assert.Equal("Log('s1')", Helper.getLuaScript("s1"));
        Assert.Equal("Log('s1')", Helper.getLuaByName("/s1.lua.txt"));
        // A missing script gives a message string, not null.
        Assert.Contains("没有找到名字为s2的脚本文件", Helper.getLuaScript("s2"));

        // Unreachable URL with activeConfig cleared: InitConfig falls back to the config cached by
        // the first run.
        Helper.ApplicationConfigUrl = Scene.NoServer + "/config";
        Helper.activeConfig = null;
        Run(Helper.InitConfig);
        Assert.Equal(Scene.Server + "/think", Helper.activeConfig.baseServerUrl);

        // A fresh scene with neither server nor cache ends on defaultConfig.
        Scene.New(Scene.NoServer);
        Run(Helper.InitConfig);
        Assert.Same(Helper.defaultConfig, Helper.activeConfig);
    }

    [Fact]
    public void OnlyWhatIsNewIsFetched()
    {
        Init();
        // InitConfig already fetched the scripts; the pages are fetched here so that both local
        // files exist before the loop.
        Run(Helper.tryDownloadAllPages);
        foreach (var (item, remote, local, run) in new (AssetsVersionObject, string, string, Action<Action>)[]
        {
            (Helper.activeConfig.luaScriptsObjects[0], "think/scripts/android/s1.lua.txt", "/scripts/s1.lua.txt", Helper.tryDownloadAllLuaScripts),
            (Helper.activeConfig.pagesVersionObjects[0], "think/pages/android/main", "/pages/main", Helper.tryDownloadAllPages)
        })
        {
            var first = File.ReadAllText(Scene.Data + local);
            Scene.Put(remote, "v2");
            // The remote changed but the version did not, so nothing is fetched.
            Run(run);
            Assert.Equal(first, File.ReadAllText(Scene.Data + local));
            item.version = 2;
            Run(run);
            Assert.Equal("v2", File.ReadAllText(Scene.Data + local));
            Scene.Put(remote, "v3");
            // A missing local file is fetched again even at an unchanged version.
            File.Delete(Scene.Data + local);
            Run(run);
            Assert.Equal("v3", File.ReadAllText(Scene.Data + local));
        }

        // The version is raised but the remote file is gone, so the failed fetch leaves the stored
        // version at 2.
        Helper.activeConfig.pagesVersionObjects[0].version = 3;
        File.Delete(Path.Combine(Scene.Root, "think/pages/android/main"));
        Run(Helper.tryDownloadAllPages);
        Assert.Equal(2, new PlayerDataManager().GetObject<AssetsVersionObject>("APP_GAME_PAGE_main").version);
    }

    [Fact]
    public void PagesAndDialogsLoadFromTheirBundles()
    {
        Init();
        BaseUIPage page = null;
        Run(done => Helper.loadPageByPath("main", p => { page = p; done(); }));
        Assert.Equal("main(Clone)", page.gameObject.name);
        // The page's bundle is unloaded once the page is instantiated.
        Assert.False(Helper.checkAssetBundleLoaded("/main"));
        // With the remote deleted, the page still loads from its local copy at the same version.
        File.Delete(Path.Combine(Scene.Root, "think/pages/android/main"));
        page = null;
        Run(done => Helper.loadPageByPath("main", p => { page = p; done(); }));
        Assert.NotNull(page);
        // A newer version that cannot be fetched yields null rather than the stale page.
        Helper.activeConfig.pagesVersionObjects[0].version = 2;
        Run(done => Helper.loadPageByPath("main", p => { page = p; done(); }));
        Assert.Null(page);
        Run(done => Helper.loadPageByPath("nothing", p => { page = p; done(); }));
        Assert.Null(page);

        // Dialogs load synchronously from local files under dialogs; a missing one returns null.
        Directory.CreateDirectory(Scene.Data + "/dialogs");
        File.WriteAllText(Scene.Data + "/dialogs/d1", "{'d1':{'components':[{'type':'BaseDialog'}]}}");
        Assert.Equal("d1(Clone)", Helper.loadDialogByPath("/d1").gameObject.name);
        Assert.Null(Helper.loadDialogByPath("/d2"));
    }

    [Fact]
    public void LoadConfigByPathRefreshesTheFile()
    {
        Scene.New();
        Scene.Put("think/config/android/appversionconfig", "{'appVersionConfig':{'baseServerUrl':'refreshed'}}");
        // The first call returns defaultConfig at once and refreshes the stored file in the
        // background; the later call reads the refreshed file.
        Assert.Same(Helper.defaultConfig, Helper.loadConfigByPath(""));
        Scene.Until(() => File.Exists(Scene.Data + "/config/appOnlineVersionConfig") && Scene.Output.Contains("refreshed"));
        Assert.Equal("refreshed", Helper.loadConfigByPath("").baseServerUrl);
    }

    [Fact]
    public void ArGroupIsFetchedOnceThenRunsOnLocalData()
    {
        Init();
        // The imageTarget assetPath lists several files split by ';', and each one lands under
        // ar/g1/imageTargets/.
        var images = Scene.Data + "/ar/g1/imageTargets/";
        Scene.Put("think/ar/g1/imageTargets/a.png", DownloadTests.Png(1, 1));
        Scene.Put("think/ar/g1/imageTargets/b.png", DownloadTests.Png(2, 2));
        Scene.Put("think/ar/g1/android/scene", "{'scene':{'components':[{'type':'LuaARBehaviour'}]}}");
        Scene.Put("think/ar/g1/dep.bin", "dep");
        // The callback throws if invoked; no group of this name exists.
        Helper.loadArAssetsGroupByName("nothing", () => throw new Exception("no such group"));
        Run(done => Helper.loadArAssetsGroupByName("g1", done));
        Scene.Until(() => Scene.Output.Contains("完成添加识别物 --" + images + "a.png") && Scene.Output.Contains("完成添加识别物 --" + images + "b.png"));
        Assert.Equal("dep", File.ReadAllText(Scene.Data + "/ar/g1/dep.bin"));
        Assert.Equal(1, new PlayerDataManager().GetObject<ARSceneVersionGroup>("APP_GAME_AR_ASSETS_g1").imageTarget.version);

        // Same versions: the group runs on local data, and the old a.png stays.
        Scene.Put("think/ar/g1/imageTargets/a.png", DownloadTests.Png(3, 3));
        Run(done => Helper.loadArAssetsGroupByName("g1", done));
        Assert.Contains("run with local data", Scene.Output);
        Assert.Equal(DownloadTests.Png(1, 1), File.ReadAllBytes(images + "a.png"));

        // Raising the image-target version fetches the images again.
        Helper.activeConfig.aRSceneVersionGroups[0].imageTarget.version = 2;
        Run(done => Helper.loadArAssetsGroupByName("g1", done));
        Assert.Equal(DownloadTests.Png(3, 3), File.ReadAllBytes(images + "a.png"));

        // A dependency added without any version change is still fetched.
        Helper.activeConfig.aRSceneVersionGroups[0].dependenciesAssests.Add(new AssetsVersionObject { UniqueName = "dep2", assetPath = "/dep2.bin", version = 1 });
        Scene.Put("think/ar/g1/dep2.bin", "dep2");
        Run(done => Helper.loadArAssetsGroupByName("g1", done));
        Assert.Equal("dep2", File.ReadAllText(Scene.Data + "/ar/g1/dep2.bin"));
    }
}
