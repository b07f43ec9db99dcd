/*
 * Deserializes JSON into T inside a work item handed to UnityThreadHelper.Dispatcher, then passes
 * the object and arg to callThread directly and to callMainTread through a second dispatch.
 */
using System;
using Newtonsoft.Json;

public class ThreadHelper
{
    /// <summary>
    /// 反序列化(异步++)
    /// </summary>
    /// <param name="callThread">反序列化后立即调用的回调</param>
    /// <param name="callMainTread">派发到主线程调用的回调</param>
    public static void Des<T>(string data, Action<T,object> callThread, Action<T,object> callMainTread,object arg)
    {
        UnityThreadHelper.Dispatcher.Dispatch(() =>
        {
            T stu = JsonConvert.DeserializeObject<T>(data);
            if(callThread!=null)
            callThread(stu,arg);
            // A null callback is skipped. callMainTread is queued only after callThread has
            // returned.
            if (callMainTread != null)
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                 callMainTread(stu, arg);
            });
        });

    }
}
