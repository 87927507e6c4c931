/*
 * One local asset server over a temporary folder is started once for the whole run. New gives each
 * test a fresh player loop, a fresh data folder, a new console capture and a new scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The shared helper: a new scene as the example builds it, with a fresh persistentDataPath, and the assets server.</summary>
public static class Scene
{
    public const string NoServer = "http://127.0.0.1:1";
    public static readonly string Root = Directory.CreateTempSubdirectory("assets").FullName;
    public static readonly string Server;
    /// <summary>Its HEAD says 1000 bytes; its GET sends 10 and drops the connection.</summary>
    public static string Cut => Server + "/cut";
    static StringWriter output;

    static Scene()
    {
        // Port 0 leaves the choice of port to the system, so the bound address is read from Urls
        // after start.
        var app = AssetServer.Create(Root, 0);
        app.MapPost("/echo", async context =>
        {
            var form = await context.Request.ReadFormAsync();
            await context.Response.WriteAsync(string.Join("&", form.Select(f => f.Key + "=" + f.Value)));
        });
        app.Map("/cut", async context =>
        {
            context.Response.ContentLength = 1000;
            if (context.Request.Method == "HEAD") return;
            await context.Response.Body.WriteAsync(new byte[10]);
            // Flushing first makes the 10 bytes reach the client before the abort.
            await context.Response.Body.FlushAsync();
            context.Abort();
        });
        app.StartAsync().Wait();
        Server = app.Urls.First();
    }

    public static string Data => Application.persistentDataPath;

    public static string Output => output.ToString();

    public static void New(string server = null)
    {
        PlayerLoop.Reset();
        // The data path and console writer are replaced before the scene is created, so each test
        // sees only its own files and log.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory("unity").FullName);
        Environment.SetEnvironmentVariable("EASYAR_CAMERA_IMAGE", null);
        Console.SetOut(output = new StringWriter());
        Program.CreateScene(server ?? Server);
    }

    /// <summary>Writes a file under the server's folder and gives its URL.</summary>
    public static string Put(string path, string text) => Put(path, Encoding.UTF8.GetBytes(text));

    public static string Put(string path, byte[] bytes)
    {
        // Trimming the leading slash keeps the file under Root.
        var file = Path.Combine(Root, path.TrimStart('/'));
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllBytes(file, bytes);
        return Server + "/" + path.TrimStart('/');
    }

    public static void Frames(int count, float deltaTime = 1 / 60f)
    {
        for (var i = 0; i < count; i++) PlayerLoop.Step(deltaTime);
    }

    /// <summary>Steps frames until the condition holds, a few seconds at most.</summary>
    public static void Until(Func<bool> condition)
    {
        // The 1 ms sleep gives background downloads time, and the final assert fails if the
        // condition never held.
        for (var i = 0; i < 5000 && !condition(); i++)
        {
            PlayerLoop.Step(1 / 60f);
            Thread.Sleep(1);
        }
        Assert.True(condition());
    }

    public static CustomLuaBehaviour Lua(string script, bool active = true)
    {
        var go = new GameObject("lua");
        // The script is assigned while the object is inactive, so Awake sees it on activation.
        go.SetActive(false);
        var behaviour = go.AddComponent<CustomLuaBehaviour>();
        behaviour.luaScript = script;
        go.SetActive(active);
        return behaviour;
    }
}
