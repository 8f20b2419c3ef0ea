/*
 * Schedules local notifications whenever the app pauses or quits, and clears them on start and on
 * resume. Scheduling runs only while GameSave.NotificationOn is set. It covers a holiday offer,
 * repeated offline-gold reminders, hero recovery, the daily reward and the next free upgrade.
 * Server time comes from InGameTimer events and is cached for the daily-reward calculation. Every
 * notification goes through ScheduleNotification, which moves targets that fall before noon to
 * 12:00 that day.
 */
using UnityEngine;

public class LocalNotificationScheduler : MonoBehaviour
{
    /// <summary>
    /// Stays 0 until the first server-time event arrives.
    /// </summary>
    int cachedServerTime = 0;

    const int restHour = 12;
    
    void Start()
    {
        NotificationManager.Instance.ClearNotification(false);
    }

    void OnEnable()
    {
        CalviNor.InGameTimer.OnServerTimeUpdated += OnServerTimeUpdated;
    }

    void OnDisable()
    {
        CalviNor.InGameTimer.OnServerTimeUpdated -= OnServerTimeUpdated;
    }

    void OnServerTimeUpdated(int currentTime)
    {
        cachedServerTime = currentTime;
        // When a valid server time is below the stored FreeUpgradeTime, the stored time is reset
        // to -1.
        if (currentTime != -1 && currentTime < GameSave.FreeUpgradeTime)
        {
            GameSave.FreeUpgradeTime = -1;
        }
    }

    /// <summary>
    /// Clears first so that repeated pauses do not stack duplicate notifications.
    /// </summary>
    void OnApplicationQuit()
    {
        try
        {
            NotificationManager.Instance.ClearNotification(false);
            if (GameSave.NotificationOn)
            {
                AddLocalNotification();
                SetRecoveredHeroNotifications();

                // Set Notification for next free upgrade reset
                int cachedCurrentServerTime = CalviNor.InGameTimer.ServerTime;
                // A free upgrade still to come is scheduled again on every pause, as each resume
                // clears the notifications.
                int freeUpgradeTime = cachedCurrentServerTime != -1 && GameSave.FreeUpgradeTime > cachedCurrentServerTime ? GameSave.FreeUpgradeTime - cachedCurrentServerTime : -1;
                // Rolls at most once per FreeUpgradeResetInterval, because the reset time is
                // stored here.
                if (cachedCurrentServerTime != -1 && cachedCurrentServerTime - GameSave.LastFreeUpgradeResetTime >= GameSetting.FreeUpgradeResetInterval)
                {
                    GameSave.LastFreeUpgradeResetTime = cachedCurrentServerTime;
                    // The returned value replaces the remaining time; -1 means no notification is
                    // scheduled.
                    freeUpgradeTime = DataCenter.Instance.TryGetFreeUpgradeTime();
                }
                if (freeUpgradeTime != -1)
                {
                    ScheduleNotification(string.Empty,
                        string.Format( Evmevan.Language.Get("txt_free_reward_upgrade", "Game"),
                        Evmevan.Language.Get("txt_artifact_upgrade"), Mathf.RoundToInt(GameSetting.FreeUpgradeDuration / 60f)), 
                        freeUpgradeTime);
                }
            }
            else
            {
                Debug.Log("notifications off");
            }
        }
        catch (System.Exception)    // When game quit, some object would be destroyed before notification deployment
        {
            // Any exception from the scheduling above ends up here, so a failure partway through
            // can leave only some notifications scheduled.
            Debug.Log("Notifications: Requried object may destroy when call!");
        }
    }
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            // Pausing runs the same scheduling as quitting.
            OnApplicationQuit();
        }
        else
        {
            NotificationManager.Instance.ClearNotification(false);
        }
    }

    string CalculateOBLocalNotification(int duration)
    {
        return SystemExtensions.ToDecimalDisplay(DataCenter.Instance.CalculateOfflineBonus(duration));
    }

    /// <summary>
    /// Example: if now plus the delay lands at 08:40:15, the hour 8 is before 12, so the offset is
    /// 4 and the target becomes 12:00:00 that same day. Targets at noon or later are kept
    /// unchanged.
    /// </summary>
    void ScheduleNotification(string title, string message, int timeInSeconds)
    {
        var date = System.DateTime.Now.AddSeconds(timeInSeconds);
        if (WillBeRestHours(timeInSeconds))
        {
            int offsetTime = restHour - date.Hour;
            date = date.AddHours(offsetTime);
            date = date.AddMinutes(-date.Minute);
            date = date.AddSeconds(-date.Second);
        }
        
        NotificationManager.Instance.CreateNotification(
            title,
            message,
            date,
            "default",
            0
            );
    }

    void SetRecoveredHeroNotifications()
    {
        // Heroes are indexed from 1 to NormalHeroCount, and each dead time is used directly as the
        // delay in seconds.
        for (int i = 1; i <= GameSetting.NormalHeroCount; i++)
        {
            if (GameSave.GetHeroDeadTime(i) > 0)
            {
                ScheduleNotification(string.Empty,
                    string.Format(Evmevan.Language.Get("txt_local_notification_recovered", "Game"),
                    Evmevan.Language.Get(DataCenter.HeroDataDic[i].Name)),
                    (int)GameSave.GetHeroDeadTime(i));
            }
        }
    }

    bool WillBeRestHours(int timeInSeconds)
    {
        // Any target hour from 0 to 11 counts as rest hours.
        int hour = System.DateTime.Now.AddSeconds(timeInSeconds).Hour;
        if (hour < restHour)
            return true;
        return false;
    }

    void AddLocalNotification()
    {
        //Limited time offer
        if (PluginWrapper.Instance.HolidayActive)
        {
            string title, message;
            title = Evmevan.Language.Get("txt_half_price_title", "Game");
            message = Evmevan.Language.Get("txt_half_price_desc", "Game");
            // 900 seconds is 15 minutes.
            ScheduleNotification(title, message, 900);
        }

        string sTitle = Evmevan.Language.Get("txt_collect_gold", "Game");
        string sMessage = Evmevan.Language.Get("txt_offline_gold_notification_description", "Game");

        // The offline-gold reminders come after 45 minutes, 4 hours, 24 hours and 48 hours.
        ScheduleNotification(sTitle, sMessage, 2700);
        ScheduleNotification(sTitle, sMessage, 14400);
        ScheduleNotification(sTitle, sMessage, 86400);
        ScheduleNotification(sTitle, sMessage, 172800);

        // Daily Reward Notification set as 72,000 seconds from last Login Reward collection
        int timeRemaining = GameSave.LastDailyRewardCollectTime + 72000 - cachedServerTime;
        // 72000 s is 20 hours. Example: collected at 1000 with server time 50000 gives 1000 +
        // 72000 - 50000 = 23000 s. cachedServerTime is 0 until the first server update, and no
        // daily reward notification is set before it.
        if (cachedServerTime > 0 && timeRemaining > 0)
        {
            ScheduleNotification(
                Evmevan.Language.Get("txt_daily_bonus_title", "Game"),
                Evmevan.Language.Get("txt_daily_bonus_local_notif", "Game"),
                timeRemaining);
        }
    }
}
