using System;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// What the device keeps across runs, saved in PlayerPrefs as JSON.
    /// </summary>
    [Serializable]
    public class LocalStorage
    {
        private const string PREFS_KEY = "LocalStorage";
        private static LocalStorage s_instance;

        /// <summary>
        /// The device token the account is logged in with.
        /// </summary>
        public string m_accessToken;

        public static LocalStorage Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = JsonUtility.FromJson<LocalStorage>(PlayerPrefs.GetString(PREFS_KEY, "{}"));
                return s_instance;
            }
        }

        public void Save()
        {
            PlayerPrefs.SetString(PREFS_KEY, JsonUtility.ToJson(this));
            PlayerPrefs.Save();
        }
    }
}
