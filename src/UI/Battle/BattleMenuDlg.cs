using UnityEngine;

namespace UI.Battle
{
    /// <summary>
    /// The in-battle menu, opened by the HUD: back to the battle, or leave it.
    /// </summary>
    public class BattleMenuDlg : MonoBehaviour
    {
        public BattleUi BattleUi { get; set; }

        /// <summary>Back to the battle.</summary>
        public void OnPressContinue()
        {
            gameObject.SetActive(false);
        }

        /// <summary>Leaves the battle for the start screen.</summary>
        public void OnPressExit()
        {
            BattleUi.OnPressGameExit();
        }
    }
}
