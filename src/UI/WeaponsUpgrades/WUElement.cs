using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using StaticData.Upgrades;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WeaponsUpgrades
{
    /// <summary>
    /// One kind of upgrade of the weapon in the upgrade dialog: its level and the time of the next
    /// one. It starts the upgrade and, while that upgrade runs, shows its time left and finishes it
    /// early for its price in gems. Only one upgrade runs at a time.
    /// </summary>
    public class WUElement : MonoBehaviour
    {
        public EUpgradeType m_type;
        public Text m_level;
        public Text m_time;
        public Text m_price;
        public Button m_upgradeButton;
        public Button m_finishButton;

        private StaticData.item m_weaponItem;
        private WUDialog m_dialog;

        public void Init(StaticData.item weaponItem, WUDialog dialog)
        {
            m_weaponItem = weaponItem;
            m_dialog = dialog;
            UpdateState();
        }

        public void UpdateState()
        {
            ActiveUpgradeInfo active = Reseption.RcClient.Instance.Rc.ActiveUpgrade;
            bool bRunning = active != null && active.ItemId == m_weaponItem.id.Value && active.UpgradeType == m_type;
            int iFullTime = WeaponUpgradesInfo.CalcTimeSeconds(m_weaponItem, m_type);
            int iPassed = bRunning ? (int)(Time.time - active.ResponceTime) + active.TimeDiff : 0;

            m_level.text = WeaponUpgradesInfo.Level(m_weaponItem, m_type).ToString();
            m_time.text = Core.Game.Time2Str(Mathf.Max(0, iFullTime - iPassed));
            m_price.text = bRunning ? WeaponUpgradesInfo.CalcEndPrice(m_weaponItem, m_type, iPassed).ToString() : "";
            m_upgradeButton.interactable = active == null && iFullTime > 0;
            m_finishButton.gameObject.SetActive(bRunning);
        }

        private void Update()
        {
            if (m_weaponItem != null)
                UpdateState();
        }

        public void OnPressUpgrade()
        {
            Cl2Rc_TryStartUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, m_type, m_weaponItem.id.Value, false, OnResponse);
        }

        public void OnPressFinish()
        {
            Cl2Rc_TryEndUpgrade.SendRequest(Reseption.RcClient.Instance.Rc, m_type, m_weaponItem.id.Value, true, OnResponse);
        }

        private void OnResponse(IOperationHandler handler, EOpRet ret)
        {
            m_dialog.UpdateView();
        }
    }
}
