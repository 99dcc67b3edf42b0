/*
 * Drives one HUD weapon slot bound to a slot type. Each frame Update finds the local player's
 * first controller with that type. It greys the slot out when the controller is missing or out of
 * ammo, and otherwise refreshes icon, ammo text and cooldown fill. OnActivate is the press handler
 * that selects or fires that controller, and DropWeapon asks the server to drop it. Update also
 * makes the previous weapon active again when the slot empties or a one-shot weapon has fired.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.Weapon;
using MMO.Common.Operations;
using Utils;
using MMO.DbProxy;
using MMO.Client.Unity.Operations;

namespace UI
{
    public class LocalPlayerWeaponSlot : MonoBehaviour
    {
        public MMO.DbProxy.StaticData.EWeaponSlotType m_weaponSlotType;

        public Text m_bulletsCount;
        public Image m_icon;
        public Image m_cooldown; //! 冷却
        /// <summary>
        /// Last shown magazine and storage counts; the label is rebuilt only when either differs
        /// from them.
        /// </summary>
        private int m_oldBulletsCount;
        private int m_oldStorageBulletsCount;
        public CanvasGroup m_canvasGroup;
        public Button m_dropWeapon;

        private bool m_isEnable = true;
        /// <summary>
        /// InstanceId of the controller the slot was last set up for; -1 means empty, forcing setup
        /// when any weapon fills it.
        /// </summary>
        private int m_currInstanceId = -1;

        /// <summary>
        /// 激活按钮
        /// </summary>
        public void OnActivate()
        {
            // While the active weapon locks weapon slots, presses on any slot are ignored.
            if (Game.Instance.Rules.LocalPlayer.ActiveWeapon != null && Game.Instance.Rules.LocalPlayer.ActiveWeapon.LockWeaponSlots)
            {
                return;
            }
            foreach (var v in Game.Instance.Rules.LocalPlayer.WeaponControllers)
            {
                if (v == null || v.Slot == null)
                {
                    continue;
                }

                // Only the first controller with this slot type is used. Heal and Skill0 fire once
                // without changing the active weapon. Skill becomes active and fires once. Every
                // other type just becomes active.
                if (v.Slot.Type == m_weaponSlotType)
                {
                    if (v.Slot.Type == MMO.DbProxy.StaticData.EWeaponSlotType.Heal) //! 回血是特殊的物品
                    {
                        v.OneShoot();
                    }else
                    if (v.Slot.Type == MMO.DbProxy.StaticData.EWeaponSlotType.Skill0)
                    {
                        v.OneShoot();
                    }else
                    if (v.Slot.Type == MMO.DbProxy.StaticData.EWeaponSlotType.Skill)
                    {
                        Game.Instance.Rules.LocalPlayer.SetActiveWeapon(v);
                        v.OneShoot();
                    }
                    else
                    {
                        Game.Instance.Rules.LocalPlayer.SetActiveWeapon(v);
                    }
                    
                    break;
                }
            }
        }

        /// <summary>
        /// 丢弃武器
        /// </summary>
        public void DropWeapon()
        {
            // 只在slot对应位置的武器才允许被丢弃
            WeaponController dropWeaponController = null;
            foreach (var v in Game.Instance.Rules.LocalPlayer.WeaponControllers)
            {
                if (v == null || v.Slot == null)
                {
                    continue;
                }

                if (v.Slot.Type == m_weaponSlotType)
                {
                    dropWeaponController = v;
                    break;
                }
            }

            if (dropWeaponController != null)
            {
                // The request carries the controller Id and the slot type as an int; nothing is
                // sent when no controller fills this slot.
                Cl2Sv_DropWeapon.SendRequest(Game.Instance.NetGame, dropWeaponController.Id, (int)m_weaponSlotType, null);
            }
        }

        void UpdateBulletsLable(WeaponController controller)
        {
            if (m_bulletsCount == null)
            {
                return;
            }

            if (controller.BaseWeapon.CurrBulletsCount != m_oldBulletsCount || controller.BaseWeapon.StorageBulletsCount != m_oldStorageBulletsCount)
            {
                m_oldBulletsCount = controller.BaseWeapon.CurrBulletsCount;
                m_oldStorageBulletsCount = controller.BaseWeapon.StorageBulletsCount;
                // A negative magazine count shows an empty label. Weapons whose static data has a
                // bullets_count of 1 show one total, e.g. 1 loaded and 4 stored gives "5". Others
                // show magazine and storage, e.g. "30/90".
                if (m_oldBulletsCount < 0)
                {
                    m_bulletsCount.text = string.Empty;
                }
                else if (StaticDb.Instance.weapon[controller.BaseWeapon.Id].bullets_count.Value == 1)
                {
                    m_bulletsCount.text = (m_oldBulletsCount + m_oldStorageBulletsCount).ToString();
                }
                else
                {
                    m_bulletsCount.text = m_oldBulletsCount.ToString() + "/" + m_oldStorageBulletsCount.ToString();
                }
            }
        }

        void Update()
        {
            if (Game.Instance.Rules.LocalPlayer != null)
            {
                WeaponController weaponController = null;
                foreach (var v in Game.Instance.Rules.LocalPlayer.WeaponControllers)
                {
                    if (v == null || v.Slot == null)
                    {
                        continue;
                    }

                    if (v.Slot.Type == m_weaponSlotType)
                    {
                        weaponController = v;
                        break;
                    }
                }

                // A slot with no controller, or with zero bullets loaded and stored, is greyed
                // out, made non-interactive and blackened.
                if (weaponController == null || weaponController.BaseWeapon.CurrBulletsCount + weaponController.BaseWeapon.StorageBulletsCount == 0)
                {
                    m_canvasGroup.alpha = 0.5f;
                    m_canvasGroup.interactable = false;
                    m_icon.color = Color.black;

                    if (m_bulletsCount != null)
                    {
                        m_bulletsCount.text = string.Empty;
                    }

                    if (m_dropWeapon != null)
                    {
                        m_dropWeapon.gameObject.SetActive(false);
                    }
                    // The same instance filled again is set up again.
                    m_currInstanceId = -1;
                    // 当选中的武器没子弹的时候必须换一个，否则不让开枪
                    if (Core.Game.Instance.Rules.LocalPlayer.PrewActiveWeapon != null && Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon == weaponController)
                    {
                        // The switch back happens only if this empty weapon is the active one and
                        // a previous weapon exists.
                        Core.Game.Instance.Rules.LocalPlayer.SetActiveWeapon(Core.Game.Instance.Rules.LocalPlayer.PrewActiveWeapon);
                    }

                    return;
                }
                else
                {
                    // Icon, interactability and drop button are set up again only when another
                    // weapon instance, or one that was empty, fills the slot. Swords are shown but
                    // can't be pressed.
                    if (m_currInstanceId != weaponController.InstanceId)
                    {
                        // -999 differs from any real count, so the ammo label is rebuilt for the
                        // new weapon.
                        m_oldBulletsCount = -999;
                        m_oldStorageBulletsCount = -999;

                        m_icon.sprite = weaponController.m_icon;
                        m_icon.color = Color.white;

                        m_canvasGroup.interactable = weaponController.WeaponType != MMO.DbProxy.StaticData.EWeaponType.Sword;
                        m_canvasGroup.alpha = 1.0f;

                        if (m_dropWeapon != null)
                        {
                            m_dropWeapon.gameObject.SetActive(true);
                        }
                    }
                    m_currInstanceId = weaponController.InstanceId;
                }

                // The alpha set above is overridden each frame: half when the weapon can't fire,
                // and half again when the slot is disabled.
                if (!weaponController.IsCanFire())
                {
                    m_canvasGroup.alpha = 0.5f;
                }
                else
                {
                    m_canvasGroup.alpha = 1.0f;
                }

                UpdateBulletsLable(weaponController);

                // Cooldowns of 0.5 or less leave the fill empty; longer ones show the remaining
                // part, e.g. progress 0.25 fills 0.75. A reload overrides this with the remaining
                // reload part.
                if (weaponController.BaseWeapon.Cooldown > 0.5f)
                {
                    m_cooldown.fillAmount = 1.0f - weaponController.BaseWeapon.CooldownProgress;
                }
                else
                {
                    m_cooldown.fillAmount = 0.0f;
                }

                if (weaponController.BaseWeapon.State == EWeaponState.Reload)
                {
                    m_cooldown.fillAmount = 1.0f - weaponController.BaseWeapon.ReloadProgress;
                }

                // The slot's enable flag is pushed into the controller every frame.
                weaponController.IsEnable = m_isEnable;
                if (!m_isEnable)
                {
                    m_canvasGroup.alpha = 0.5f;
                }

                // Once this slot's active one-shot weapon has fired at least once, the previous
                // weapon is made active again, unless the weapon locks the slots.
                if (Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon != null && Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon.m_oneShoot && Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon.ShootCount >= 1 && Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon == weaponController
                    && !Core.Game.Instance.Rules.LocalPlayer.ActiveWeapon.LockWeaponSlots)
                {
                    Core.Game.Instance.Rules.LocalPlayer.SetActiveWeapon(Core.Game.Instance.Rules.LocalPlayer.PrewActiveWeapon);
                }
            }
        }
    }
}
