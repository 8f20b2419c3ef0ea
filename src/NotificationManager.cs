/*
 * Wraps a native plugin agent as a scene-persistent singleton so game code can schedule and clear
 * local notifications, open a share dialog and show toasts. Start prepares the plugin once, and
 * every other public method then forwards its arguments to PluginAgent.Instance.
 */
using UnityEngine;
using System;
public class NotificationManager : MonoBehaviour
{
    private const string ACTION_KEY = "Thor";
    private const string ACTION_ID = "Thor";
    static NotificationManager instance;

    public static NotificationManager Instance { get { return instance; } }

    void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its whole game object,
        // so only one manager stays alive.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    void Start()
    {
        // createInstanceIfNeed runs before the other calls, so that PluginAgent.Instance exists
        // when they use it.
        PluginAgent.createInstanceIfNeed();
        PluginAgent.Instance.clearNotification(false);
        PluginAgent.Instance.registerNotification(false);
        PluginAgent.Instance.setLogEnable(false);
    }

    public bool HasNotification(string key)
    {
        return PluginAgent.Instance.hasNotificationAction(key);
    }

    public void Share(string _title, string _body)
    {
        // The dialog's third argument is the localized "txt_share" text from the "Game" table.
        PluginAgent.Instance.callShareDialog(_title, _body, Evmevan.Language.Get("txt_share","Game"));
    }

    public void Toast(string _msg)
    {
        PluginAgent.Instance.callToast(_msg);
    }

    public void CreateNotification(string _title, string _body,DateTime _dateTime,string _actionKey = "default",int _actionId = 0)
    {
        Debug.Log("Notification at " + _dateTime + " -> " + _title + ":" + _body);
        // Every scheduled notification uses the icon name "icon"; the log line above prints its
        // time and text first.
        PluginAgent.Instance.setNotification(_title, _body, _dateTime,_actionKey, _actionId, "icon");
    }

    public void ClearNotification(bool _remote = false)
    {
        PluginAgent.Instance.clearNotification(_remote);
    }

    void OnApplicationPause(bool _pause)
    {
    }
}
