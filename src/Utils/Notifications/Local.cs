// Stand-in for the device's local notifications: a notification is written to the
// log when it is scheduled and when it is removed; nothing is shown.
using UnityEngine;

namespace Utils.Notifications
{
    public static class Local
    {
        private static int s_lastId;

        /// <summary>
        /// Schedules a notification delaySec seconds from now; returns its id.
        /// </summary>
        public static int Send(long delaySec, string title, string body)
        {
            int id = ++s_lastId;
            Debug.Log("Local notification " + id + " in " + delaySec + " s: " + title + " - " + body);
            return id;
        }

        public static void Remove(int id)
        {
            Debug.Log("Local notification " + id + " removed");
        }
    }
}
