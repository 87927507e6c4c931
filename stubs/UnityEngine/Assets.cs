// Stand-in for the Unity engine (a host, not rebuilt): asset bundles in the stand-in format (UTF-8 JSON, one key an asset)
// and UnityWebRequest over real HTTP.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        internal static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        JObject json;

        public static AssetBundle LoadFromFile(string path)
        {
            if (File.Exists(path)) return Load(File.ReadAllBytes(path), Path.GetFileName(path));
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        /// <summary>
        /// Bundles are parsed as UTF-8 JSON, and data that is not a JSON object gives null, unlike
        /// Unity, whose bundles are a binary format.
        /// </summary>
        internal static AssetBundle Load(byte[] bytes, string name)
        {
            try
            {
                var bundle = new AssetBundle { json = JObject.Parse(Encoding.UTF8.GetString(bytes)), name = name };
                loaded.Add(bundle);
                return bundle;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() => loaded.ToList();

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out var asset) && json[name] is JObject value)
            {
                if (typeof(T) == typeof(GameObject))
                {
                    var go = new GameObject(name, false);
                    foreach (JObject c in value["components"] ?? new JArray())
                        JsonUtility.FromJsonOverwrite(c.ToString(), go.AddComponent(ComponentType((string)c["type"])));
                    asset = go;
                }
                else
                {
                    asset = ScriptableObject.CreateInstance(typeof(T));
                    JsonUtility.FromJsonOverwrite(value.ToString(), asset);
                    asset.name = name;
                }
                assets[name] = asset;
            }
            return asset as T;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects) assets.Values.ToList().ForEach(PlayerLoop.DestroyNow);
        }

        static Type ComponentType(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes()).First(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        readonly string method;
        readonly HttpContent content;
        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        readonly Dictionary<string, string> responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        volatile bool done;

        public UnityWebRequest(string url, string method, HttpContent content = null)
        {
            this.url = url;
            this.method = method;
            this.content = content;
        }

        public string url { get; }

        public int timeout { get; set; }

        /// <summary>
        /// Every request starts with a DownloadHandlerBuffer, even from the plain constructor,
        /// unlike Unity, where the (url, method) constructor leaves it null.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandlerBuffer();

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isDone => done;

        public bool isNetworkError { get; private set; }

        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) =>
            new UnityWebRequest(uri, "POST", new FormUrlEncodedContent(formFields));

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public string GetResponseHeader(string name) => responseHeaders.TryGetValue(name, out var value) ? value : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation { done = () => done };
        }

        async Task Send()
        {
            using (var cancel = new CancellationTokenSource())
            {
                if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url) { Content = content };
                    foreach (var h in requestHeaders) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                    {
                        foreach (var h in response.Headers.Concat(response.Content.Headers)) responseHeaders[h.Key] = string.Join(", ", h.Value);
                        responseCode = (long)response.StatusCode;
                        if (isHttpError) error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                        var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
                        var buffer = new byte[65536];
                        for (int n; (n = await stream.ReadAsync(buffer, cancel.Token)) > 0;) downloadHandler.Receive(buffer, n);
                    }
                }
                catch (Exception e)
                {
                    isNetworkError = true;
                    error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                }
            }
            done = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler
    {
        readonly MemoryStream received = new MemoryStream();

        internal void Receive(byte[] buffer, int count)
        {
            lock (received) received.Write(buffer, 0, count);
        }

        /// <summary>What has arrived so far; null before anything has.</summary>
        public byte[] data
        {
            get { lock (received) return received.Length == 0 ? null : received.ToArray(); }
        }

        public string text => Encoding.UTF8.GetString(data ?? new byte[0]);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        static readonly byte[] png = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var d = www.downloadHandler.data ?? new byte[0];
            // Only PNG is accepted, and only its width and height are read from the header, unlike
            // Unity, which also decodes JPEG and loads the pixels.
            if (d.Length < 24 || !d.Take(8).SequenceEqual(png)) return null;
            return new Texture2D(BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(16)), BinaryPrimitives.ReadInt32BigEndian(d.AsSpan(20)));
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        public static AudioClip GetContent(UnityWebRequest www)
        {
            var d = www.downloadHandler.data ?? new byte[0];
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return null;
            int channels = 0, frequency = 0, bits = 0;
            for (var p = 12; p + 8 <= d.Length;)
            {
                var id = Encoding.ASCII.GetString(d, p, 4);
                var size = BitConverter.ToInt32(d, p + 4);
                if (id == "fmt " && p + 24 <= d.Length)
                {
                    channels = BitConverter.ToInt16(d, p + 10);
                    frequency = BitConverter.ToInt32(d, p + 12);
                    bits = BitConverter.ToInt16(d, p + 22);
                }
                else if (id == "data" && channels > 0 && bits > 0)
                    return new AudioClip { name = Path.GetFileName(www.url), channels = channels, frequency = frequency, samples = size / (channels * bits / 8) };
                p += 8 + size + (size & 1);
            }
            return null;
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public static AssetBundle GetContent(UnityWebRequest www) => AssetBundle.Load(www.downloadHandler.data ?? new byte[0], Path.GetFileName(new Uri(www.url).AbsolutePath));
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored and only RIFF WAVE data is parsed, unlike Unity, which also loads
        /// formats such as OGG and MP3.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip() };
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle() };
    }
}
