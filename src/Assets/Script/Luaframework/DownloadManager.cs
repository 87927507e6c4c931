/*
 * HTTP helper built on UnityWebRequest coroutines run by MasterManager. Besides plain GET, POST,
 * texture, audio and asset bundle requests, it downloads files with resume. A HEAD request records
 * the size and compares Last-Modified with a ".temp" file beside the destination, dropping a stale
 * partial file; a ranged GET then appends the rest. Running downloads are tracked per source URL,
 * which blocks a second download of the same URL and lets CancelDownload stop one.
 * DownloadMultiFiles runs tasks in batches of Max.
 */
using System.IO;
using System.Collections;
using System;
using UnityEngine.Networking;
using UnityEngine;
using XLua;
using System.Collections.Generic;

/// <summary>
/// State of one running download. The download loop polls stop on each pass, and finish is set once
/// the written length reaches the task's total.
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public class DownloadGroup
{
	public Coroutine downloadCoroutine;
	public float progress;

	/// <summary>
	///  是否暂停
	/// </summary>
	public bool stop;
    /// <summary>
    ///  是否完成
    /// </summary>
    public bool finish;
}
/// <summary>
/// The caller fills fromUrl and destUrl. The HEAD step sets total and modified, and the download
/// loop keeps current at the number of bytes on disk.
/// </summary>
[LuaCallCSharp(GenFlag.No)]
public class DownloadTask
{
    /// <summary>
    ///  需要下载的Url地址
    /// </summary>
    public string fromUrl;
    /// <summary>
    ///  保存在本地的Url地址
    /// </summary>
    public string destUrl;
    public string taskName;
    /// <summary>
    ///  携带的数据
    /// </summary>
    public object payload;
    public bool isError;
    public string msg;
    /// <summary>
    ///  下载完成
    /// </summary>
    public bool isDone;
    /// <summary>
    /// 文件大小
    /// </summary>
    public long total;
    /// <summary>
    /// 当前下载进度
    /// </summary>
    public long current;
    /// <summary>
    /// 版本是否改变
    /// </summary>
    public bool modified;

}

public class MyHttpHelper :IHttpHelper
{
    /// <summary>
    /// Keyed by fromUrl. An entry exists only while its download coroutine runs.
    /// </summary>
    Dictionary<string, DownloadGroup> downloadGroupDictionary = new Dictionary<string, DownloadGroup>();

    /// <summary>
    /// Number of tasks started together in each batch by DownloadMultiFiles.
    /// </summary>
    public int Max = 5;
    /// <summary>
    /// http请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IEnumerator httpGet(string url, Action<UnityWebRequest> action = null)
    {
        // The callback gets the request whether or not it succeeded, so the caller must check its
        // error state; httpPost works the same way.
        var request = UnityWebRequest.Get(url);
        yield return request.SendWebRequest();

        action?.Invoke(request);
    }
    /// <summary>
    /// http Post请求
    /// </summary>
    /// <param name="url"></param>
    /// <param name="paramsData"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    private IEnumerator httpPost(string url, Dictionary<string, string> paramsData, Action<UnityWebRequest> action = null)
    {
        var request = UnityWebRequest.Post(url, paramsData);
        yield return request.SendWebRequest();

        action?.Invoke(request);

    }

    public void DownloadFile(DownloadTask task,Action<long,long> progressCallback = null, Action<string> errorCallback = null, Action finishCallback = null)
    {
        if (downloadGroupDictionary.ContainsKey(task.fromUrl))
        {
            errorCallback?.Invoke("正在下载中");
            return;
        }
        DownloadGroup group = new DownloadGroup();
        // The group is registered only after the HEAD request succeeds. If that request fails,
        // errorCallback is called and nothing is added.
        MasterManager.Instance.StartCoroutine(getFileLength(task, () => {
            group.stop = false;
            downloadGroupDictionary.Add(task.fromUrl, group);
            group.downloadCoroutine = MasterManager.Instance.StartCoroutine(httpDownloadFile(task, progressCallback, errorCallback, finishCallback));
        }, errorCallback));
    }

    /// <summary>
    /// 断点下载
    /// </summary>
    /// <param name="task"></param>
    /// <param name="progressCallback"></param>
    /// <param name="errorCallback"></param>
    /// <param name="finishCallback"></param>
    /// <returns></returns>
    private IEnumerator httpDownloadFile(DownloadTask task, Action<long, long> progressCallback = null, Action<string> errorCallback = null, Action finishCallback = null)
    {
        DownloadGroup group = downloadGroupDictionary[task.fromUrl];
        long totalLength = task.total;
        long fileLength = 0;
        // OpenOrCreate keeps bytes from an earlier attempt, and their count is the offset where
        // the transfer resumes.
        using (FileStream fs = new FileStream(task.destUrl, FileMode.OpenOrCreate, FileAccess.Write))
        {
            fileLength = fs.Length;
            if (fileLength < totalLength)
            {
                // For example, with total 10000 and 4000 bytes on disk, writing continues at
                // offset 4000 and the request asks for bytes=4000-10000.
                fs.Seek(fileLength, SeekOrigin.Begin);
                var request = UnityWebRequest.Get(task.fromUrl);
                // UnityWebRequest.timeout is in seconds.
                request.timeout = 1000;
                request.SetRequestHeader("Range", "bytes=" + fileLength + "-" + totalLength);
                request.SendWebRequest();
                // downloadHandler.data returns every byte this request has received so far, so
                // index counts how many of them are already written. If data holds 4096 bytes and
                // index is 1024, only the last 3072 are written.
                int index = 0;
                // Runs until an error occurs, or until the request is done and the file has
                // reached total; a cancel breaks out early.
                while (!request.isHttpError && !request.isNetworkError && (!request.isDone || fileLength < totalLength))
                {
                    if (group.stop)
                    {
                        errorCallback?.Invoke("用户取消下载");

                        break;
                    }
                    yield return null;
                    var data = request.downloadHandler.data;

                    if (data != null)
                    {
                        var length = data.Length - index;
                        fs.Write(data, index, length);
                        index += length;
                        fileLength += length;
                        task.current = fileLength;

                        if (fileLength >= totalLength)
                        {
                            group.progress = 1;
                            group.finish = true;
                        }

                        progressCallback?.Invoke(totalLength, fileLength);
                    }
                }
                // A cancel already reported its own message, so request errors are reported only
                // when not cancelled.
                if (!group.stop && (request.isHttpError || request.isNetworkError))
                {
                    errorCallback?.Invoke(request.error);
                }
                yield return request.isDone;
            }
            else
            {
                // Here the file is already complete, or total is 0 because no Content-Length came
                // back. Either way it counts as finished without sending a request.
                progressCallback?.Invoke(totalLength, fileLength);
                group.progress = 1;
                group.finish = true;
            }
            fs.Close();
            fs.Dispose();
        }
        // Removing the entry lets the same URL be downloaded again. finishCallback runs only when
        // the bytes reached total, not after a cancel or error that stopped short.
        downloadGroupDictionary.Remove(task.fromUrl);
        if (group.finish)
        {
            finishCallback?.Invoke();
        }
    }


    private IEnumerator httpGetTexture(string url, Action<Texture2D> action = null)
    {
        var request = UnityWebRequestTexture.GetTexture(url);
        yield return request.SendWebRequest();

        action?.Invoke(DownloadHandlerTexture.GetContent(request));
    }
    private IEnumerator httpAudio(string url, Action<AudioClip> action = null)
    {
        // The clip is decoded as WAV whatever the URL serves.
        var request = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.WAV);
        yield return request.SendWebRequest();

        action?.Invoke(DownloadHandlerAudioClip.GetContent(request));
    }
    private IEnumerator httpGetAssetsBundle(string url, Action<AssetBundle> action = null)
    {
        var request = UnityWebRequestAssetBundle.GetAssetBundle(url);
        yield return request.SendWebRequest();

        action?.Invoke(DownloadHandlerAssetBundle.GetContent(request));
    }
    /// <summary>
    /// Only sets the flag. The loop sees it on its next pass, reports the cancel through
    /// errorCallback and removes the entry.
    /// </summary>
    public void CancelDownload(string url)
    {
        if (downloadGroupDictionary.ContainsKey(url))
        {
            downloadGroupDictionary[url].stop = true;
        }
    }


    public void HttpGet(string url, Action<UnityWebRequest> callback = null)
    {
        MasterManager.Instance.StartCoroutine(httpGet(url, callback));
    }

    public void HttpPost(string url, Dictionary<string, string> paramsData, Action<UnityWebRequest> callback = null)
    {
        MasterManager.Instance.StartCoroutine(httpPost(url, paramsData, callback));
    }

    public void HttpGetAudio(string url, Action<AudioClip> callback = null)
    {
        MasterManager.Instance.StartCoroutine(httpAudio(url, callback));
    }

    public void HttpGetTexture2D(string url, Action<Texture2D> callback = null)
    {
        MasterManager.Instance.StartCoroutine(httpGetTexture(url, callback));
    }

    public void HttpGetAssetsBundle(string url, Action<AssetBundle> callback = null)
    {
        MasterManager.Instance.StartCoroutine(httpGetAssetsBundle(url, callback));
    }

    public void DownloadMultiFiles(List<DownloadTask> tasks,Action<long, long> processCallback = null, Action finishCallback = null, Action<string> errcallback = null)
    {
        MasterManager.Instance.StartCoroutine(downloadMultiFiles( tasks, processCallback, finishCallback, errcallback));
    }

    /// <summary>
    /// Runs the HEAD step in batches of Max and waits for a whole batch before starting the next.
    /// With 12 tasks and Max 5, the batches are tasks 0-4, 5-9 and 10-11.
    /// </summary>
    private IEnumerator getFilesTotalLength(List<DownloadTask> tasks, Action finishCallback, Action<string> errorCallback)
    {
        int taskIndex = 0;
        while (taskIndex < tasks.Count)
        {
            Dictionary<string, bool> countStatus = new Dictionary<string, bool>();
            for (int i = 0; i < Max; i++)
            {
                if (taskIndex + i < tasks.Count)
                {
                    var task = tasks[taskIndex + i];
                    // Two tasks with the same fromUrl in one batch make Add throw.
                    countStatus.Add(task.fromUrl, false);
                    // A failed request also marks its slot done, so the batch wait cannot stall.
                    MasterManager.Instance.StartCoroutine(getFileLength(task, () => {
                        countStatus[task.fromUrl] = true;
                    }, (err) => { countStatus[task.fromUrl] = true; errorCallback?.Invoke(err); }));
                }
            }
            yield return new WaitUntil(() => !countStatus.ContainsValue(false));
            taskIndex += Max;
        }
    }

    /// <summary>
    /// Sets task.total and task.modified from a HEAD request. On a network or HTTP error, only
    /// errorCallback runs and no files are touched.
    /// </summary>
    private IEnumerator getFileLength(DownloadTask task, Action finishCallback, Action<string> errorCallback)
    {
        var headRequest = UnityWebRequest.Head(task.fromUrl);
        yield return headRequest.SendWebRequest();

        if (headRequest.isNetworkError)
        {
            Debug.Log("网络错误:" + task.fromUrl);
            errorCallback?.Invoke(headRequest.error);
            yield break;
        }
        else if (headRequest.isHttpError)
        {
            Debug.Log("网络错误:" + task.fromUrl);
            errorCallback?.Invoke(headRequest.error);
            yield break;
        }
        long length = 0;
        // A missing or unparsable Content-Length leaves total at 0.
        long.TryParse(headRequest.GetResponseHeader("Content-Length"), out length);
        task.total = length;

        string lastModified = headRequest.GetResponseHeader("Last-Modified");

        // The ".temp" file holds the Last-Modified value seen last time. A match means the partial
        // file on disk belongs to the same server version and may be resumed.
        if (File.Exists(task.destUrl + ".temp"))
        {
            if (File.ReadAllText(task.destUrl + ".temp") == lastModified)
            {
                task.modified = false;
            }
            else
            {
                task.modified = true;
            }
        }
        else
        {
            task.modified = true;

        }
        // A changed version, or no record of one, discards the partial file so the download starts
        // from zero.
        if (task.modified && File.Exists(task.destUrl))
        {
            File.Delete(task.destUrl);
        }
        if (!Directory.Exists(Path.GetDirectoryName(task.destUrl)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(task.destUrl));
        }
        // Written on every successful HEAD. The repeated HEAD that DownloadFile makes after the
        // sizing pass then finds a match and keeps the file.
        File.WriteAllText(task.destUrl + ".temp", lastModified, System.Text.Encoding.UTF8);

        finishCallback?.Invoke();
    }


    /// <summary>
    /// Gets all sizes first and stops if any HEAD failed. Otherwise it sums them into total and
    /// downloads in batches of Max, stopping after the first batch in which an error occurs.
    /// </summary>
    private IEnumerator downloadMultiFiles(List<DownloadTask> tasks, Action<long, long> processCallback, Action finishCallback, Action<string> errorCallback = null)
    {
        int taskIndex = 0;
        int finishCount = 0;
        long total = 0;
        long current = 0;

        bool error = false;
        // Only the first error reaches errorCallback; later ones just keep the flag set.
        Action<string> onError = (err) => { if (!error) errorCallback?.Invoke(err); error = true; };
        yield return MasterManager.Instance.StartCoroutine(getFilesTotalLength(tasks, () => { }, onError));

        if (error)
        {
            yield break;
        }
        foreach (var task in tasks)
        {
            total += task.total;
        }
        // This first report passes 0 and the task count. Every later report passes total bytes and
        // bytes on disk.
        processCallback?.Invoke(finishCount, tasks.Count);
        
        while (taskIndex < tasks.Count)
        {
            Dictionary<string, bool> countStatus = new Dictionary<string, bool>();
            for (int i = 0; i < Max; i++)
            {
                if (taskIndex + i < tasks.Count)
                {
                    var task = tasks[taskIndex + i];
                    countStatus.Add(task.fromUrl, false);
                    // Errors, including the already-downloading rejection, mark the slot done so
                    // the batch wait ends. The finish callback also marks it done and counts the
                    // task.
                    DownloadFile(task, (t, c) =>
                                            {
                                                // Recomputed from every task's current value, so
                                                // progress covers all tasks, not just the one that
                                                // reported.
                                                current = 0;
                                                foreach (var _task in tasks)
                                                {
                                                    current += _task.current;
                                                }
                                                processCallback?.Invoke(total, current);
                                            }
                        , (str) => { Debug.Log(str); onError(str); countStatus[task.fromUrl] = true; }, () =>
                        {
                            countStatus[task.fromUrl] = true; finishCount++;

                        });
                }
            }
            yield return new WaitUntil(() => !countStatus.ContainsValue(false));
            if (error)
            {
                yield break;
            }
            taskIndex += Max;
        }



        // Reached only when no batch reported an error.
        finishCallback?.Invoke();

    }


}
