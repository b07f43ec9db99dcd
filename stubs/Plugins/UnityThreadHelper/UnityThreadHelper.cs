// Stand-in for Unity Thread Helper: Dispatcher runs actions on the frame loop's thread (EngineLoop.Post), TaskDistributor on a worker thread. (TaskSortingSystem and TaskEndedEventHandler are declared by the app.)
using System;
using UnityEngine;

namespace UnityThreading
{
    public class Task
    {
    }

    public class Dispatcher
    {
        public void Dispatch(Action action)
        {
            EngineLoop.Post(action);
        }
    }

    public class TaskDistributor
    {
        public void Dispatch(Action action)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            });
        }
    }
}

public static class UnityThreadHelper
{
    static readonly UnityThreading.Dispatcher s_Dispatcher = new UnityThreading.Dispatcher();
    static readonly UnityThreading.TaskDistributor s_TaskDistributor = new UnityThreading.TaskDistributor();

    public static UnityThreading.Dispatcher Dispatcher
    {
        get { return s_Dispatcher; }
    }

    public static UnityThreading.TaskDistributor TaskDistributor
    {
        get { return s_TaskDistributor; }
    }
}
