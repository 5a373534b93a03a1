using UnityEngine;

/// <summary>
/// One object of T for the whole game; the engine sends Awake before Start, so Instance is set by then.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T mInstance;

    public static T Instance
    {
        get { return mInstance; }
    }

    protected virtual void Awake()
    {
        mInstance = this as T;
    }
}
