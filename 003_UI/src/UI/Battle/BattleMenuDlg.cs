using UnityEngine;

namespace UI.Battle
{
    /// <summary>
    /// The in-battle menu, opened by the HUD.
    /// </summary>
    public class BattleMenuDlg : MonoBehaviour
    {
        public BattleUi BattleUi { get; set; }
    }
}
