/*
 * Drives MyHttpHelper, taken from MasterManager, against the scene's test server. Files published
 * with Scene.Put are downloaded into Scene.Data and compared byte for byte, while progress values
 * and error strings are collected in lists. The tests cover a duplicate request during a download,
 * 404 responses and cut connections, cancel and resume, version-aware batches, GET and POST, and
 * texture, audio and bundle fetches. After each completion they step a few more frames, so a
 * second callback would still be counted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class DownloadTests
{
    /// <summary>
    /// The cast throws if the manager holds a different helper type.
    /// </summary>
    static MyHttpHelper Http => (MyHttpHelper)MasterManager.Instance.httpHelper;

    /// <summary>
    /// Seeded with the size, so equal sizes give equal bytes; the batch test rebuilds Random(5000)
    /// as its expected content.
    /// </summary>
    static byte[] Random(int size)
    {
        var bytes = new byte[size];
        new System.Random(size).NextBytes(bytes);
        return bytes;
    }

    [Fact]
    public void DownloadFileLandsByteForByte()
    {
        Scene.New();
        var bytes = Random(300000);
        var task = new DownloadTask { fromUrl = Scene.Put("dl/one.bin", bytes), destUrl = Scene.Data + "/dl/one.bin" };
        var progress = new List<long>();
        var errors = new List<string>();
        var finished = 0;
        Http.DownloadFile(task, (total, current) =>
        {
            // On the first progress callback a second download of the same task starts. It must
            // fail with the in-progress message and must not add a second finish.
            if (progress.Count == 0) Http.DownloadFile(task, null, errors.Add);
            progress.Add(current);
        }, errors.Add, () => finished++);
        Scene.Until(() => finished > 0);
        Scene.Frames(3);
        Assert.Equal(bytes, File.ReadAllBytes(task.destUrl));
        Assert.Equal(bytes.Length, progress.Last());
        Assert.Equal(1, finished);
        Assert.Equal(new[] { "正在下载中" }, errors);

        // A 404 reports the status line as the error and never calls onFinish.
        Http.DownloadFile(new DownloadTask { fromUrl = Scene.Server + "/dl/missing.bin", destUrl = Scene.Data + "/missing.bin" }, null, errors.Add, () => finished++);
        Scene.Until(() => errors.Count == 2);
        Assert.Equal("HTTP/1.1 404 Not Found", errors[1]);
        Scene.Frames(3);
        Assert.Equal(1, finished);

        // Scene.Cut drops the connection mid-transfer: one error, and still no finish.
        Http.DownloadFile(new DownloadTask { fromUrl = Scene.Cut, destUrl = Scene.Data + "/cut.bin" }, null, errors.Add, () => finished++);
        Scene.Until(() => errors.Count == 3);
        Scene.Frames(3);
        Assert.Equal(1, finished);
    }

    [Fact]
    public void CancelledDownloadResumesWithARange()
    {
        Scene.New();
        // 32 << 20 = 33,554,432 bytes, large enough that a cancel in the first progress callback
        // lands before the end.
        var bytes = Random(32 << 20);
        var task = new DownloadTask { fromUrl = Scene.Put("dl/big.bin", bytes), destUrl = Scene.Data + "/dl/big.bin" };
        var errors = new List<string>();
        Http.DownloadFile(task, (total, current) => Http.CancelDownload(task.fromUrl), errors.Add);
        Scene.Until(() => errors.Count > 0);
        Assert.Equal("用户取消下载", errors[0]);
        Scene.Frames(2);
        var partial = new FileInfo(task.destUrl).Length;
        // The partial file is kept, strictly between 1 byte and one byte short of the whole.
        Assert.InRange(partial, 1, bytes.Length - 1);

        var first = -1L;
        var finished = false;
        // Only the first progress value is kept; being at least the partial length shows the
        // transfer resumed from the kept bytes.
        Http.DownloadFile(task, (total, current) => first = first < 0 ? current : first, null, () => finished = true);
        Scene.Until(() => finished);
        Assert.True(first >= partial);
        Assert.Equal(bytes, File.ReadAllBytes(task.destUrl));

        // The .temp sidecar holds an old HTTP date and the file holds wrong bytes. The download
        // must replace the file with the full server copy instead of appending to it.
        File.WriteAllText(task.destUrl + ".temp", "Mon, 01 Jan 2001 00:00:00 GMT");
        File.WriteAllBytes(task.destUrl, Random(1000));
        finished = false;
        Http.DownloadFile(task, null, null, () => finished = true);
        Scene.Until(() => finished);
        Assert.Equal(bytes, File.ReadAllBytes(task.destUrl));
    }

    [Fact]
    public void DownloadMultiFilesInBatches()
    {
        Scene.New();
        // Files 1 to 7 have sizes 1000 to 7000 bytes, which sum to 28000.
        var tasks = Enumerable.Range(1, 7).Select(i => new DownloadTask { fromUrl = Scene.Put("multi/" + i, Random(i * 1000)), destUrl = Scene.Data + "/multi/" + i }).ToList();
        var progress = (0L, 0L);
        var finished = 0;
        Http.DownloadMultiFiles(tasks, (total, current) => progress = (total, current), () => finished++);
        Scene.Until(() => finished > 0);
        Scene.Frames(3);
        Assert.Equal(1, finished);
        // Progress covers the whole batch: total and current both end at 1000+2000+…+7000 = 28000.
        Assert.Equal((28000L, 28000L), progress);
        Assert.All(tasks, t => Assert.Equal(File.ReadAllBytes(Path.Combine(Scene.Root, "multi", Path.GetFileName(t.destUrl))), File.ReadAllBytes(t.destUrl)));

        // File 3 (tasks[2]) gets new bytes and a modification time an hour ahead, so the next
        // batch fetches it again.
        Scene.Put("multi/3", Random(5000));
        File.SetLastWriteTimeUtc(Path.Combine(Scene.Root, "multi/3"), DateTime.UtcNow.AddHours(1));
        Http.DownloadMultiFiles(tasks, null, () => finished++);
        Scene.Until(() => finished == 2);
        Assert.Equal(Random(5000), File.ReadAllBytes(tasks[2].destUrl));

        var errors = new List<string>();
        // Here onFinish comes before onError. A cut member gives exactly one error and no finish,
        // so finished stays at 2.
        Http.DownloadMultiFiles(new List<DownloadTask> { tasks[0], new DownloadTask { fromUrl = Scene.Cut, destUrl = Scene.Data + "/multi/cut" } }, null, () => finished++, errors.Add);
        Scene.Until(() => errors.Count > 0);
        Scene.Frames(3);
        Assert.Single(errors);
        Assert.Equal(2, finished);
    }

    [Fact]
    public void GetAndPost()
    {
        Scene.New();
        UnityWebRequest got = null, posted = null;
        Http.HttpGet(Scene.Put("get.txt", "你好"), r => got = r);
        Http.HttpPost(Scene.Server + "/echo", new Dictionary<string, string> { ["name"] = "a", ["n"] = "1" }, r => posted = r);
        Scene.Until(() => got != null && posted != null);
        Assert.Equal("你好", got.downloadHandler.text);
        // The echo endpoint returns the form body url-encoded, in insertion order.
        Assert.Equal("name=a&n=1", posted.downloadHandler.text);
        Assert.Equal(200, posted.responseCode);
    }

    /// <summary>A PNG header of that size: signature and IHDR.</summary>
    public static byte[] Png(int width, int height)
    {
        var bytes = new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 0, 0, 0, 0, 0, 8, 6, 0, 0, 0 };
        // Width and height go in big-endian, two bytes each, with only the low 16 bits kept; 300
        // becomes 1 and 44.
        bytes[18] = (byte)(width >> 8);
        bytes[19] = (byte)width;
        bytes[22] = (byte)(height >> 8);
        bytes[23] = (byte)height;
        return bytes;
    }

    [Fact]
    public void TextureAudioAndBundle()
    {
        Scene.New();
        // A WAV with 2 channels at 22050 Hz, 16 bits and 400 data bytes: 4 bytes per frame gives
        // 100 samples, as checked below.
        var wav = new MemoryStream();
        var w = new BinaryWriter(wav);
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        w.Write(36 + 400);
        w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        w.Write(16);
        w.Write((short)1);
        w.Write((short)2);
        w.Write(22050);
        w.Write(22050 * 4);
        w.Write((short)4);
        w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(400);
        w.Write(new byte[400]);
        Texture2D texture = null;
        AudioClip clip = null;
        AssetBundle bundle = null;
        var notTexture = false;
        Http.HttpGetTexture2D(Scene.Put("media/a.png", Png(300, 200)), t => texture = t);
        // A body of "no" must yield a null texture rather than no callback.
        Http.HttpGetTexture2D(Scene.Put("media/b.png", "no"), t => notTexture = t == null);
        Http.HttpGetAudio(Scene.Put("media/a.wav", wav.ToArray()), c => clip = c);
        Http.HttpGetAssetsBundle(Scene.Put("media/config", "{\"appVersionConfig\":{\"baseServerUrl\":\"x\"}}"), b => bundle = b);
        // Unity objects convert to false while unassigned, so this waits for all four callbacks.
        Scene.Until(() => texture && clip && bundle && notTexture);
        Assert.Equal((300, 200), (texture.width, texture.height));
        Assert.Equal((2, 22050, 100), (clip.channels, clip.frequency, clip.samples));
        Assert.Equal("x", bundle.LoadAsset<VersionConfig>("appVersionConfig").baseServerUrl);
    }
}
