// Stand-in for Firebase Analytics, a Google service that is not rebuilt: every call is written to
// the Unity log and nothing is sent.
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        readonly string m_text;
        public Parameter(string parameterName, string parameterValue) { m_text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, double parameterValue) { m_text = parameterName + "=" + parameterValue; }
        public Parameter(string parameterName, long parameterValue) { m_text = parameterName + "=" + parameterValue; }
        public override string ToString() { return m_text; }
    }

    public static class FirebaseAnalytics
    {
        public static void SetUserId(string userId) { Debug.Log("Firebase.Analytics user id: " + userId); }
        public static void SetUserProperty(string name, string property) { Debug.Log("Firebase.Analytics user property " + name + ": " + property); }
        /// <summary>
        /// The screen class is ignored here, while the real Firebase SDK records it along with the
        /// screen name.
        /// </summary>
        public static void SetCurrentScreen(string screenName, string screenClass) { Debug.Log("Firebase.Analytics screen: " + screenName); }
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log("Firebase.Analytics event " + name + " " + string.Join(", ", (object[])parameters));
        }
    }
}
