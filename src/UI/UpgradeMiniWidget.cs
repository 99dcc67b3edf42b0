/*
 * Shows the weapon upgrade in progress, or a waiting state when no upgrade is active. The upgrade
 * view has the weapon icon, a countdown, a progress bar and a price from CalcEndPrice. OnEnable
 * subscribes to changes of the active upgrade and sends a TryStartUpgrade request; its reply, like
 * each change event, only calls UpdateView. UpdateView picks the state and restarts a one-second
 * timer loop, which asks the server to end the upgrade once its time has run out.
 */
using MMO.Client.Unity.Operations;
using MMO.Common;
using System.Collections;
using UI.MechSetup;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UpgradeMiniWidget : MonoBehaviour
    {
        public Transform m_stateUpgrade;
        public Transform m_stateWait;

        public Text m_timer;
        public Text m_price;

        public Image m_icon;
        public Image m_progress;

        public SelectCharacterScreen m_root;

        public SetupWeapons m_setupWeapons;

        private StaticData.item m_weaponItem;

        private void OnEnable()
        {
            // Paired with the removal in OnDisable so repeated enables keep one subscription.
            Reseption.RcClient.Instance.Rc.OnChangeActiveUpgrade += OnChangeActiveUpgrade;
            m_stateUpgrade.gameObject.SetActive(false);
            m_stateWait.gameObject.SetActive(true);

            UpdateView();

            Cl2Rc_TryStartUpgrade.SendRequest(
                    Reseption.RcClient.Instance.Rc,
                    StaticData.Upgrades.EUpgradeType.All,
                    -1,
                    true,
                    Responce_TryStartUpgrade);
        }

        private void OnDisable()
        {
            Reseption.RcClient.Instance.Rc.OnChangeActiveUpgrade -= OnChangeActiveUpgrade;
        }

        /// <summary>
        /// Calls m_root.OnPressBack three times, opens the weapon shop and selects the first slot
        /// whose type matches the upgraded weapon's weapon_slot_type_id. m_weaponItem must already
        /// have been set by UpdateView.
        /// </summary>
        public void OnPressShowUpgrade()
        {
            m_root.OnPressBack();
            m_root.OnPressBack();
            m_root.OnPressBack();

            m_root.OnPressOpenBuyWeapons();

            var weaponStatic = StaticDb.Instance.weapon[m_weaponItem.weapon_id.Value];

            foreach (var slot in m_setupWeapons.Slots)
            {
                if ((int)slot.m_weaponSlotType == weaponStatic.weapon_slot_type_id.Value)
                {
                    m_setupWeapons.OnPressChangeSlot(slot, true);
                    break;
                }
            }
        }

        private void OnChangeActiveUpgrade()
        {
            UpdateView();
        }

        private void Responce_TryStartUpgrade(IOperationHandler handler, EOpRet retCode)
        {
            UpdateView();
        }

        private void UpdateView()
        {
            // The wait state covers both no active upgrade and an active upgrade whose item the
            // client cannot find.
            if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
            {
                m_stateUpgrade.gameObject.SetActive(false);
                m_stateWait.gameObject.SetActive(true);
            }
            else
            {
                m_stateUpgrade.gameObject.SetActive(true);
                m_stateWait.gameObject.SetActive(false);
                m_weaponItem = Reseption.RcClient.Instance.Rc.FindItem(Reseption.RcClient.Instance.Rc.ActiveUpgrade.ItemId);
                if (m_weaponItem == null)
                {
                    m_stateUpgrade.gameObject.SetActive(false);
                    m_stateWait.gameObject.SetActive(true);
                    return;
                }

                m_icon.sprite = LevelObjects.Factory.Instance.GetWeaponSprite(m_weaponItem.weapon_id.Value);

                // The loop of an earlier call is stopped, so one timer runs.
                StopAllCoroutines();
                StartCoroutine(UpdateTimeAndPrice());
            }
        }

        IEnumerator UpdateTimeAndPrice()
		{
            m_timer.gameObject.SetActive(true);

            while (true)
            {
                // With no active upgrade, UpdateView only switches to the wait state, so breaking
                // afterwards leaves no loop running.
                if (Reseption.RcClient.Instance.Rc.ActiveUpgrade == null)
                {
                    UpdateView();
                    break;
                }
                else
                {
                    // Remaining time is the full duration less the seconds since the upgrade reply
                    // and its TimeDiff. Example: a 600 second upgrade with 100 seconds since
                    // ResponceTime and TimeDiff 50 leaves 450 seconds, and the bar fills to 150 /
                    // 600 = 0.25.
                    var fullTimeSec = StaticData.Upgrades.WeaponUpgradesInfo.CalcTimeSeconds(m_weaponItem, Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType);

                    var passedTimeSec = (int)(Time.time - Reseption.RcClient.Instance.Rc.ActiveUpgrade.ResponceTime);
                    var restTime = fullTimeSec - passedTimeSec - Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff;

                    // Zero still counts as running, so the end request goes out on the tick after
                    // the count reaches zero.
                    if (restTime >= 0)
                    {
                        m_progress.fillAmount = (passedTimeSec + Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff) / (float)fullTimeSec;
                        m_timer.text = Core.Game.Time2Str(restTime);
                        m_price.text = StaticData.Upgrades.WeaponUpgradesInfo.CalcEndPrice(m_weaponItem, Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType, (passedTimeSec + Reseption.RcClient.Instance.Rc.ActiveUpgrade.TimeDiff)).ToString();
                    }
                    else
                    {
                        // The loop ends here; the end reply calls UpdateView, which shows the next
                        // state.
                        m_timer.gameObject.SetActive(false);

                        Cl2Rc_TryEndUpgrade.SendRequest(
                            Reseption.RcClient.Instance.Rc,
                            Reseption.RcClient.Instance.Rc.ActiveUpgrade.UpgradeType,
                            Reseption.RcClient.Instance.Rc.ActiveUpgrade.ItemId,
                            false,
                            Responce_TryEndUpgrade);
                        break;
                    }

                    yield return new WaitForSeconds(1f);
                }
            }
        }

        private void Responce_TryEndUpgrade(IOperationHandler handler, EOpRet retCode)
        {
            UpdateView();
        }

        void Update()
        {

        }
    }
}
