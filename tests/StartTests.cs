/*
 * Checks startup with and without the asset server: with it, the master script is downloaded into
 * the data folder and run; without it, the missing-script text is logged and frames still advance.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void MasterScriptRunsOnceDownloaded()
    {
        Scene.Put("think/scripts/android/masterManager.lua.txt", @"
CS.EventManager.RegisterEvent('master', function(args) Log('delivered ' .. args.stringArg) end)
local args = CS.CustomEventArgs()
args.stringArg = 'later'
CS.EventManager.FireAsyncEvent('master', args)
Log('master started')");
        try
        {
            Scene.New();
            Scene.Until(() => Scene.Output.Contains("delivered later"));
            // FireAsyncEvent defers delivery, so 'master started' is logged before the handler
            // runs.
            Assert.True(Scene.Output.IndexOf("CustomLuaBehavior: master started") < Scene.Output.IndexOf("delivered later"));
            Assert.True(File.Exists(Scene.Data + "/scripts/masterManager.lua.txt"));
        }
        finally
        {
            // The file is removed because every later scene uses the same server folder.
            File.Delete(Path.Combine(Scene.Root, "think/scripts/android/masterManager.lua.txt"));
        }
    }

    [Fact]
    public void WithoutAServerTheFallbackRuns()
    {
        Scene.New(Scene.NoServer);
        Scene.Until(() => Scene.Output.Contains("没有找到名字为/masterManager.lua.txt的脚本文件"));
        Scene.Frames(10);
        Assert.True(UnityEngine.Time.time > 0);
    }
}
