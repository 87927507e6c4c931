/*
 * Keeps versioned assets (Lua scripts, UI pages, dialogs and AR groups) cached under the
 * persistent data path, comparing the versions in a downloaded VersionConfig bundle with version
 * records kept in playerDataManager. InitConfig must run first: it fetches the config, or falls
 * back to the last cached copy or the serialized default, sets activeConfig and baseServerUrl, and
 * then brings the Lua scripts up to date. Every later loader reads those two fields. Outdated or
 * missing local files are deleted and downloaded again, and a version record is written only after
 * a successful download. The class runs with execution order -800, so its Awake comes before that
 * of default-order scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using XLua;

/// <summary>
/// Describes one versioned file. The same shape is stored as the local record of what was last
/// downloaded. `clone` copies all four fields into a new instance.
/// </summary>
[Serializable]
[LuaCallCSharp(GenFlag.No)]
public class AssetsVersionObject
{
    public string UniqueName = "";
    public string assetPath = "";
    public int version;
    public int versionRequire;
    
    public AssetsVersionObject clone()
    {
        return new AssetsVersionObject
        {
            UniqueName = UniqueName,
            version = version,
            versionRequire = versionRequire,
            assetPath = assetPath
        };
    }
}

/// <summary>
/// Describes the files of one AR scene under basePath. The image target's assetPath can list
/// several paths separated by ';', and only the scene entry for the running platform is used.
/// </summary>
[Serializable]
[LuaCallCSharp(GenFlag.No)]
public class ARSceneVersionGroup
{
   public string basePath ="";
   public string uniqueName ="";
   public AssetsVersionObject imageTarget = new AssetsVersionObject();
   public AssetsVersionObject displayImage = new AssetsVersionObject();
   public AssetsVersionObject arSceneAndroid = new AssetsVersionObject();
   public AssetsVersionObject arSceneIOS =  new AssetsVersionObject();
   public List<AssetsVersionObject> dependenciesAssests = new List<AssetsVersionObject>();
   public string url ="";
   public bool enabled = true;
}

//资源加载器
[LuaCallCSharp(GenFlag.No)]
[CSharpCallLua] [DefaultExecutionOrder(-800)]
public class AssetsLoadHelper : Singleton<AssetsLoadHelper>
{
    /// <summary>
    /// Defaults for the remote config bundle and the master Lua script. Being public serialized
    /// fields, they can be overridden in the inspector.
    /// </summary>
    public string ApplicationConfigUrl = "https://assets.example/think/config/android/appversionconfig";
    public string masterMonobehaviouPath = "https://assets.example/think/scripts/android/masterManager.lua.txt";

    /// <summary>
    /// Path segments joined to both persistentDataPath and baseServerUrl by plain string
    /// concatenation, with no separator added.
    /// </summary>
    public string ConfigPath = "";
    public string PagePath = "";
    public string DialogPath = "";
    public string ARAssetsPath = "";
    public string ScriptPath = "";

    public VersionConfig defaultConfig;
    public VersionConfig activeConfig;

    /// <summary>
    /// Null until InitConfig's download callback runs, so every remote URL built before that starts
    /// with an empty base.
    /// </summary>
    private string baseServerUrl;
    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Matches on the file name only. For example, "/ar/x/scene.bundle" matches a loaded bundle
    /// named "scene.bundle", whatever its folder.
    /// </summary>
    public bool checkAssetBundleLoaded(string path)
    {
        foreach (var bundle in AssetBundle.GetAllLoadedAssetBundles())
        {
            if (bundle.name == Path.GetFileName(path))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Queues every script whose stored version number is lower than the config's, deleting the old
    /// file first. It also queues scripts whose version is current but whose file is gone, clearing
    /// the stale version record. For example, with a stored 3 and a config 4, the file is deleted
    /// and downloaded again.
    /// </summary>
    public void tryDownloadAllLuaScripts(Action finishCallback)
    {
        var tasks = new List<DownloadTask>();
        foreach (var item in activeConfig.luaScriptsObjects)
        {
            // The remote URL has a platform folder ("/ios" or "/android") inserted, while the
            // local path does not, so both platforms cache to the same local layout.
            var task = new DownloadTask
            {
                fromUrl = baseServerUrl + ScriptPath + (Application.platform == RuntimePlatform.IPhonePlayer ? "/ios":"/android") + item.assetPath,
                destUrl = Application.persistentDataPath + ScriptPath + item.assetPath,
                taskName = item.UniqueName,
                payload = item
            };
            if (MasterManager.Instance.playerDataManager.GetInt("APP_LUA_SCRIPT_PREFIX"+item.UniqueName) < item.version)
            {
                if (File.Exists(task.destUrl))
                {
                    File.Delete(task.destUrl);
                }
                tasks.Add(task);
            }
            else
            {
                if (!File.Exists(task.destUrl))
                {
                    MasterManager.Instance.playerDataManager.Delete("APP_LUA_SCRIPT_PREFIX" + task.taskName);
                    tasks.Add(task);
                }
            }
        }
        MasterManager.Instance.httpHelper.DownloadMultiFiles(tasks, (total,cur) =>
        {
           Debug.Log(string.Format("{0}/{1}",cur,total));
        }, () =>
        {
            // The finish callback runs first, and the version numbers are written afterwards. On
            // error, the callback still runs but nothing is saved, so the failed scripts count as
            // outdated next time.
            finishCallback();
            foreach (var item in tasks)
            {
                Debug.Log("文件:"+item.fromUrl+"下载完成写入:"+item.destUrl);
                MasterManager.Instance.playerDataManager.SaveInt("APP_LUA_SCRIPT_PREFIX"+item.taskName,((AssetsVersionObject)item.payload).version);

            }
        }, (error) => finishCallback());
    }

    /// <summary>
    /// Works like tryDownloadAllLuaScripts, but the local record is the whole AssetsVersionObject
    /// stored as an object. A missing record counts as outdated.
    /// </summary>
    public void tryDownloadAllPages(Action finishCallback)
    {
       
        var tasks = new List<DownloadTask>();
        foreach (var item in activeConfig.pagesVersionObjects)
        {
            var task = new DownloadTask
            {
                fromUrl = baseServerUrl + PagePath + (Application.platform == RuntimePlatform.IPhonePlayer ? "/ios":"/android") + item.assetPath,
                destUrl = Application.persistentDataPath + PagePath + item.assetPath,
                taskName = item.UniqueName,
                payload = item
            };
            var localVersion = MasterManager.Instance.playerDataManager.GetObject<AssetsVersionObject>("APP_GAME_PAGE_" + item.UniqueName);
            var localFilePath = Application.persistentDataPath + PagePath + item.assetPath;
            if (localVersion == null || localVersion.version < item.version)
            {
                if (File.Exists(localFilePath))
                {
                    File.Delete(localFilePath);
                }
                tasks.Add(task);
            }
            else
            {
                if (!File.Exists(localFilePath))
                {
                    tasks.Add(task);
                    MasterManager.Instance.playerDataManager.Delete("APP_GAME_PAGE_" + task.taskName);
                }
            }
        }
        MasterManager.Instance.httpHelper.DownloadMultiFiles(tasks, (total,cur) =>
        {
            Debug.Log(string.Format("{0}/{1}",cur,total));
        }, () =>
        {
            finishCallback();
            foreach (var item in tasks)
            {
                // The config entry itself becomes the new local record, so a later check compares
                // against exactly what was downloaded.
                MasterManager.Instance.playerDataManager.SaveObject("APP_GAME_PAGE_" + item.taskName,item.payload);
            }
        }, (error) => finishCallback());
    }
    /// <summary>
    /// Both branches end the same way: set activeConfig, copy its baseServerUrl, then download
    /// scripts and finally invoke the callback. Only the source of the config differs.
    /// </summary>
    public void InitConfig(Action callback)
    {
       
        MasterManager.Instance.httpHelper.DownloadFile(new DownloadTask
        {
            fromUrl = ApplicationConfigUrl,
            destUrl = Application.persistentDataPath + ConfigPath + "/appOnlineVersionConfig"
        }, null,
        (error)=>
        {
            
            // When the download fails, the last successfully downloaded config file is reused if
            // it exists; otherwise the serialized defaultConfig is used.
            if (File.Exists(Application.persistentDataPath + ConfigPath + "/appOnlineVersionConfig"))
            {
                var config = AssetBundle.LoadFromFile(Application.persistentDataPath + ConfigPath +
                                                                     "/appOnlineVersionConfig");
                // The bundle must contain an asset named "appVersionConfig" of type VersionConfig.
                var configObj = config.LoadAsset<VersionConfig>("appVersionConfig");
                activeConfig = configObj;
            }
            else
            {
                activeConfig = defaultConfig;
            }
            baseServerUrl = activeConfig.baseServerUrl;
            tryDownloadAllLuaScripts(callback);
        }, () =>
        {
            
            var config = AssetBundle.LoadFromFile(Application.persistentDataPath + ConfigPath +
                "/appOnlineVersionConfig");
            var configObj = config.LoadAsset<VersionConfig>("appVersionConfig");
            activeConfig = configObj;
            baseServerUrl = activeConfig.baseServerUrl;
            tryDownloadAllLuaScripts(callback);

        });
    }

    /// <summary>
    /// Resolves a script by its config UniqueName. A missing entry or file yields a small Lua chunk
    /// that prints a not-found message, never null, so callers can still run the result.
    /// </summary>
    public string getLuaScript(string scriptName)
    {
        var configItem = activeConfig.luaScriptsObjects.Find(item => item.UniqueName == scriptName);
        if (configItem != null && File.Exists(Application.persistentDataPath + ScriptPath + configItem.assetPath))
        {
            return File.ReadAllText(Application.persistentDataPath + ScriptPath + configItem.assetPath,System.Text.Encoding.UTF8);
        }
        else
        {
            return @"
            print('没有找到名字为" + scriptName +
                   @"的脚本文件')
        ";
        }
    }

    /// <summary>
    /// Reads by raw relative file name, with no config lookup or version check.
    /// </summary>
    public string getLuaByName(string fileName)
    {
        print(Application.persistentDataPath + ScriptPath + fileName);
        if (File.Exists(Application.persistentDataPath + ScriptPath + fileName))
        {
            return File.ReadAllText(Application.persistentDataPath + ScriptPath + fileName,System.Text.Encoding.UTF8);
        }
        else
        {
            return @"
            print('没有找到名字为" + fileName +
                   @"的脚本文件')
        ";
        }
    }
    /// <summary>
    /// 加载UIpage
    /// </summary>
    public void loadPageByPath(string path, Action<BaseUIPage> callback)
    {
        if (activeConfig.pagesVersionObjects.Exists(p => p.UniqueName == path))
        {
           var config =  activeConfig.pagesVersionObjects.Find(p => p.UniqueName == path);

            var localVersion = MasterManager.Instance.playerDataManager.GetObject<AssetsVersionObject>("APP_GAME_PAGE_"+path);

            var dstPath = Application.persistentDataPath + PagePath +  config.assetPath;
           

            if (localVersion != null)
            {
                // The cached file is used only when the record is at least the config version and
                // the file still exists; otherwise an existing file is deleted and downloaded
                // again. With no record at all, nothing is deleted before the download.
                if (localVersion.version >= config.version && File.Exists(dstPath))
                {
                    loadPageFromFile(dstPath,callback);
                    return;
                }

                if (File.Exists(dstPath))
                {
                    File.Delete(dstPath);
                }
            }

            MasterManager.Instance.httpHelper.DownloadFile(new DownloadTask
            {
                fromUrl = baseServerUrl + PagePath +  (Application.platform == RuntimePlatform.IPhonePlayer ? "/ios":"/android") + config.assetPath,
                destUrl = dstPath
            }, null, (error) => callback(null), () =>
            {
                // The page is loaded before its record is saved, so the record is written even if
                // loading returns null.
                loadPageFromFile(dstPath,callback);
                MasterManager.Instance.playerDataManager.SaveObject("APP_GAME_PAGE_"+path,config);
            });
           
        }
        else
        {
            callback(null);
        }
    }

    private void loadPageFromFile(string path,Action<BaseUIPage> callback)
    {
        try
        {
            if (File.Exists(path))
            {
                var assets = AssetBundle.LoadFromFile(path);
                // The prefab inside the bundle must have the same name as the bundle file.
                // Unloading with false afterwards keeps the instantiated objects intact.
                var ins = Instantiate(assets.LoadAsset<GameObject>(Path.GetFileName(path))).GetComponent<BaseUIPage>();
                callback(ins);
                assets.Unload(false);
            }
            else
            {
                callback(null);
            }
        }
        catch (Exception e)
        {
            print(e.Message);
            callback(null);    
        }
    }
    /// <summary>
    /// 加载弹窗
    /// </summary>
    /// <param name="path">弹窗包文件</param>
    public BaseDialog loadDialogByPath(string path)
    {
        var dstPath = Application.persistentDataPath + DialogPath + path;
        if (File.Exists(dstPath))
        {
            var assets = AssetBundle.LoadFromFile(dstPath);
            var ins = Instantiate(assets.LoadAsset<GameObject>(Path.GetFileName(dstPath))).GetComponent<BaseDialog>();
            assets.Unload(false);
            return ins;
        }
        return null;
    }
    /// <summary>
    /// Config
    /// </summary>
    public VersionConfig loadConfigByPath(string path)
    {
        // This download runs on its own, and its completion only prints the new config. The value
        // returned below comes from whatever file is on disk at call time.
        MasterManager.Instance.httpHelper.DownloadFile(new DownloadTask
        {
            fromUrl = ApplicationConfigUrl,
            destUrl = Application.persistentDataPath + ConfigPath + "/appOnlineVersionConfig"
        }, null, null, () =>
        {
            var config = AssetBundle.LoadFromFile(Application.persistentDataPath + ConfigPath +
                                                  "/appOnlineVersionConfig");
            var configObj = config.LoadAsset<VersionConfig>("appVersionConfig");
            print(JsonUtility.ToJson(configObj));
        });
        
        try
        {
            if (File.Exists(Application.persistentDataPath + ConfigPath + "/appOnlineVersionConfig"))
            {
                var config = AssetBundle.LoadFromFile(Application.persistentDataPath + ConfigPath +
                                                      "/appOnlineVersionConfig");

                var configObj = config.LoadAsset<VersionConfig>("appVersionConfig");
                return configObj;
            }
        }
        catch (Exception e)
        {
            print(e.Message);
        }
        
        print("没有找到可用的配置文件，直接使用默认配置");
        return defaultConfig;
    }
    /// <summary>
    /// Assets
    /// </summary>
    public BaseDialog loadAssetsByPath<T>(string path)
    {
        return null;
    }

    /// <summary>
    /// Returns true only when the saved record exists and every file the group needs is present and
    /// not outdated. Outdated files are deleted along the way, and files found missing get version
    /// -1 in the record. With no record, the group's whole folder is deleted and the result is
    /// false.
    /// </summary>
    private bool checkVersion(ARSceneVersionGroup group)
    {
        var localVersion = MasterManager.Instance.playerDataManager.GetObject<ARSceneVersionGroup>("APP_GAME_AR_ASSETS_" + group.uniqueName);
        if (localVersion!=null)
        {
            var upToDate = true;
            var arScene = Application.platform == RuntimePlatform.IPhonePlayer ? group.arSceneIOS : group.arSceneAndroid;
            var localScene = Application.platform == RuntimePlatform.IPhonePlayer ? localVersion.arSceneIOS : localVersion.arSceneAndroid;
            // The existence check uses the path from the local record, while the version
            // comparison uses the config group's version.
            var localScenePath = (Application.platform == RuntimePlatform.IPhonePlayer ? "/ios":"/android") + localScene.assetPath;
            //检查AR场景
            print(Application.persistentDataPath + ARAssetsPath + group.basePath + localScenePath);
            // Example: config scene version 2, local version 1, file present → the file is deleted
            // and the result is false. A missing file also gives false, and its record is marked
            // -1.
            if (arScene.version > localScene.version && File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath + localScenePath))
            {
                Debug.Log("删除");
                File.Delete(Application.persistentDataPath + ARAssetsPath + group.basePath + localScenePath);
                upToDate = false;

            }else if(!File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath + localScenePath))
            {
                upToDate = false;
                localScene.version = -1;
            }

            //检查图片数据
            
            if (localVersion.imageTarget.version < group.imageTarget.version)
            {
                // Each ';'-separated entry is a path under "/imageTargets". When the image version
                // is outdated, every existing file is deleted, and any file already missing marks
                // the record -1.
                var names = group.imageTarget.assetPath.Split(';');
                foreach (var item in names)
                {
                    if (File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath +"/imageTargets"+ item))
                    {
                        File.Delete(Application.persistentDataPath + ARAssetsPath + group.basePath +"/imageTargets"+ item);
                        upToDate = false;

                    }
                    else if(!File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath +"/imageTargets"+ item))
                    {
                        upToDate = false;
                        localVersion.imageTarget.version = -1;
                    }
                }
              
            }
            else
            {
                var names = group.imageTarget.assetPath.Split(';');
                foreach (var item in names)
                {
                    if(!File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath +"/imageTargets"+ item))
                    {
                        upToDate = false;
                        localVersion.imageTarget.version = -1;
                    }
                }
            }
            //dependenciesAss检查
            foreach (var item in group.dependenciesAssests)
            {
                // Dependencies are matched by UniqueName. One that is unknown locally or older is
                // deleted and forces an update. One that is current but missing is marked -1.
                var localDependency = localVersion.dependenciesAssests.Find(i => i.UniqueName == item.UniqueName);
                if (localDependency == null || localDependency.version <item.version)
                {
                    
                    if (File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath +item.assetPath))
                    {
                        File.Delete(Application.persistentDataPath + ARAssetsPath + group.basePath + item.assetPath);
                    }
                    upToDate = false;
                }
                else
                {
                    if(!File.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath +item.assetPath))
                    {
                        upToDate = false;
                        localDependency.version = -1;

                    }
                }
            }
            // The record is saved with its -1 markers, so a later check still treats those entries
            // as outdated.
            MasterManager.Instance.playerDataManager.SaveObject("APP_GAME_AR_ASSETS_"+group.uniqueName,localVersion);
            return upToDate;
        }
        else
        {
            if (Directory.Exists(Application.persistentDataPath + ARAssetsPath + group.basePath))
            {
               Directory.Delete(Application.persistentDataPath + ARAssetsPath + group.basePath,true);
            }
            return false;
        }
        
    }

    /// <summary>
    /// An unknown group name does nothing: none of the callbacks is invoked.
    /// </summary>
    public void loadArAssetsGroupByName(string name,Action callback =null,Action<long,long> progress = null,Action<string> errorCallback=null)
    {
        var group = activeConfig.aRSceneVersionGroups.Find(g=>g.uniqueName ==name);
        if (group != null)
        {
            loadArAssetsGroup(group, callback, progress,errorCallback);
        }
    }
    public void loadArAssetsGroup(ARSceneVersionGroup group,Action callback,Action<long,long> progress,Action<string> errorCallback)
    {
        // The check is for the whole group: if anything is outdated or missing, every image
        // target, the scene and every dependency are downloaded again, not just the changed ones.
        var needUpdate = !checkVersion(group);
        
        var imageTargetNames = group.imageTarget.assetPath.Split(';');
        var scenePath = Application.platform == RuntimePlatform.IPhonePlayer ? "/ios" + group.arSceneIOS.assetPath : "/android" + group.arSceneAndroid.assetPath;
        
        print("need update"+needUpdate);
        
        var assetsPath = Application.persistentDataPath +ARAssetsPath+ group.basePath + scenePath;

        // Local image paths are collected whether or not a download happens, because the loader
        // always needs them.
        var imagePaths = new List<string>();
        var tasks = new List<DownloadTask>();

        foreach (var item in imageTargetNames)
        {
            var imageTargetPath = baseServerUrl+ ARAssetsPath + group.basePath + "/imageTargets"+item;
            imagePaths.Add(Application.persistentDataPath + ARAssetsPath + group.basePath + "/imageTargets" + item);

            if (needUpdate)
            {
                tasks.Add(new DownloadTask
                {
                    destUrl =  Application.persistentDataPath + ARAssetsPath + group.basePath + "/imageTargets" + item,
                    fromUrl =  imageTargetPath
                });
            }
        }

        if (needUpdate)
        {
            tasks.Add(new DownloadTask
            {
                destUrl = Application.persistentDataPath + ARAssetsPath + group.basePath + scenePath,
                fromUrl = baseServerUrl+ ARAssetsPath + group.basePath  + scenePath
            });
        }

        foreach (var item in group.dependenciesAssests)
        {
            if (needUpdate)
            {
                tasks.Add(new DownloadTask
                {
                    destUrl = Application.persistentDataPath + ARAssetsPath + group.basePath + item.assetPath,
                    fromUrl = baseServerUrl + ARAssetsPath + group.basePath + item.assetPath
                });
            }
        }

        if (!needUpdate)
        {
            print("run with local data");
            GetAssetBundle(assetsPath, imagePaths,callback);
        }else {
            MasterManager.Instance.httpHelper.DownloadMultiFiles(tasks, progress, () =>
            {
                // The config group is saved as the new local record only after every download
                // succeeds. On failure the errorCallback is invoked and the old record stays.
                MasterManager.Instance.playerDataManager.SaveObject("APP_GAME_AR_ASSETS_" + group.uniqueName,group);
                GetAssetBundle(assetsPath,imagePaths,callback);
            }, errorCallback);
        }
    }
 
    void GetAssetBundle(string assetsPath,List<string> imagePaths,System.Action callback)
    {
        StartCoroutine(getAssetBundle(assetsPath,imagePaths,callback));
    }
    /// <summary>
    /// Waits until the end of the frame, loads the scene bundle, and passes its prefab (named after
    /// the bundle file) together with the image paths to DynamicARLoadHelper.AddTargets. Errors
    /// from that step are printed, and the unload and callback still follow.
    /// </summary>
    private IEnumerator getAssetBundle(string assetsPath,List<string> imagePath,System.Action callback)
    {
        yield return new WaitForEndOfFrame();
        var arAssetBundle = AssetBundle.LoadFromFile(assetsPath);

        try
        {
            DynamicARLoadHelper.AddTargets(imagePath,arAssetBundle.LoadAsset<GameObject>(Path.GetFileName(assetsPath)));
        }
        catch (Exception e)
        {
            print(e.Message);
        }
       
        
        // The bundle is kept loaded for one second after the targets are added, then unloaded with
        // false so that objects already created from it survive.
        yield return new WaitForSeconds(1);
        arAssetBundle.Unload(false);
        if (callback!=null)
        {
            callback();
        }
        
        
    }


    /// <summary>
    /// Downloads the master Lua script over any existing copy. The callback runs on both success
    /// and failure, so the caller continues with whatever file is on disk.
    /// </summary>
    public void preloadMasterLua( Action callback)
    {
        var lastContent =  "";
                        
        if (File.Exists(Application.persistentDataPath + ScriptPath + "/masterManager.lua.txt"))
        {
            lastContent = File.ReadAllText(Application.persistentDataPath + ScriptPath + "/masterManager.lua.txt");
        }

            MasterManager.Instance.httpHelper.DownloadFile(new DownloadTask
            {
                fromUrl = masterMonobehaviouPath,
                destUrl = Application.persistentDataPath + ScriptPath + "/masterManager.lua.txt"
            }, null, (err) =>
            {
                if (callback!=null)
                {
                    callback();
                }
            }, () =>
            {
                if (callback!=null)
                {
                    callback();
                }
            });

    }
}
