/*
 * Keeps client preferences in PlayerPrefs under fixed keys and applies them to quality, audio and
 * camera code, with remotely adjustable defaults read from Unity RemoteSettings. Settings with no
 * direct Unity setter are applied by raising static callbacks that other code subscribes to.
 */
using System;
using MMO.Client.Unity;
using UnityEngine;

namespace Core {
    public class GameSettings : NetSettings {
        public static readonly string PlayerPrefs_Region = "Op2.Region";
        public static readonly string PlayerPrefs_RenderQuality = "Op2.RenderQuality";
        public static readonly string PlayerPrefs_ControlId = "Op2.ControlId";
        public static readonly string PlayerPrefs_Sound = "Op2.Sound";
        public static readonly string PlayerPrefs_AutoAttack = "Op2.AutoAttack";
        public static readonly string PlayerPrefs_MaxDist = "Op2.MaxDist";
        public static readonly string PlayerPrefs_Sens = "Op2.Sens";

        public static Action onChangeMaxDist;
        public static Action onChangeAutoAttack;
        public static Action onChangeCameraSens;

        /// <summary>
        /// Sets the connection defaults inherited from NetSettings.
        /// </summary>
        public GameSettings() {
            this.ApplicationName = "MMO";
            this.ServerAddress = "23:5040";
            this.WorldName = "Start";
        }

        /// <summary>
        /// The stored flag is inverted: 0, also the default, means auto-attack is on.
        /// </summary>
        public static bool AutoAttackEnable {
            get {
                int t = PlayerPrefs.GetInt(PlayerPrefs_AutoAttack, 0);
                return t == 0;
            }
        }

        /// <summary>
        /// Screens 1280 pixels wide or less use the low-device default quality instead.
        /// </summary>
        public static int GetDefaultRenderQuality() {
            int res = RemoteSettings.GetInt("DefaultQuality", 1);
            if (Screen.width <= 1280) {
                res = RemoteSettings.GetInt("DefaultQuality_LowDevices", 2);
            }

            return res;
        }

        /// <summary>
        /// Stored as a 0 to 100 slider mapped onto 16 to 60; e.g. the fallback 30 gives 0.3 and 16
        /// + 13.2 = 29.2.
        /// </summary>
        public static float GetCameraSens() {
            int t = PlayerPrefs.GetInt(PlayerPrefs_Sens, (int) RemoteSettings.GetFloat("DefaultCameraSens", 30));
            float x = (float) t / 100.0f;
            return 16 + 44 * x;
        }

        /// <summary>
        /// A stored choice of 1 gives 130, 2 gives 100, anything else 150.
        /// </summary>
        public static float GetMaxFar() {
            float baseDist = 150;
            int t = PlayerPrefs.GetInt(PlayerPrefs_MaxDist, 0);
            if (t == 1) {
                baseDist = 130;
            } else if (t == 2) {
                baseDist = 100;
            }

            return baseDist;
        }

        /// <summary>
        /// Does nothing when no listener is subscribed.
        /// </summary>
        public static void ApplyMaxDist() {
            if (GameSettings.onChangeMaxDist != null) {
                GameSettings.onChangeMaxDist();
            }
        }

        public static void ApplyAutoAttack() {
            if (GameSettings.onChangeAutoAttack != null) {
                GameSettings.onChangeAutoAttack();
            }
        }

        public static void ApplyCameraSens() {
            if (GameSettings.onChangeCameraSens != null) {
                GameSettings.onChangeCameraSens();
            }
        }

        /// <summary>
        /// Falls back to GetDefaultRenderQuality when nothing is stored.
        /// </summary>
        public static void ApplyRenderQuality() {
            int t = PlayerPrefs.GetInt(PlayerPrefs_RenderQuality, GetDefaultRenderQuality());
            QualitySettings.SetQualityLevel(t);
        }

        /// <summary>
        /// Stored 0, the default, plays sound; any other value mutes and pauses the listener.
        /// </summary>
        public static void ApplySound() {
            int t = PlayerPrefs.GetInt(PlayerPrefs_Sound, 0);
            if (t == 0) {
                AudioListener.volume = 1.0f;
                AudioListener.pause = false;
            } else {
                AudioListener.volume = 0.0f;
                AudioListener.pause = true;
            }
        }
    }
}
