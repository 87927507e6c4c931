using UnityEngine;
using Xunit;

public class LuaTests
{
    [Fact]
    public void InlineScriptRunsAtUnityMoments()
    {
        Scene.New(Scene.NoServer);
        var b = Scene.Lua(@"
function awake() Log('awake') end
function start() Warning('start') end
function update(dt) Log('update ' .. dt) end
function lateUpdate() Error('late') end
function onEnable() Log('enable') end
function onDisable() Log('disable') end
function onDestroy() Log('destroy') end");
        Assert.Contains("CustomLuaBehavior: awake", Scene.Output);
        Assert.Contains("CustomLuaBehavior: enable", Scene.Output);
        Scene.Frames(1, 0.5f);
        Assert.Contains("Warning: CustomLuaBehavior: start", Scene.Output);
        Assert.Contains("CustomLuaBehavior: update 0.5", Scene.Output);
        Assert.Contains("Error: CustomLuaBehavior: late", Scene.Output);
        b.gameObject.SetActive(false);
        Assert.Contains("CustomLuaBehavior: disable", Scene.Output);
        Object.Destroy(b.gameObject);
        Assert.DoesNotContain("destroy", Scene.Output);
        Scene.Frames(1);
        Assert.Contains("CustomLuaBehavior: destroy", Scene.Output);
    }
}
