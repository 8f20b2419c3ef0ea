using UnityEngine;

/// <summary>
/// Something that is locked or unlocked: setting IsLock shows it with Lock or UnLock.
/// </summary>
public abstract class Locker : MonoBehaviour
{
    private bool isLock = true;

    public bool IsLock
    {
        get { return isLock; }
        set
        {
            isLock = value;
            if (isLock)
            {
                Lock();
            }
            else
            {
                UnLock();
            }
        }
    }

    public abstract void Lock();

    public abstract void UnLock();
}
