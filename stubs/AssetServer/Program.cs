// The assets server (stand-in for the app's assets server): the files of a folder over HTTP on 127.0.0.1, served by
// ASP.NET Core static files (GET and HEAD with Content-Length and Last-Modified, Range requests, files without an extension).
// dotnet run --project stubs/AssetServer -- <folder> <port>
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Logging;

public static class AssetServer
{
    public static void Main(string[] args) => Create(args[0], int.Parse(args[1])).Run();

    /// <summary>The server of the folder on 127.0.0.1 at the port (0: a free one), not started yet.</summary>
    public static WebApplication Create(string folder, int port)
    {
        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls("http://127.0.0.1:" + port);
        var app = builder.Build();
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.GetFullPath(folder)), ServeUnknownFileTypes = true });
        return app;
    }
}
