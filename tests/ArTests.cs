/*
 * Exercises DynamicARLoadHelper in a scene with no server. The helpers write fake PNG headers
 * under Scene.Data, build a one-component prefab that carries a Lua script, and show an image path
 * to the camera through an environment variable. Each test adds targets, then waits for the
 * per-path completion line in Scene.Output. It then steps the camera frame by frame and checks the
 * Lua log lines, the OnARFind and OnARLost events, and the target objects. Every test calls
 * Scene.New before any helper writes under Scene.Data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using easyar;
using UnityEngine;
using Xunit;

public class ArTests
{
    /// <summary>
    /// Writes a size×size PNG header under Scene.Data and returns the full path. That path later
    /// becomes the target's name and appears in its completion line.
    /// </summary>
    static string Image(string name, int size)
    {
        var path = Path.Combine(Scene.Data, name);
        File.WriteAllBytes(path, DownloadTests.Png(size, size));
        return path;
    }

    /// <summary>
    /// Each call overwrites the same file named prefab and loads it at once, so two calls in one
    /// expression still get separate prefabs. The script is spliced into the JSON as is, so it must
    /// not hold double quotes or backslashes.
    /// </summary>
    static GameObject Prefab(string luaScript)
    {
        var file = Path.Combine(Scene.Data, "prefab");
        File.WriteAllText(file, "{\"prefab\":{\"components\":[{\"type\":\"LuaARBehaviour\",\"luaScript\":\"" + luaScript + "\"}]}}");
        return AssetBundle.LoadFromFile(file).LoadAsset<GameObject>("prefab");
    }

    /// <summary>
    /// Passing null clears the variable, which is how the tests make a found target lost; the
    /// default of two frames lets the tracker react.
    /// </summary>
    static void Camera(string image, int frames = 2)
    {
        Environment.SetEnvironmentVariable("EASYAR_CAMERA_IMAGE", image);
        Scene.Frames(frames);
    }

    static void Add(params string[] paths)
    {
        // Waits until every path has its own completion line. With no paths it returns at once,
        // because TrueForAll on an empty array is true.
        Scene.Until(() => Array.TrueForAll(paths, p => Scene.Output.Contains("完成添加识别物 --" + p)));
    }

    [Fact]
    public void AddTargetsMakesATargetForEachImage()
    {
        Scene.New(Scene.NoServer);
        var a = Image("a.png", 1);
        DynamicARLoadHelper.AddTargets(new List<string> { a }, Prefab("function OnFind() Log('a found') end"));
        Add(a);
        var target = UnityEngine.Object.FindObjectOfType<CustomVoidARBehaviour>();
        Assert.Equal(a, target.name);
        // Each added target refers to the scene's single ImageTrackerFrameFilter.
        Assert.Same(UnityEngine.Object.FindObjectOfType<ImageTrackerFrameFilter>(), target.Tracker);

        var b = Image("b.png", 2);
        var bad = Path.Combine(Scene.Data, "bad.png");
        File.WriteAllText(bad, "no image");
        var c = Image("c.png", 3);
        // Prefabs pair with paths by index. The bad file holds text, so its entry fails with
        // "invalid buffer" while b and c still load.
        DynamicARLoadHelper.AddTargets(new List<string> { b, bad, c },
            new List<GameObject> { Prefab("function OnFind() Log('b found') end"), null, Prefab("function OnFind() Log('c found') end") });
        Add(b, c);
        Assert.Contains("invalid buffer", Scene.Output);
        // Only c is shown, so only c's OnFind may log; the missing "b found" also shows that b and
        // c did not swap prefabs.
        Camera(c);
        Assert.Contains("CustomLuaBehavior: c found", Scene.Output);
        Assert.DoesNotContain("b found", Scene.Output);
    }

    [Fact]
    public void FoundShowsThePrefabAndLostHidesIt()
    {
        Scene.New(Scene.NoServer);
        var found = new List<GameObject>();
        var lost = new List<GameObject>();
        EventManager.RegisterEvent("OnARFind", e => found.Add(e.target));
        EventManager.RegisterEvent("OnARLost", e => lost.Add(e.target));
        var a = Image("a.png", 1);
        DynamicARLoadHelper.AddTargets(new List<string> { a }, Prefab("function OnFind() Log('found') end function OnLost() Log('lost') end"));
        Add(a);
        // An image that was never added (size 5) must raise no find event.
        Camera(Image("other.png", 5));
        Assert.Empty(found);
        Camera(a);
        var target = Assert.Single(found);
        Assert.Equal(a, target.name);
        // The prefab is instantiated as the target's only child.
        Assert.Equal(1, target.transform.childCount);
        var instance = target.transform.GetChild(0).gameObject;
        Assert.True(instance.activeInHierarchy);
        Assert.Contains("CustomLuaBehavior: found", Scene.Output);
        // With no image the target is lost: the instance is deactivated, not destroyed.
        Camera(null);
        Assert.Same(target, Assert.Single(lost));
        Assert.False(instance.activeSelf);
        Assert.Contains("CustomLuaBehavior: lost", Scene.Output);
        Camera(a);
        Assert.Equal(2, found.Count);
        // Finding it again reuses the same instance instead of instantiating a new one.
        Assert.Same(instance, target.transform.GetChild(0).gameObject);
        Assert.True(instance.activeSelf);
    }

    [Fact]
    public void UnloadTellsLuaAndDestroysTheTarget()
    {
        Scene.New(Scene.NoServer);
        var a = Image("a.png", 1);
        DynamicARLoadHelper.AddTargets(new List<string> { a },
            Prefab("function OnUnLoaded(target, status) Log('unloaded ' .. tostring(status)) end function onDestroy() Log('destroyed') end"));
        Add(a);
        Camera(a);
        var target = UnityEngine.Object.FindObjectOfType<CustomVoidARBehaviour>();
        // OnUnLoaded runs during the call with status true, while destruction only shows after the
        // next frame.
        DynamicARLoadHelper.UnloadTarget(target);
        Assert.Contains("CustomLuaBehavior: unloaded true", Scene.Output);
        Scene.Frames(1);
        // Unity's overloaded == is true for a destroyed object, whereas Assert.Null checks the
        // plain reference and would fail.
        Assert.True(target == null);
        Assert.Contains("CustomLuaBehavior: destroyed", Scene.Output);

        var b = Image("b.png", 2);
        var c = Image("c.png", 3);
        DynamicARLoadHelper.AddTargets(new List<string> { b, c }, Prefab(""));
        Add(b, c);
        DynamicARLoadHelper.UnloadAllTargets();
        // Target a was unloaded already, and its unload line must appear exactly once, so
        // UnloadAllTargets does not report it again.
        Assert.Single(Scene.Output.Split('\n'), l => l.Contains(a + "卸载"));
        Scene.Frames(1);
        Assert.Null(UnityEngine.Object.FindObjectOfType<CustomVoidARBehaviour>());
        // After everything is unloaded, the same image path can be added again.
        DynamicARLoadHelper.AddTargets(new List<string> { b }, Prefab(""));
        Scene.Until(() => UnityEngine.Object.FindObjectOfType<CustomVoidARBehaviour>() != null);
    }
}
