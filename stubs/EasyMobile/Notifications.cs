// Stand-in for EasyMobile's Notifications module (local notifications). The scheduled requests are kept in memory;
// a request whose date (wall clock, as the game sets it) has passed counts as delivered and is no longer pending.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    public class NotificationContent
    {
        public string title;
        public string body;
        public Dictionary<string, object> userInfo = new Dictionary<string, object>();
    }

    public class NotificationRequest
    {
        public string id { get; private set; }
        public NotificationContent content { get; private set; }
        public DateTime nextTriggerDate { get; private set; }

        internal NotificationRequest(string p_id, NotificationContent p_content, DateTime p_date)
        {
            id = p_id;
            content = p_content;
            nextTriggerDate = p_date;
        }
    }

    public static class Notifications
    {
        static readonly List<NotificationRequest> s_requests = new List<NotificationRequest>();
        static int s_nextId;
        static bool s_initialized;

        static Notifications()
        {
            EngineLoop.OnReset += () =>
            {
                s_requests.Clear();
                s_nextId = 0;
                s_initialized = false;
            };
        }

        /// <summary>
        /// This stub only marks the module ready, unlike EasyMobile, whose Init also sets up the
        /// native notification service.
        /// </summary>
        public static void Init()
        {
            s_initialized = true;
        }

        public static string ScheduleLocalNotification(DateTime p_triggerDate, NotificationContent p_content)
        {
            if (!s_initialized)
            {
                Debug.Log("[Notifications] couldn't schedule: the module is not initialized");
                return null;
            }
            string id = "local-" + (++s_nextId);
            s_requests.Add(new NotificationRequest(id, p_content, p_triggerDate));
            Debug.Log("[Notifications] scheduled " + id + " at " + p_triggerDate.ToString("yyyy-MM-dd HH:mm") + ": " + p_content.title);
            return id;
        }

        public static void GetPendingLocalNotifications(Action<NotificationRequest[]> p_callback)
        {
            s_requests.RemoveAll(r => r.nextTriggerDate <= DateTime.Now);
            NotificationRequest[] pending = s_requests.ToArray();
            NextFrame.Add(() => p_callback(pending));
        }

        public static void CancelPendingLocalNotification(string p_id)
        {
            s_requests.RemoveAll(r => r.id == p_id);
        }
    }
}
