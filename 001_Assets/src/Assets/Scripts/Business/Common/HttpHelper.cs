/*
 * Fetches a URL's bytes with a disk cache under Unity's persistent data path, keyed by the URL's
 * hash code. Send first checks the URL with a HEAD request, then either serves the cached file,
 * queues the caller behind a download already running for the same URL, or starts an asynchronous
 * download. AsyDownLoad, ResponseCallback and ReadDataCallback form a chain that streams the body
 * into a temporary file and hands the bytes back through onLoadFinish. The static DicLoad and
 * listCallBback are shared by all instances and guarded by locking DicLoad.
 */
using UnityEngine;
using System.IO;
using System.Net;
using System;
using System.Collections.Generic;

public class HttpHelper
{

    string path;//读取后存放的地方
    string assetName;//文件名
    long len;//文件的长度
    float progress;//进度计数



    string url;
    System.Action<HttpHelper, HTTPResponse2> callBack;

    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    public static List<HttpHelper> list = new List<HttpHelper>();

    /// <summary>
    /// Holds each URL whose download is in flight, so later requests for it wait instead of
    /// downloading again.
    /// </summary>
    public static Dictionary<string, System.Action<HttpHelper, HTTPResponse2>> DicLoad = new Dictionary<string, System.Action<HttpHelper, HTTPResponse2>>();




    public HttpHelper(string url, System.Action<HttpHelper, HTTPResponse2> callBack)
    {
        this.path = Application.persistentDataPath;
        this.callBack = callBack;
        this.url = url;
    }
    /// <summary>
    /// Callers waiting on a URL that another instance is already downloading; flushed when that
    /// download ends.
    /// </summary>
    public static List<HttpHelperChild> listCallBback;
    /// <summary>
    /// 发送请求的方法
    /// </summary>
    public void Send()
    {
        // A failed or non-OK HEAD check reports failure with null Data and skips the cache, so
        // even a cached file is not served while the server is unreachable.
        if (!IsWebResourceAvailable(this.url))
        {
            HTTPResponse2 httpresponse = new HTTPResponse2();
            httpresponse.Data = null;
            httpresponse.IsSuccess = false;
            if (callBack != null)
            {
                callBack(this, httpresponse);
            }
            return;
        }
        assetName = System.IO.Path.GetFileName(url);
        // The cache name is the URL's hash code plus ".jpg", whatever the resource's real type.
        bool itee = File.Exists(path + "/" + url.GetHashCode() + ".jpg");
        lock (DicLoad)
        {
            if (itee)
            {
                byte[] dataIn = File.ReadAllBytes(path + "/" + url.GetHashCode() + ".jpg");
                HTTPResponse2 httpresponse = new HTTPResponse2();
                httpresponse.Data = dataIn;
                httpresponse.IsSuccess = true;

                if (callBack != null)
                {
                    callBack(this, httpresponse);
                }
                // Clears any in-flight entry for this URL, though other waiters stay queued in
                // listCallBback.
                if (DicLoad.ContainsKey(url))
                    DicLoad.Remove(url);
                return;
            }
            else if (DicLoad.ContainsKey(url))
            {
                // Example: A and B request the same URL. A adds it to DicLoad and downloads, while
                // B lands here and is queued. When A finishes, A's callback runs, then B's, then
                // the entry is removed.
                if (listCallBback == null)
                {
                    listCallBback = new List<HttpHelperChild>();
                }

                HttpHelperChild child = new HttpHelperChild();
                child.url = url;
                child.callBack = callBack;
                listCallBback.Add(child);
                return;


            }
            else
            {
                DicLoad.Add(url, callBack);
            }
        }
        // Runs outside the lock. The delegate is invoked from the async I/O completion, which can
        // be a thread other than Unity's main thread.
        AsyDownLoad(url, delegate (byte[] data)
        {
            HTTPResponse2 httpresponse = new HTTPResponse2();
            httpresponse.Data = data;
            httpresponse.IsSuccess = data != null;
            if (callBack != null)
            {
                callBack(this, httpresponse);
            }

            lock (DicLoad)
            {
                if( DicLoad !=null &&   DicLoad.ContainsKey(url))
                {

                    List<HttpHelperChild> removeList = new List<HttpHelperChild>();
                    for (int i = 0; listCallBback != null && i < listCallBback.Count; i++)
                    {
                        if (listCallBback[i].url == url)
                        {
                            // Waiters get the same response object, including the failure case.
                            listCallBback[i].callBack(this, httpresponse);

                            removeList.Add(listCallBback[i]);
                        }
                    }
                    for (int i = 0; i < removeList.Count; i++)
                    {
                        listCallBback.Remove(removeList[i]);
                    }
                    DicLoad.Remove(url);
                }
            }

        });


    }

    /// <summary>
    /// Gives up after one second. Only WebException is caught, so a malformed address throws
    /// UriFormatException out of Send.
    /// </summary>
    public static bool IsWebResourceAvailable(string webResourceAddress)
    {
        try
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(webResourceAddress));
            request.Method = "HEAD";
            request.Timeout = 1000;
            var response = (HttpWebResponse)request.GetResponse();
            bool isOk = response.StatusCode == HttpStatusCode.OK;
            response.Close();
            return isOk;
        }
        catch (WebException)
        {
            return false;
        }
    }





    /// <summary>
    /// 异步下载
    /// </summary>
    /// <param name="url"></param>
    private void AsyDownLoad(string url, Action<byte[]> callBack)
    {
        Debug.Log(url);
        assetName = System.IO.Path.GetFileName(url);
        Debug.Log(assetName);
        // Stored in a field because ResponseCallback and ReadDataCallback reach it only through
        // onLoadFinish.
        this._callBack = callBack;
        
        // A blocking HEAD request, made only to compute progress.
        len = GetHttpLength(url);
        HttpWebRequest req = WebRequest.Create(url) as HttpWebRequest;
    
        req.BeginGetResponse(ResponseCallback, req);
    }
    /// <summary>
    /// 回调
    /// </summary>
    /// <param name="ar"></param>
    private void ResponseCallback(IAsyncResult ar)
    {
        HttpWebRequest req = ar.AsyncState as HttpWebRequest;
        if (req == null)
        {
            return;
        }
        HttpWebResponse res;
        try
        {
            res = req.EndGetResponse(ar) as HttpWebResponse;
        }
        catch (WebException)
        {
            onLoadFinish(null);//无数据
            return;
        }
        // Any status other than 200 is treated as no data, and the response is closed first.
        if (res.StatusCode != HttpStatusCode.OK)
        {
            res.Close();
            onLoadFinish(null);//无数据
            return;
        }
        Debug.Log(path + "/" + assetName);

        // Writes to a ".part" file so an interrupted download never leaves a file under the cache
        // name that Send checks.
        WebReqState state = new WebReqState(path + "/" + url.GetHashCode() + ".jpg.part");
        state.WebResponse = res;
        System.IO.Stream s = res.GetResponseStream();
        state.OrginalStream = s;
        // Reads 1024 bytes at a time; each completion schedules the next read until EndRead
        // returns 0.
        s.BeginRead(state.Buffer, 0, 1024, ReadDataCallback, state);

    }
    /// <summary>
    /// 回调
    /// </summary>
    /// <param name="ar"></param>
    private void ReadDataCallback(IAsyncResult ar)
    {
        WebReqState state = ar.AsyncState as WebReqState;
        int c;
        try
        {
            c = state.OrginalStream.EndRead(ar);
        }
        catch (IOException)
        {
            state.fs.Close();
            state.WebResponse.Close();
            // The temporary file is closed before deletion, so the delete is not blocked by the
            // open handle.
            File.Delete(state.fs.Name);//不留下不完整的文件
            onLoadFinish(null);
            return;
        }
        if (c > 0)
        {
            state.fs.Write(state.Buffer, 0, c); state.fs.Flush();
            progress = (float)state.fs.Length / len;
            state.OrginalStream.BeginRead(state.Buffer, 0, 1024, ReadDataCallback, state);
        }
        else
        {
            progress = 1;
            state.fs.Close();
            state.OrginalStream.Close();
            state.WebResponse.Close();
            // Overwrites any existing cache file, then re-reads it so the callback gets the full
            // bytes from disk.
            File.Move(state.fs.Name, path + "/" + url.GetHashCode() + ".jpg", true);
            byte[] dataOut = File.ReadAllBytes(path + "/" + url.GetHashCode() + ".jpg");

            onLoadFinish(dataOut);
            Debug.Log(assetName + ":::: success");

        }

    }
    System.Action<byte[]> _callBack;

    private void onLoadFinish(byte[] data)
    {
        if (_callBack != null)
        {
            _callBack(data);
        }
    }
    /// <summary>
    /// 返回长度
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    long GetHttpLength(string url)//返回文件的长度
    {
        long len = 0;
        try
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.CreateDefault(new Uri(url));
            req.Method = "HEAD";
            req.Timeout = 5000;
            var res = (HttpWebResponse)req.GetResponse();
            if (res.StatusCode == HttpStatusCode.OK)
            {
                len = res.ContentLength;
            }
            res.Close();
            return len;
        }
        catch (WebException)
        {
            return 0;
        }

    }

}

/// <summary>
/// A queued waiter: the URL it waits on and the callback to run when that URL's download ends.
/// </summary>
public class HttpHelperChild
{
    public string url;
    public System.Action<HttpHelper, HTTPResponse2> callBack;
}

/// <summary>
/// IsSuccess is false whenever Data is null.
/// </summary>
public class HTTPResponse2

{

    public bool IsSuccess { get; set; }

    public byte[] Data { get; set; }

}
