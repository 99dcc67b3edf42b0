using Core;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The options dialog (SelectCharacterScreen.m_optionsDlgPref). Each choice is kept in
    /// PlayerPrefs under its GameSettings key, and under "OptionsDlg" + key as its control shows it
    /// (BattleUi's auto-attack button keeps that one too), then applied.
    /// </summary>
    public class OptionsDlg : MonoBehaviour
    {
        /// <summary>0 sound on, 1 off.</summary>
        public void OnChangeSound(int value)
        {
            Save(GameSettings.PlayerPrefs_Sound, value);
            GameSettings.ApplySound();
        }

        /// <summary>The quality level; 2 is low (no shadows).</summary>
        public void OnChangeQuality(int value)
        {
            Save(GameSettings.PlayerPrefs_RenderQuality, value);
            GameSettings.ApplyRenderQuality();
        }

        /// <summary>0 auto-attack on, 1 off.</summary>
        public void OnChangeAutoAttack(int value)
        {
            Save(GameSettings.PlayerPrefs_AutoAttack, value);
            GameSettings.ApplyAutoAttack();
        }

        /// <summary>Camera sensitivity in percent, 0 to 100.</summary>
        public void OnChangeCameraSens(int value)
        {
            Save(GameSettings.PlayerPrefs_Sens, value);
            GameSettings.ApplyCameraSens();
        }

        /// <summary>View distance: 0 far, 1 middle, 2 near.</summary>
        public void OnChangeMaxDist(int value)
        {
            Save(GameSettings.PlayerPrefs_MaxDist, value);
            GameSettings.ApplyMaxDist();
        }

        /// <summary>The hangar sees the dialog gone.</summary>
        public void OnPressClose()
        {
            Destroy(gameObject);
        }

        static void Save(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.SetInt("OptionsDlg" + key, value);
            PlayerPrefs.Save();
        }
    }
}
