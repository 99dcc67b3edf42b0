/*
 * Opens the upgrade dialog for one weapon item. Init shows a waiter, hides the upgrade elements
 * and sends a TryStartUpgrade request. Its reply initialises every element with the item and this
 * dialog, then hides the waiter.
 */
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace UI.WeaponsUpgrades
{
    public class WUDialog : MonoBehaviour
    {
        public WUElement[] m_elements;
        public Image m_icon;
        public Image m_waiter;

        private StaticData.item m_weaponItem;

        public void Init(StaticData.item weaponItem)
        {
            m_waiter.gameObject.SetActive(true);
            m_weaponItem = weaponItem;

            foreach (var item in m_elements)
            {
                item.gameObject.SetActive(false);
            }

            m_icon.sprite = LevelObjects.Factory.Instance.GetWeaponSprite(m_weaponItem.weapon_id.Value);

            Cl2Rc_TryStartUpgrade.SendRequest(
                    Reseption.RcClient.Instance.Rc,
                    StaticData.Upgrades.EUpgradeType.All,
                    -1,
                    true,
                    Responce_TryStartUpgrade);
        }

        /// <summary>
        /// Runs for any reply code, so the elements are shown as soon as the server answers.
        /// </summary>
        private void Responce_TryStartUpgrade(IOperationHandler handler, EOpRet retCode)
        {
            foreach (var item in m_elements)
            {
                item.gameObject.SetActive(true);
                item.Init(m_weaponItem, this);
            }

            m_waiter.gameObject.SetActive(false);
        }

        /// <summary>
        /// Asks each element to refresh its own state.
        /// </summary>
        public void UpdateView()
        {
            foreach (var item in m_elements)
            {
                item.UpdateState();
            }
        }

        public void OnCloseDlg()
        {
            gameObject.SetActive(false);
        }
    }
}
