/*
 * Runs QueueObject items one after another from a FIFO queue and tracks whether it is Waiting or
 * Executing. NextQueue dequeues an item and calls its QueueStart. Update then polls the item until
 * it reports Completed, or ends the item's turn if a 0.5 s check finds it null or inactive, and
 * then moves to the next item. The static methods forward to one instance that is kept across
 * scene loads; duplicate instances destroy their GameObject in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalviNor {
    public class QueueSystem: SceneInstance<QueueSystem>
    {
        private QueueObject currentQueue;
        private Queue<QueueObject> queues = new Queue<QueueObject>();
        private QueueStatus queueSystemStatus;
        private static QueueSystem instance;

        /// <summary>
        /// Not a give-up limit. Every 0.5 s the item is only dropped if it is null or inactive;
        /// otherwise the wait starts over.
        /// </summary>
        private const float timeOut = 0.5f;

        private float waitingTime;
        private bool isListen;

        private void Awake()
        {
            if (instance == null) {
                instance = this;
                DontDestroyOnLoad(this);
            }
            else if (instance != this)
            {
                Destroy(gameObject);
            }
        }

        #region Public Method

        public static void ExecuteQueues() {
            instance.StartExecuteQueues();
        }

        public static void AddWaitingQueue(QueueObject queue) {
            instance.AddQueue(queue);
        }

        public static void AddQueueWithExecution(QueueObject queue) {
            instance.AddQueueAndExecute(queue);
        }

        public static bool ExistenceInQueue(Type t) {
            return instance.CheckExistenceInQueue(t);
        }

        #endregion

        #region  Method

        private void StartExecuteQueues() 
        {
            // Prevents a second call during a run from starting a second item alongside the
            // current one.
            if(queueSystemStatus == QueueStatus.Executing)
                return;

            queueSystemStatus = QueueStatus.Executing;
            NextQueue();            
        }

        private void AddQueue(QueueObject queue) 
        {
            // Items are only accepted while the system is Waiting. During a run this one is
            // dropped with a warning, whereas AddQueueAndExecute enqueues in any state.
            if(queueSystemStatus != QueueStatus.Waiting)
                Debug.LogWarning("ATTENTION: AddQueue - Only valid for queue system waiting");
            else 
                queues.Enqueue(queue);
        }

        private void AddQueueAndExecute(QueueObject queue) 
        {
            queues.Enqueue(queue);

            if(queueSystemStatus != QueueStatus.Executing)
                StartExecuteQueues();
        }

        private void ClearQueue() 
        {
            queues.Clear();
        }

        private void NextQueue() 
        {
            if(queues.Count > 0)
            {
                currentQueue = queues.Dequeue();
                try
                {
                    currentQueue.QueueStart();
                    // Polling starts only after QueueStart returns, so an item that completes
                    // inside QueueStart is picked up on the next Update.
                    StartListen();
                }
                catch(Exception e)
                {
                    Debug.LogError(e.Message);
                    // If an item throws on start, it is marked completed and the queue moves on.
                    currentQueue.QueueCompleted();
                    OnQueueCompleted();
                }
            }
        }

        private void StartListen() 
        {
            waitingTime = 0f;
            isListen = true;
        }

        private void Update() 
        {
            if(isListen)
            {
                if(currentQueue.Status == QueueStatus.Completed)
                    OnQueueCompleted();
                else 
                {
                    waitingTime += Time.deltaTime;
                    if(waitingTime >= timeOut)
                    {
                        // Unity's == reports a destroyed object as null, so a destroyed or
                        // deactivated item ends its turn.
                        if(currentQueue == null || !currentQueue.gameObject.activeSelf)
                        {
                            OnQueueCompleted();
                        }
                        else 
                        {
                            waitingTime = 0f;
                        }
                    }
                }
            }
        }

        private void OnQueueCompleted() 
        {
            Debug.Log("Single queue completed");
            isListen = false;
            // When the queue is empty the system returns to Waiting and clears currentQueue, so
            // AddQueue accepts items again and ExistenceInQueue stops matching the finished item.
            if(queues.Count > 0)
            {
                NextQueue();
            }
            else 
            {
                queueSystemStatus = QueueStatus.Waiting;
                currentQueue = null;
                Debug.Log("Queues all completed");
            }
        }

        protected bool CheckExistenceInQueue(Type t)
        {
            // Matches the exact runtime type only, so subclasses of t don't count.
            if(currentQueue != null &&  currentQueue.GetType() == t)
            {
                return true;
            }
            foreach(var queue in queues)
            {
                if(queue.GetType() == t)
                    return true;
            }
            return false;
        }

        #endregion
    }
}
