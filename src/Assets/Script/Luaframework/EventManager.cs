/*
 * Name-keyed event bus shared by C# and Lua, with listeners kept per event name in a static
 * dictionary. FireEvent calls them at once, FireAsyncEvent queues the call for the next Update,
 * and FireAsyncEventDelay counts a delay down in Update before firing. QueueRunMainThread lets
 * other threads hand actions to Update, which runs them on its own thread.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using XLua;

[LuaCallCSharp(GenFlag.No)]
public class CustomEventArgs
{
    public GameObject target;
    public int IntArg;
    public float floatArg;
    public bool boolArg;
    public string stringArg;
}
[LuaCallCSharp(GenFlag.No)]
public class InvokeAbleEvent
{
    public string EventName;
    public CustomEventArgs eventArgs;
    public float delay;
}
[LuaCallCSharp(GenFlag.No)]
public class EventManager : Singleton<EventManager>
{
    /// <summary>
    /// UnityEvent reports only persistent listeners through GetPersistentEventCount.
    /// runtimeListeners mirrors the listeners added in code, so RemoveEvent can tell when the event
    /// has none left.
    /// </summary>
    public class CustomEvent : UnityEvent<CustomEventArgs>
    {
        public List<UnityAction<CustomEventArgs>> runtimeListeners = new List<UnityAction<CustomEventArgs>>();
    }

    static Dictionary<string, CustomEvent> eventDictionary = new Dictionary<string, CustomEvent>();
    static Queue<InvokeAbleEvent> invokeAbleEvents = new Queue<InvokeAbleEvent>();

    static Queue<System.Action> actionQueues = new Queue<System.Action>();

    #region 常用事件类型
    static List<InvokeAbleEvent> actionDelayList = new List<InvokeAbleEvent>();
    #endregion

    /// <summary>
    /// This is the only queue accessed under a lock, on both enqueue and dequeue.
    /// </summary>
    public static void QueueRunMainThread(System.Action action)
    {
        lock (actionQueues)
        {
            actionQueues.Enqueue(action);
        }
    }

    private void Update()
    {
        if (invokeAbleEvents.Count > 0)
        {
            for (int i = 0; i < invokeAbleEvents.Count; i++)
            {
                var invokeAbleEvent = invokeAbleEvents.Dequeue();
                FireEvent(invokeAbleEvent.EventName, invokeAbleEvent.eventArgs);
            }

        }
        if (actionQueues.Count > 0)
        {
            for (int i = 0; i < actionQueues.Count; i++)
            {
                System.Action action;
                lock (actionQueues)
                {
                    action = actionQueues.Dequeue();
                }
                // Invoked outside the lock, so an action may queue further actions without
                // blocking.
                action.Invoke();
            }
        }

        if (actionDelayList.Count > 0)
        {
            for (int i = 0; i < actionDelayList.Count; i++)
            {
                var invokeAbleEvent = actionDelayList[i];
                // For example, a 0.5 second delay at 0.016 seconds per frame fires on the 32nd
                // Update.
                invokeAbleEvent.delay -= Time.deltaTime;
                if (invokeAbleEvent.delay <= 0)
                {
                    FireEvent(invokeAbleEvent.EventName, invokeAbleEvent.eventArgs);
                    actionDelayList.Remove(invokeAbleEvent);
                }
            }
        }

    }

    /// <summary>
    /// Creates the event on first registration; FireEvent for a name nobody registered does
    /// nothing.
    /// </summary>
    public static void RegisterEvent(string e, UnityAction<CustomEventArgs> action)
    {
        Debug.Log(action == null);
        if (!eventDictionary.ContainsKey(e))
        {
            eventDictionary.Add(e, new CustomEvent());
        }
        eventDictionary[e].AddListener(action);
        eventDictionary[e].runtimeListeners.Add(action);
    }
    public static void RemoveEvent(string e, UnityAction<CustomEventArgs> action)
    {
        if (eventDictionary.ContainsKey(e))
        {
            eventDictionary[e].RemoveListener(action);
            // The entry is dropped once no persistent or runtime listeners remain. Firing that
            // name afterwards does nothing until someone registers again.
            eventDictionary[e].runtimeListeners.Remove(action);
            //移除没有引用的事件
            if (eventDictionary[e].GetPersistentEventCount() == 0 && eventDictionary[e].runtimeListeners.Count == 0)
            {
                eventDictionary.Remove(e);
            }
        }
    }

    /// <summary>
    /// 调用事件
    /// </summary>
    /// <param name="e">事件名称</param>
    /// <param name="args">参数</param>
    public static void FireEvent(string e, CustomEventArgs args = null)
    {
        if (eventDictionary.ContainsKey(e))
        {
            eventDictionary[e].Invoke(args);
        }
    }

    /// <summary>
    /// 异步调用事件
    /// </summary>
    /// <param name="e">事件名称</param>
    /// <param name="args">参数</param>
    public static void FireAsyncEvent(string e, CustomEventArgs args = null)
    {
        // Nothing is queued for a name that has no listeners at this moment, and FireEvent checks
        // again when the queue is drained.
        if (eventDictionary.ContainsKey(e))
        {
            invokeAbleEvents.Enqueue(new InvokeAbleEvent() { EventName = e, eventArgs = args });
        }
    }

    /// <summary>
    /// 异步调用事件加延时
    /// </summary>
    /// <param name="e">事件名称</param>
    /// <param name="delay">延时时间</param>
    /// <param name="args">参数</param>
    public static void FireAsyncEventDelay(string e, float delay, CustomEventArgs args = null)
    {
        if (eventDictionary.ContainsKey(e))
        {
            actionDelayList.Add(new InvokeAbleEvent() { EventName = e, eventArgs = args, delay = delay });
        }
    }

}
