/*
 * Routes events, named by string and carrying an untyped object payload, to UnityAction listeners.
 * One EventManager is reached through the static instance property. That property finds a manager
 * in the scene or creates one on a new GameObject, then makes sure its dictionary exists.
 * StartListening and both TriggerEvent overloads go through instance, so the first such call can
 * create the manager.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// A concrete subclass is needed so that UnityEvent&lt;object&gt; can be serialized. Listeners
/// receive the payload as object and must cast it themselves.
/// </summary>
[System.Serializable]
public class ListenEvent : UnityEvent<object>
{

}

public class EventManager : MonoBehaviour
{
    protected Dictionary<string, ListenEvent> eventDictionary;

    private static object thisLock = new object();

    protected static EventManager eventManager;

    public static EventManager instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed manager as missing, so a
            // replacement is found or created and Init runs again.
            if (!eventManager)
            {
                eventManager = FindObjectOfType(typeof(EventManager)) as EventManager;

                if (!eventManager)
                {
                    lock (thisLock)
                    {
                        GameObject go = new GameObject("EventManage");

                        eventManager = go.AddComponent<EventManager>();
                    }
                }

                eventManager.Init();
            }

            return eventManager;
        }
    }

    protected virtual void Init()
    {
        if (eventDictionary == null)
        {
            eventDictionary = new Dictionary<string, ListenEvent>();
        }
    }

    public static void StartListening(string eventName, UnityAction<object> listener)
    {
        ListenEvent thisEvent = null;

        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            // The first listener for a name creates that name's event entry, and later listeners
            // join the same entry.
            thisEvent = new ListenEvent();
            thisEvent.AddListener(listener);
            instance.eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction<object> listener)
    {
        // The field is checked instead of the instance property, so stopping never creates a
        // manager.
        if (eventManager == null)
        {
            return;
        }

        ListenEvent thisEvent = null;

        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName, object message)
    {
        ListenEvent thisEvent = null;

        // Triggering a name that has no entry does nothing.
        if (instance.eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke(message);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        TriggerEvent(eventName, null);
    }
}
