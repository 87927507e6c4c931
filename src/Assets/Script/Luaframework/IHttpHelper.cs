/*
 * Declares downloads of one DownloadTask or a list of them, with optional callbacks for progress
 * as two longs, error text and finishing.
 */
using System;
using System.Collections.Generic;

public interface IHttpHelper
{
    void DownloadFile(DownloadTask task, Action<long, long> progressCallback = null, Action<string> errorCallback = null, Action finishCallback = null);

    void DownloadMultiFiles(List<DownloadTask> tasks, Action<long, long> processCallback = null, Action finishCallback = null, Action<string> errcallback = null);
}
