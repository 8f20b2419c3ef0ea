/*
 * Invokes serialized UnityEvents by slot: Execute fires slot 0, and ExecuteCallback skips indexes
 * past the array end and null slots.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationCallback : MonoBehaviour
{


    [SerializeField]
    protected UnityEvent[] Callbacks;

    public void Execute()
    {
        ExecuteCallback(0);
    }

    public void ExecuteCallback(int index)
    {
        if ((Callbacks.Length > index) && (Callbacks[index] != null))
        {
            Callbacks[index].Invoke();
        }
    }

}
