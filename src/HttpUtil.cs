using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// HTTP calls to the web server. HttpGet and HttpPost block until the answer is in; callers that
/// must not wait run them on their own threads.
/// </summary>
public class HttpUtil
{
    /// <summary>
    /// DownloadFileAsync reads the file in pieces of at most this many bytes (what has arrived), one
    /// piece a frame at most.
    /// </summary>
    public static int m_nDownLoadFileCacheSize = 1024 * 1024;

    private static HttpClient m_Client = new HttpClient();

    /// <summary>
    /// Returns the body; a failed request or an error status throws.
    /// </summary>
    public static string HttpGet(string url)
    {
        HttpResponseMessage response = m_Client.GetAsync(url).Result;
        response.EnsureSuccessStatusCode();
        return response.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// Posts the form url-encoded and returns the body, or null when the request fails. It does not
    /// throw: the error reporter calls it on a bare thread, where an exception would end the
    /// program.
    /// </summary>
    public static string HttpPost(string url, Dictionary<string, string> form)
    {
        try
        {
            HttpResponseMessage response = m_Client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
            return response.Content.ReadAsStringAsync().Result;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// A coroutine that downloads url into the file at path. The request is made before the first
    /// yield, so a bad address or status throws to the caller of StartCoroutine. After each piece
    /// that leaves the file unfinished, onProgress gets (bytes so far, total bytes); once the whole
    /// file is written it gets (total, total) once. Without a Content-Length the total is the
    /// final size, reported at the end only.
    /// </summary>
    public static IEnumerator DownloadFileAsync(string url, string path, Action<long, long> onProgress)
    {
        HttpResponseMessage response = m_Client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).Result;
        response.EnsureSuccessStatusCode();
        long nTotal = response.Content.Headers.ContentLength ?? -1;
        long nDone = 0;
        byte[] cache = new byte[m_nDownLoadFileCacheSize];
        using (Stream input = response.Content.ReadAsStream())
        using (FileStream output = File.Create(path))
        {
            while (true)
            {
                Task<int> read = input.ReadAsync(cache, 0, cache.Length);
                while (!read.IsCompleted)
                {
                    yield return null;
                }
                if (read.Result == 0)
                {
                    break;
                }
                output.Write(cache, 0, read.Result);
                nDone += read.Result;
                if (nDone < nTotal)
                {
                    onProgress(nDone, nTotal);
                    yield return null;
                }
            }
        }
        onProgress(nDone, nTotal < 0 ? nDone : nTotal);
    }
}
