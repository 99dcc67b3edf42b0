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
        /// The mech a new device starts with.
        /// </summary>
        public const int DEF_VEHICLE = 1;

        /// <summary>
        /// The device token the account is logged in with.
        /// </summary>
        public string m_accessToken;
        /// <summary>
        /// The mech shown in the hangar and taken to battle.
        /// </summary>
        public int m_selectedMech = DEF_VEHICLE;
        /// <summary>
        /// The hat and parachute worn (custom item ids); 0 for none.
        /// </summary>
        public int m_hatId;
        public int m_parachuteId;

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
