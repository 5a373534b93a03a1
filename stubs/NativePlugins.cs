// Stand-in for the device's notification service, which keeps the scheduled notifications in a list, and a small
// working replacement of the cloud key-value store, kept in memory (the native plug-in's services).
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable CS0067 // changes made by other devices, which are not here
namespace VoxelBusters.NativePlugins
{
    public static class NPBinding
    {
        public static NotificationService NotificationService { get; internal set; } = new NotificationService();
        public static CloudServices CloudServices { get; internal set; } = new CloudServices();
    }

    public enum eNotificationRepeatInterval
    {
        NONE
    }

    public class CrossPlatformNotification
    {
        public class iOSSpecificProperties
        {
            public bool HasAction { get; set; }
            public string AlertAction { get; set; }
        }

        public class AndroidSpecificProperties
        {
            public string ContentTitle { get; set; }
            public string TickerText { get; set; }
        }

        public string AlertBody { get; set; }
        public DateTime FireDate { get; set; }
        public eNotificationRepeatInterval RepeatInterval { get; set; }
        public IDictionary UserInfo { get; set; }
        public iOSSpecificProperties iOSProperties { get; set; }
        public AndroidSpecificProperties AndroidProperties { get; set; }
    }

    public class NotificationService
    {
        internal readonly List<CrossPlatformNotification> scheduled = new List<CrossPlatformNotification>();

        public void ScheduleLocalNotification(CrossPlatformNotification notification) => scheduled.Add(notification);

        public void CancelAllLocalNotification() => scheduled.Clear();

        /// <summary>
        /// Clears the notifications already delivered, those whose fire date has passed.
        /// </summary>
        public void ClearNotifications() => scheduled.RemoveAll(notification => notification.FireDate <= DateTime.Now);
    }

    public enum eCloudDataStoreValueChangeReason
    {
        SERVER,
        INITIAL,
        QUOTA_VIOLATION,
        USER_CHANGE
    }

    public class CloudServices
    {
        public static event Action<bool> KeyValueStoreDidInitialiseEvent;
        public static event Action<bool> KeyValueStoreDidSynchroniseEvent;
        public static event Action<eCloudDataStoreValueChangeReason, string[]> KeyValueStoreDidChangeExternallyEvent;

        private readonly Dictionary<string, object> _store = new Dictionary<string, object>();

        public void Initialise() => KeyValueStoreDidInitialiseEvent?.Invoke(true);

        public void Synchronise() => KeyValueStoreDidSynchroniseEvent?.Invoke(true);

        /// <summary>
        /// A key never set reads 0.
        /// </summary>
        public long GetLong(string key) => _store.TryGetValue(key, out object value) ? (long)value : 0;

        public void SetLong(string key, long value) => _store[key] = value;

        /// <summary>
        /// A key never set reads null.
        /// </summary>
        public IList GetList(string key) => _store.TryGetValue(key, out object value) ? (IList)value : null;

        /// <summary>
        /// Stores a copy, as the store keeps what was sent, not the caller's list.
        /// </summary>
        public void SetList(string key, IList value) => _store[key] = new ArrayList(value);
    }
}
