// The start: it does the engine's part and no more. It creates the managers, sends each its Awake, then each its
// Start, found by name as the engine finds them.
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Boot();
        Debug.Log("Started; today's reward slot: " + PluginMgr.Instance.GetTodayRewardIdx());
    }

    public static PluginMgr Boot()
    {
        MonoBehaviour[] managers = { new DataMgr(), new PluginMgr() };
        foreach (string message in new[] { "Awake", "Start" })
        {
            foreach (MonoBehaviour manager in managers)
            {
                manager.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(manager, null);
            }
        }
        return PluginMgr.Instance;
    }
}
