// The host example: plays Unity's part. It creates the scene's objects with their inspector values, then steps frames
// at about 60 a second, with the real time between them, until Application.quitting.
// dotnet run --project example -- http://127.0.0.1:8080
using System.Diagnostics;
using System.Threading;
using easyar;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        var quit = false;
        Application.quitting += () => quit = true;
        CreateScene(args.Length > 0 ? args[0] : "http://127.0.0.1:8080");
        var clock = Stopwatch.StartNew();
        var last = 0.0;
        while (!quit)
        {
            Thread.Sleep(16);
            var now = clock.Elapsed.TotalSeconds;
            PlayerLoop.Step((float)(now - last));
            last = now;
        }
    }

    /// <summary>The scene's objects, as the Unity scene holds them, with the assets server in place of https://assets.example.</summary>
    public static void CreateScene(string server)
    {
        var assetsLoadHelper = new GameObject("AssetsLoadHelper").AddComponent<AssetsLoadHelper>();
        assetsLoadHelper.ApplicationConfigUrl = assetsLoadHelper.ApplicationConfigUrl.Replace("https://assets.example", server);
        assetsLoadHelper.masterMonobehaviouPath = assetsLoadHelper.masterMonobehaviouPath.Replace("https://assets.example", server);
        assetsLoadHelper.ConfigPath = "/config";
        assetsLoadHelper.PagePath = "/pages";
        assetsLoadHelper.DialogPath = "/dialogs";
        assetsLoadHelper.ARAssetsPath = "/ar";
        assetsLoadHelper.ScriptPath = "/scripts";
        assetsLoadHelper.defaultConfig = ScriptableObject.CreateInstance<VersionConfig>();
        assetsLoadHelper.defaultConfig.baseServerUrl = server + "/think";

        var easyAR = new GameObject("EasyAR");
        easyAR.AddComponent<EasyARController>();
        easyAR.AddComponent<ImageTrackerFrameFilter>();

        new GameObject("MasterManager").AddComponent<MasterManager>();
    }
}
