/*
 * Drives the game clock from Unity's Update. Frame time is summed into 0.2 s ticks: every fifth
 * tick raises the per-second event, every third second raises the low-frequency event, and the
 * game autosaves about every 30 s. The per-second handler advances the static gameTime,
 * deltaServerTime and GameSave.OfflineTime. Once a server time reply has arrived, that handler
 * also runs ServerTimeEventExecution, which checks for a new day and works out how long the player
 * was away. Server time is asked for through a ParseAgent cloud function, and Encryption can also
 * report it; both paths go through OnServerTimeUpdate.
 */
using System;
using CalviNor;
using UnityEngine;

namespace CalviNor
{
    public class InGameTimer : SceneInstance<InGameTimer>
    {
        public const float TimerUpdateFrequency = 1;
        public const float LowTimerUpdateFrequency = 3;

        /// <summary>
        /// Length of one tick in seconds. UpdateTime raises ReactionTimeUpdate once per tick and
        /// counts five ticks as one second.
        /// </summary>
        public const float ReactionTime = 0.2f;

        [SerializeField]
        protected bool ignoreTimescale;
        
        
        /// <summary>
        /// -1 means no server time has arrived yet or the last request failed. It is static, so it
        /// outlives the instance.
        /// </summary>
        protected static int serverTime = -1;
        protected static int gameTime = 0;

        protected bool isServerTimeUpdated;
        /// <summary>
        /// Static and -1 until Start first reads GameSave.OfflineTime, so a later instance in the
        /// same run doesn't read it again. It holds the seconds counted after the last sync of the
        /// previous session, and the offline calculation sets it back to 0.
        /// </summary>
        protected static int lastOfflineTime = -1;
        protected int lastActiveTime = -1;
        public static int CurrentSystemTime
        {
            // Whole seconds since the Unix epoch by the device's UTC clock, truncated to int.
            get => (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        }
        public static int ServerTime
        {
            get => serverTime;
        }
        private static DateTime realServerTime;
        private static DateTime LocalStartupTime;
        private static int deltaServerTime = 0;
        private static bool getServerTimeSucceed;

        public static DateTime RealTime
        {
            // After a successful request this is the server's date plus the seconds counted since
            // the reply, because OnServerTimeUpdate resets deltaServerTime. Otherwise it is the
            // local startup time plus gameTime.
            get
            {
                if (getServerTimeSucceed)
                {
                    return realServerTime.AddSeconds(deltaServerTime);
                }
                else
                    return LocalStartupTime.AddSeconds(gameTime);
            }
        }

        public static int GameTime
        {
            get => gameTime;
        }
        /// <summary>
        /// Only used when ignoreTimescale is set, to measure real time between frames.
        /// </summary>
        private float lastRealTime;
        /// <summary>
        /// Start of the next tick. It moves in fixed 0.2 s steps, so ticks don't drift with the
        /// frame rate.
        /// </summary>
        private float lastUpdateTime;
        private float lastAutoSave;
        private const float AutoSaveFrequency = 30;
        private float timeCount;
        
        private int updateCount;
        private int secondCount;
        private int serverTimeUpdateCount;
        protected bool isVerifingServerTime = false;
        protected bool isOfflineVerify = false;

        public static event TimeUpdateVoid TimeUpdateEvent;
        public static event TimeUpdateVoid TimeLowUpdateEvent;
        public static event TimeUpdateVoid ReactionTimeUpdate;
        public static event TimeUpdate OnCounterUpdate;
        public static event NewDay OnNewDay;
        public static event ServerTimeUpdate OnServerTimeUpdated; 

        protected void Awake()
        {
            instance = this;

            LocalStartupTime = DateTime.UtcNow;
        }


        protected void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            lastRealTime = Time.realtimeSinceStartup;
            lastUpdateTime = lastRealTime;
            // timeCount and lastUpdateTime start equal, so the first tick fires after 0.2 s of
            // summed delta.
            timeCount = lastRealTime;

            if (lastOfflineTime == -1)
            {
                lastOfflineTime = GameSave.OfflineTime;
                GameSave.OfflineTime = 0;
            }

            // Makes the first server reply of this run also compute the offline duration.
            isOfflineVerify = true;
            VerifyServerTime();
        }

        protected void OnEnable()
        {
            TimeUpdateEvent += UpdatePerSecond;
            TimeLowUpdateEvent += UpdateInLowFrequency;
            // Server time reported by Encryption goes to the same handler as the cloud-function
            // reply.
            Encryption.Instance.OnServerTimeRequested += OnServerTimeUpdate;
        }

        protected void OnDisable()
        {
            TimeUpdateEvent -= UpdatePerSecond;
            TimeLowUpdateEvent -= UpdateInLowFrequency;
            Encryption.Instance.OnServerTimeRequested -= OnServerTimeUpdate;
        }

        protected void Update()
        {
            var deltaTime = Time.deltaTime;
            if (ignoreTimescale)
            {
                // Measures unscaled real time between frames, so a changed or zero Time.timeScale
                // doesn't slow the clock.
                deltaTime = Time.realtimeSinceStartup - lastRealTime;
                lastRealTime = Time.realtimeSinceStartup;
            }
            UpdateTime(deltaTime);
        }
        
        #region Update Time
        protected virtual void UpdateTime(float deltaTime)
        {
            OnCounterUpdate?.Invoke(deltaTime);

            timeCount += deltaTime;
            // At most one tick per frame. A 1 s frame leaves timeCount ahead of lastUpdateTime,
            // and that backlog drains one tick on each following frame.
            if (timeCount >= lastUpdateTime + ReactionTime)
            {
                ReactionTimeUpdate?.Invoke();

                updateCount++;
                if (updateCount >= 5)
                {
                    TimeUpdateEvent?.Invoke();
                    updateCount = 0;

                    secondCount++;
                    if (secondCount >= LowTimerUpdateFrequency)
                    {
                        TimeLowUpdateEvent?.Invoke();
                        secondCount = 0;
                    }

                    // lastAutoSave starts at 0, so the first autosave comes once lastUpdateTime
                    // passes 30 s of realtimeSinceStartup.
                    if (lastUpdateTime > lastAutoSave + AutoSaveFrequency)
                    {
                        GameSave.Save();
                        lastAutoSave = lastUpdateTime;
                    }
                }

                lastUpdateTime += ReactionTime;
            }
        }

        protected virtual void UpdatePerSecond()
        {
            lastActiveTime = CurrentSystemTime;

            gameTime++;
            deltaServerTime++;
            GameSave.OfflineTime++;

            // A server reply that arrives between ticks is acted on here, on the next per-second
            // tick, not in the callback itself.
            if (isServerTimeUpdated)
            {
                isServerTimeUpdated = false;
                ServerTimeEventExecution(serverTime);
            }
        }

        protected virtual void UpdateInLowFrequency()
        {
            serverTimeUpdateCount++;
            // Counts low-frequency calls modulo 20. Each call is 3 s apart, so the server is asked
            // again about every 60 s.
            serverTimeUpdateCount = serverTimeUpdateCount % 20;
            if (serverTimeUpdateCount == 0)
            {
                VerifyServerTime();

            }

        }
        #endregion

        #region New Day
        //New Day
        private void NewDayReset(DateTime date)
        {
            //Auto Claim Power Core Reward
            GameSave.ResetPowerCoreReward = true;
        }

        #endregion

        #region Verify Server Time
        public virtual void VerifyServerTime()
        {
            // The flag blocks overlapping requests. It is cleared only in OnServerTimeUpdate,
            // which both branches of onServerDateDone call.
            if (!isVerifingServerTime)
            {
                isVerifingServerTime = true;
                ParseAgent.Instance.callCloudFunction<string>("getServerTime", new System.Collections.Generic.Dictionary<string, object>(), onServerDateDone);
            }
        }

        protected virtual void OnServerTimeUpdate(int currentTime)
        {
            serverTime = currentTime;
            isVerifingServerTime = false;
            isServerTimeUpdated = true;
            deltaServerTime = 0;
        }

        protected virtual void ServerTimeEventExecution(int currentTime)
        {
            Debug.Log("Game Server Time: " + currentTime);
            // Falls back to the device clock when the request failed and currentTime is -1.
            GameSave.LastSystemGameTime = currentTime != -1 ? currentTime : CurrentSystemTime;
            Debug.Log("Game Server Time: " + GameSave.LastSystemGameTime);
            // On -1 nothing else happens. OfflineTime keeps counting and isOfflineVerify stays
            // set, so the next valid reply does the offline calculation.
            if (currentTime != -1)
            {
                // Must run before LastEffectiveServerGameTime is overwritten below, because
                // VerifyNewDay compares against the previous value.
                VerifyNewDay(currentTime);

                if (isOfflineVerify)
                {
                    isOfflineVerify = false;
                    var lastServerGameTime = GameSave.LastEffectiveServerGameTime;
                    if (lastServerGameTime != -1)
                    {
                        // Example: with currentTime 10000, this session's OfflineTime 20, last
                        // synced server time 5000 and lastOfflineTime 100, the result is 10000 -
                        // 20 - (5000 + 100) = 4880 seconds away.
                        var totalOfflineTime = currentTime -  GameSave.OfflineTime - (lastServerGameTime + lastOfflineTime);
                        lastOfflineTime = 0;
                        Debug.Log("Offline Duration: " + totalOfflineTime);
                        // The reward needs at least 1800 s away and is withheld during the
                        // tutorial. The cooldown and revive steps below run for any duration.
                        if (totalOfflineTime >= GameSetting.OfflineClaimTimeRequest && !TutorialController.IsTutorial)
                        {
                            GameSave.OfflineBonus = DataCenter.Instance.CalculateOfflineBonus(totalOfflineTime);
                            MainUIController.Instance.ShowOfflineCollectButton();
                        }
                        
                        ActiveEffectController.Instance.OfflineCoolDown(totalOfflineTime);

                        ActionController.Instance.OfflineRevive(totalOfflineTime);
                    }
                }
                else
                {
                    Debug.Log("Invalid time");
                }
                // Marks this sync as the new baseline and restarts OfflineTime, so the next
                // offline calculation counts from here.
                GameSave.LastEffectiveServerGameTime = currentTime;
                GameSave.OfflineTime = 0;

                OnServerTimeUpdated?.Invoke(currentTime);
            }
        }

        #endregion
        #region Application Quit

        protected void OnApplicationPause(bool isPause)
        {
            // On resume, the time away is measured with a fresh server request. On pause, progress
            // is saved first.
            if (!isPause)
            {
                isOfflineVerify = true;
                VerifyServerTime();
            }
            if (isPause)
            {
                GameSave.Save();
            }

        }
        protected void OnApplicationQuit()
        {
            GameSave.Save();
        }

        protected void VerifyNewDay(int serverTime)
        {
            var currentServerDate = Tools.UnixTimeStampToDateTime(serverTime);
            var previousServerDate = Tools.UnixTimeStampToDateTime(GameSave.LastEffectiveServerGameTime);

            // The reset point is midnight after the previous sync's date. For example, a sync at
            // 23:50 on day D and one at 00:05 on day D+1 count as a new day.
            var dateToResetDaily = new DateTime(previousServerDate.Year, previousServerDate.Month, previousServerDate.Day).AddDays(1);
            Debug.Log("[InGameTimer]: Reward Day - " + dateToResetDaily);
            if (currentServerDate >= dateToResetDaily)
            {
                Debug.Log("[InGameTimer]: New Day - " + currentServerDate);
                NewDayReset(currentServerDate);
                OnNewDay?.Invoke(currentServerDate);
            }
        }

        #endregion
        #region Callback

        /// <summary>
        /// Static events outlive the instance, so destroying it drops every subscriber of the four
        /// tick events. OnNewDay and OnServerTimeUpdated keep theirs.
        /// </summary>
        private void ClearEvent()
        {
            Debug.Log("Clear Event");
            TimeUpdateEvent = null;
            TimeLowUpdateEvent = null;
            ReactionTimeUpdate = null;
            OnCounterUpdate = null;
        }
        protected void OnDestroy()
        {
            ClearEvent();
        }

        #endregion


        /// <summary>
        /// This method will be called after getting server time from the server.
        /// </summary>
        private void onServerDateDone(PFCode _result, Parse.ParseException.ErrorCode _parseErrorCode, string _msg, string _date)
        {

            if (_result == PFCode.Success)
            {
                getServerTimeSucceed = true;
                // Convert.ToDateTime parses with the current culture, and ToUniversalTime treats a
                // result with no kind as local time.
                var serverDate = Convert.ToDateTime(_date);
                realServerTime = serverDate.ToUniversalTime();
                // Measured from the epoch in UTC, as realServerTime is.
                serverTime = (int)(realServerTime - new DateTime(1970, 1, 1)).TotalSeconds;

                Debug.Log("Server Time -> " + serverDate + " || " + serverTime);
                OnServerTimeUpdate(serverTime);
            }
            else
            {
                getServerTimeSucceed = false;
                // On failure OnServerTimeUpdate(-1) still sets isServerTimeUpdated, so the next
                // per-second tick runs ServerTimeEventExecution with -1.
                realServerTime = LocalStartupTime.AddSeconds(gameTime);
                Debug.Log("Local Time -> " + realServerTime + "");
                OnServerTimeUpdate(-1);
            }
        }
    }
}
