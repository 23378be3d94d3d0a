/*
 * Stores notification entries in an asset and exposes them read-only by index and count; each
 * entry carries texts, a time mode and a repeat period.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalPushNotificationSettings", menuName = "Pushes/LocalPushNotificationSettings")]
public class PushNotificationSettings : ScriptableObject
{
    [SerializeField] private Notification[] m_notifications;

    public Notification this[int index] => m_notifications[index];
    public int Length => m_notifications.Length;

    [Serializable]
    public class Notification
    {
        public string[] texts;
        /// <summary>
        /// Selects how hours and minutes below are read, per the enum's Interval and AtTime values.
        /// </summary>
        public TimeType timeType;
        public int hours;
        public int minutes;

        public RepeatType repeatInterval;

        public enum TimeType
        {
            Interval,
            AtTime
        }

        public enum RepeatType
        {
            None,
            Day,
            Week,
            Month
        }
    }
}
