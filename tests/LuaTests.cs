/*
 * Tests for CustomLuaBehaviour that use the shared Scene helper. Each test starts a fresh scene
 * with no asset server, builds a behaviour from an inline or configured Lua script, steps frames
 * and checks what the script wrote to the captured console. They cover lifecycle callbacks,
 * per-script environments, coroutines, button data, scripts loaded through the config, events,
 * bindable values, the helper's Lua wrap and how Lua errors surface.
 */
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
        // Awake and onEnable run inside Scene.Lua, when the object is activated, before any frame
        // is stepped.
        Assert.Contains("CustomLuaBehavior: awake", Scene.Output);
        Assert.Contains("CustomLuaBehavior: enable", Scene.Output);
        // One frame with a 0.5 s delta runs start, then update with dt 0.5, then lateUpdate;
        // Warning and Error put their level before the prefix.
        Scene.Frames(1, 0.5f);
        Assert.Contains("Warning: CustomLuaBehavior: start", Scene.Output);
        Assert.Contains("CustomLuaBehavior: update 0.5", Scene.Output);
        Assert.Contains("Error: CustomLuaBehavior: late", Scene.Output);
        b.gameObject.SetActive(false);
        Assert.Contains("CustomLuaBehavior: disable", Scene.Output);
        // Destroy is deferred, so onDestroy runs only once the next frame is stepped.
        Object.Destroy(b.gameObject);
        Assert.DoesNotContain("destroy", Scene.Output);
        Scene.Frames(1);
        Assert.Contains("CustomLuaBehavior: destroy", Scene.Output);
    }

    [Fact]
    public void NoScriptStaysInert()
    {
        Scene.New(Scene.NoServer);
        // Scene.Lua does not throw for a null script; the failure text appears within the next two
        // frames.
        Scene.Lua(null);
        Scene.Frames(2);
        Assert.Contains("lua脚本初始化失败", Scene.Output);
    }

    [Fact]
    public void InjectionsAreVariablesOfTheirOwnScriptOnly()
    {
        Scene.New(Scene.NoServer);
        var go = new GameObject("injected");
        var b = new GameObject("a").AddComponent<CustomLuaBehaviour>();
        foreach (var (key, type, value) in new (string, InjectType, object)[] { ("target", InjectType.GameObject, go), ("count", InjectType.Integer, 7), ("title", InjectType.String, "t") })
        {
            var injection = new CustomLuaInjection();
            injection.SetType(type);
            injection.SetValue(value);
            b.injectionsDiction[key] = injection;
        }
        b.luaScript = "mine = 1 Log(target.name .. ' ' .. (count + 1) .. ' ' .. title)";
        // InitEnv builds the environment from the injections, so target, count and title are
        // globals there: 'injected', 7 + 1 = 8 and 't'.
        b.InitEnv();
        Assert.Contains("CustomLuaBehavior: injected 8 t", Scene.Output);
        // A second behaviour sees neither the first script's global mine nor its injection count,
        // so each script has its own environment.
        Scene.Lua("Log(tostring(mine) .. ' ' .. tostring(count))");
        Assert.Contains("CustomLuaBehavior: nil nil", Scene.Output);
    }

    [Fact]
    public void CoroutinesFromLuaWaitOnTheEngine()
    {
        Scene.New(Scene.NoServer);
        Scene.Lua(@"
function start()
  self:StartCoroutine(function()
    Log('begin')
    coroutine.yield(self:waitForSeconds(1))
    Log('second')
    coroutine.yield(self:waitForEndOfFrame())
    Log('end of frame')
  end)
end
function lateUpdate() Log('late') end");
        Scene.Frames(1, 0.25f);
        Assert.Contains("begin", Scene.Output);
        // Start ran in frame one and logged begin. Three more quarter-second frames add up to 0.75
        // s, which is short of the one-second wait, so only the fifth frame resumes the coroutine.
        Scene.Frames(3, 0.25f);
        Assert.DoesNotContain("second", Scene.Output);
        Scene.Frames(1, 0.25f);
        Assert.Contains("second", Scene.Output);
        var text = Scene.Output;
        // waitForEndOfFrame resumes after that frame's lateUpdate.
        Assert.True(text.LastIndexOf("late") < text.IndexOf("end of frame"));
    }

    [Fact]
    public void ButtonActionsGetTheirData()
    {
        Scene.New(Scene.NoServer);
        // The extra arguments arrive as one zero-indexed C# array: Length 2, data[0] = 1, data[1]
        // = 'a'.
        Scene.Lua("function onClick(data) Log(data.Length .. ' ' .. data[0] .. data[1]) end").CallLuaButtonActions("onClick", 1, "a");
        Assert.Contains("CustomLuaBehavior: 2 1a", Scene.Output);
    }

    [Fact]
    public void UseAssetsRunsTheConfiguredScript()
    {
        Scene.New(Scene.NoServer);
        var helper = AssetsLoadHelper.Instance;
        helper.activeConfig = ScriptableObject.CreateInstance<VersionConfig>();
        helper.activeConfig.luaScriptsObjects.Add(new AssetsVersionObject { UniqueName = "hello", assetPath = "/hello.lua.txt" });
        System.IO.Directory.CreateDirectory(Scene.Data + "/scripts");
        System.IO.File.WriteAllText(Scene.Data + "/scripts/hello.lua.txt", "Log('from assets')");
        foreach (var name in new[] { "hello", "nothing" })
        {
            var go = new GameObject(name);
            // The object stays inactive until useAssets and the name are set, so the script is
            // looked up on activation; 'nothing' has no config entry.
            go.SetActive(false);
            var b = go.AddComponent<CustomLuaBehaviour>();
            b.useAssets = true;
            b.luaAssetsName = name;
            go.SetActive(true);
        }
        Assert.Contains("CustomLuaBehavior_hello: from assets", Scene.Output);
        Assert.Contains("没有找到名字为nothing的脚本文件", Scene.Output);
    }

    [Fact]
    public void EventsAndBindAblesFromLua()
    {
        Scene.New(Scene.NoServer);
        // A registered handler runs, and once removed it gets no more events; '+' adds a value
        // listener and '-' removes it, and the listener gets the new value and then the old one,
        // which is 0 before the first set.
        Scene.Lua(@"
local function onX(args) Log('x ' .. args.stringArg) end
CS.EventManager.RegisterEvent('lua-x', onX)
local a = CS.CustomEventArgs() a.stringArg = 'hi'
CS.EventManager.FireEvent('lua-x', a)
CS.EventManager.RemoveEvent('lua-x', onX)
a.stringArg = 'again'
CS.EventManager.FireEvent('lua-x', a)
local n = CS.BindAbleInt()
local function changed(now, old) Log('changed ' .. now .. ' ' .. old) end
n:onValueChange('+', changed)
n.Value = 5
n:onValueChange('-', changed)
n.Value = 6");
        Assert.Contains("CustomLuaBehavior: x hi", Scene.Output);
        Assert.DoesNotContain("x again", Scene.Output);
        Assert.Contains("CustomLuaBehavior: changed 5 0", Scene.Output);
        Assert.DoesNotContain("changed 6", Scene.Output);
    }

    [Fact]
    public void AssetsLoadHelperThroughItsWrap()
    {
        Scene.New(Scene.NoServer);
        System.IO.Directory.CreateDirectory(Scene.Data + "/lua");
        System.IO.File.WriteAllText(Scene.Data + "/lua/x.lua.txt", "return 1");
        // ScriptPath set from Lua writes through to the C# singleton. Arguments of the wrong types
        // raise the wrap's own error, and an exception thrown in C# reaches pcall prefixed 'c#
        // exception:'.
        Scene.Lua(@"
local helper = CS.AssetsLoadHelper.Instance
helper.ScriptPath = '/lua'
Log(helper.ScriptPath .. ' ' .. helper:getLuaByName('/x.lua.txt'))
local ok, err = pcall(function() helper:loadArAssetsGroupByName('g', 5) end)
Log(tostring(ok) .. ' ' .. err)
ok, err = pcall(function() CS.DynamicARLoadHelper.UnloadTarget(nil) end)
Log(tostring(ok) .. ' ' .. err)");
        Assert.Equal("/lua", AssetsLoadHelper.Instance.ScriptPath);
        Assert.Contains("CustomLuaBehavior: /lua return 1", Scene.Output);
        Assert.Contains("CustomLuaBehavior: false invalid arguments to AssetsLoadHelper.loadArAssetsGroupByName!", Scene.Output);
        Assert.Contains("CustomLuaBehavior: false c# exception:", Scene.Output);
    }

    [Fact]
    public void LuaErrorsBecomeExceptions()
    {
        Scene.New(Scene.NoServer);
        var b = Scene.Lua("function onClick() error('broken') end");
        // An error raised in a Lua function called from C# surfaces as an XLua.LuaException that
        // carries the error text.
        Assert.Contains("broken", Assert.Throws<XLua.LuaException>(() => b.CallLuaButtonActions("onClick")).Message);
        // A script that fails to compile during setup is logged with the exception type, not
        // thrown out of Scene.Lua.
        Scene.Lua("this is not lua");
        Assert.Contains("XLua.LuaException", Scene.Output);
    }
}
