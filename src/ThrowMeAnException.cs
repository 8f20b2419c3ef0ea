using UnityEngine;

/// <summary>
/// Throws an exception whenever CrashForMe is called, for example from a button.
/// </summary>
public class ThrowMeAnException : MonoBehaviour
{
    public void CrashForMe()
    {
        throw new System.Exception("Button press exception");
    }
}
