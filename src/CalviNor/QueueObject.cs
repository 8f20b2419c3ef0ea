/*
 * Base for items run one at a time by QueueSystem, which calls QueueStart and then polls Status
 * until it reads Completed.
 */
using UnityEngine;

namespace CalviNor
{
    public abstract class QueueObject : MonoBehaviour
    {
        protected QueueStatus status;
        public QueueStatus Status
        {
            get
            {
                return status;
            }
        }
        public abstract void QueueStart();
        public abstract void QueueCompleted();
    }
}
