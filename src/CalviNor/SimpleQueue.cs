/*
 * Wraps one delegate as a queue item: QueueStart marks it executing, calls the delegate
 * synchronously, then marks it completed.
 */
using UnityEngine;
using CalviNor.Extensions;
using CalviNor;

namespace CalviNor
{
    public class SimpleQueue : QueueObject
    {
        public SimpleQueue(MethodVoid action)
        {
            executeActions += action;
        }

        event MethodVoid executeActions;
        public override void QueueStart()
        {
            status = QueueStatus.Executing;

            // If the action is null, the item still moves straight to Completed.
            if (executeActions != null)
                executeActions();

            QueueCompleted();
        }

        public override void QueueCompleted()
        {
            status = QueueStatus.Completed;
        }
    }
}
