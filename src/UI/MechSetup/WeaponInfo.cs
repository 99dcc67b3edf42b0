/*
 * Fills a weapon details panel from the static weapon and bullet records, the player's owned items
 * and the weapon factory, and sends the buy request for the shown weapon. UpdateData is the entry
 * point. It stores the weapon id, the list image and the slot selector in fields, then applies the
 * player's item upgrades to the local record variables through ref parameters. It then hands those
 * records to one Update* method per stat row, each row found by GetParamInfo. OnPressTryBuy reads
 * the stored id, so UpdateData must run first. The server reply reaches Responce_TryBuyWeapon,
 * which re-enables the buy button and calls UpdateData again so the buttons and counts match the
 * new ownership.
 */
using UnityEngine.UI;
using UnityEngine;
using LevelObjects;
using Core.Weapon;
using MMO.DbProxy;
using Utils.Analytics;

namespace UI.MechSetup
{
    public class WeaponInfo : MonoBehaviour
    {
        public Text m_name;
        public Text m_infoText;
        public Image m_icon;
        /// <summary>
        /// Stat rows, one per parameter type; GetParamInfo returns the first row whose type
        /// matches, so a later row with the same type is never filled.
        /// </summary>
        public ParamInfo[] m_params;
        public Button m_buyBtn;

        public Button m_upgradeBtn;
        public Text m_price;
        public Image m_iconSoftPrice;
        public Image m_iconHardPrice;

        public SelectCharacterScreen m_root;
        public Transform m_levelRequared;
        public Text m_levelRequaredText;

        public Text m_buyCount;
        public Transform m_packInfo;

        /// <summary>
        /// List entry image passed to UpdateData, which may be null; after a successful purchase it
        /// is tinted white.
        /// </summary>
        Image m_selectedItemInList;

        /// <summary>
        /// Weapon database id from the last UpdateData call, used by OnPressTryBuy and by the
        /// response handler.
        /// </summary>
        int m_currWeaponId;

        /// <summary>
        /// Optional slot selector from UpdateData; its SaveSelection is called only after a
        /// successful purchase.
        /// </summary>
        SelectSlotWeapon m_selectSlotWeapon;

        public void UpdateData(int weaponDbId, Image selectedItemInList = null, SelectSlotWeapon selectSlotWeapon = null)
        {
            m_selectSlotWeapon = selectSlotWeapon;
            m_selectedItemInList = selectedItemInList;
            m_currWeaponId = weaponDbId;

            WeaponController weaponController = LevelObjects.Factory.Instance.m_weapons[weaponDbId];
            StaticData.weapon dbRecored = StaticDb.Instance.weapon[weaponDbId];

            m_icon.sprite = weaponController.m_icon;
            m_name.text = dbRecored.name.Value;
            m_infoText.text = dbRecored.description.Value;

            // First owned item with this weapon id, or null when the player has none; its upgrade
            // values feed the stats below.
            StaticData.item item = null;
            foreach (StaticData.item it in Reseption.RcClient.Instance.Rc.Items)
            {
                if (it.weapon_id.Value == weaponDbId)
                {
                    item = it;
                    break;
                }
            }

            // For a buy_count of 3 the pack badge shows "3"; a count of 1 or less hides the badge
            // and clears its text.
            if (dbRecored.buy_count.Value > 1)
            {
                m_packInfo.gameObject.SetActive(true);
                m_buyCount.text = dbRecored.buy_count.Value.ToString();
            }
            else
            {
                m_packInfo.gameObject.SetActive(false);
                m_buyCount.text = string.Empty;
            }

            // BAFF weapons get no stat rows; every other weapon type reads the bullet record it
            // fires.
            if (dbRecored.weapon_type_id.Value != (long)MMO.DbProxy.StaticData.EWeaponType.BAFF)
            {
                StaticData.bullet bulletRecord = StaticDb.Instance.bullet[dbRecored.bullet_id.Value];

                if (item != null)
                {
                    // Changes dbRecored and bulletRecord in place, so every stat row below shows
                    // upgraded values; with no owned item the base values are shown.
                    StaticData.Upgrades.WeaponUpgradesInfo.ApplyUpgrades(item, ref dbRecored, ref bulletRecord);

                    // Absolute values are summed, so +2 armor and -1 gun upgrades append
                    // "Upgrades: +3", and a total of zero appends nothing.
                    int upgrageSum = System.Math.Abs(item.upgrade_armor.Value) + System.Math.Abs(item.upgrade_engine.Value) + System.Math.Abs(item.upgrade_gun.Value) + System.Math.Abs(item.upgrade_tower.Value) + System.Math.Abs(item.upgrade_track.Value);
                    if (upgrageSum > 0)
                    {
                        m_infoText.text += "\nUpgrades: +" + upgrageSum;
                    }
                }

                UpdateDamage(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.DAMAGE));
                UpdateAttackSpeed(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.ATTACK_SPEED));
                UpdateRange(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.RANGE));
                UpdateBulletsCount(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.BULLETS_COUNT));
                UpdateReloadTime(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.RELOAD_TIME));
                UpdateAOE(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.AOE));
                UpdateCooldown(weaponController, dbRecored, bulletRecord, GetParamInfo(ParamInfo.EParamType.COOLDOWN));
                // For a health-creating bullet, power holds a vehicle id. That vehicle's hardness,
                // plus the power and speed of its armored weapon's bullet, are appended as turret
                // stats, with speed shown as Range.
                if (bulletRecord.interactor_id.Value == (long)MMO.DbProxy.StaticData.EInteractorType.CREATE_HEALTH)
                {

                    int hp = StaticDb.Instance.vehicle[(int)bulletRecord.power.Value].hardness.Value;
                    int weaponId = StaticDb.Instance.vehicle[(int)bulletRecord.power.Value].armored_weapon_id.Value;

                    float damage = StaticDb.Instance.bullet[StaticDb.Instance.weapon[weaponId].bullet_id.Value].power.Value;
                    float range = StaticDb.Instance.bullet[StaticDb.Instance.weapon[weaponId].bullet_id.Value].speed.Value;

                    
                    m_infoText.text += "\nPlace auto-turret:\n";
                    m_infoText.text += "Hp: " + hp + "\n";
                    m_infoText.text += "Damage: " + damage + "\n";
                    m_infoText.text += "Range: " + range + "\n";
                    
                }

            }
            else
            {
                // Hides every stat row for BAFF weapons.
                foreach (var iter in m_params)
                {
                    iter.m_obj.gameObject.SetActive(false);
                }
            }

            // A panel without a buy button skips all purchase controls.
            if (m_buyBtn != null)
            {
                int playerLevel = Core.Game.Xp2LevelId(Reseption.RcClient.Instance.Rc.Xp);
                // The level lock applies only to weapons the player does not own; an owned weapon
                // stays purchasable below its level.
                if ((playerLevel < StaticDb.Instance.weapon[dbRecored.id.Value].level.Value) && !Reseption.RcClient.Instance.Rc.IsHaveWeapon(dbRecored.id.Value))
                {
                    m_levelRequared.gameObject.SetActive(true);
                    m_buyBtn.gameObject.SetActive(false);
                    m_upgradeBtn.gameObject.SetActive(false);
                    m_levelRequaredText.text = "Requires level " + StaticDb.Instance.weapon[dbRecored.id.Value].level.Value;
                }
                else
                {
                    m_levelRequared.gameObject.SetActive(false);
                    m_buyBtn.gameObject.SetActive(true);
                    // An is_hard_price of 1 shows the hard-price icon; any other value shows the
                    // soft one.
                    m_iconSoftPrice.gameObject.SetActive(!(dbRecored.is_hard_price.Value == 1));
                    m_iconHardPrice.gameObject.SetActive(dbRecored.is_hard_price.Value == 1);
                    m_price.text = dbRecored.price.Value.ToString();
                    // If the weapon is owned, buy is hidden and upgrade shown unless is_upgradable
                    // is 0; consumables keep the buy button so more can be bought.
                    foreach (StaticData.item it in Reseption.RcClient.Instance.Rc.Items)
                    {
                        if (it.weapon_id.Value == dbRecored.id.Value)
                        {
                            m_buyBtn.gameObject.SetActive(false);
                            m_upgradeBtn.gameObject.SetActive(true);
                            if (dbRecored.is_upgradable.Value == 0)
                            {
                                m_upgradeBtn.gameObject.SetActive(false);
                            }
                            if (dbRecored.is_consumable.Value == 1)
                                m_buyBtn.gameObject.SetActive(true);

                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks the balance for the price type before sending. Hard prices are compared with
        /// Money and soft prices with Golds, and a short balance opens the gold purchase dialog
        /// instead of sending.
        /// </summary>
        public void OnPressTryBuy()
        {
            StaticData.weapon dbRecored = StaticDb.Instance.weapon[m_currWeaponId];

            if (dbRecored.is_hard_price.Value == 1)
            {
                if (Reseption.RcClient.Instance.Rc.Money < dbRecored.price.Value)
                {
                    m_root.OnPressShowBuyGoldsDlg();
                    return;
                }
            }
            else
            {
                if (Reseption.RcClient.Instance.Rc.Golds < dbRecored.price.Value)
                {
                    m_root.OnPressShowBuyGoldsDlg();
                    return;
                }
            }

            // Stays disabled until the reply arrives, so repeated presses do not send more
            // requests meanwhile.
            m_buyBtn.interactable = false;
            // send request to server
            MMO.Client.Unity.Operations.Cl2Rc_TryBuyWeapon.SendRequest(Reseption.RcClient.Instance.Rc, m_currWeaponId, Responce_TryBuyWeapon);
        }

        void Responce_TryBuyWeapon(MMO.Common.IOperationHandler handler, MMO.Common.EOpRet retCode)
        {
            // Re-enabled on every reply, failures included, before any early return.
            m_buyBtn.interactable = true;

            // A failed operation returns here and leaves the panel unchanged.
            if (retCode != MMO.Common.EOpRet.Success)
            {
                return;
            }
            MMO.Common.Operations.Cl2Rc_TryBuyWeapon.Response response = handler.GetResponse() as MMO.Common.Operations.Cl2Rc_TryBuyWeapon.Response;
            // When m_success is false, only the refresh below runs.
            if (response.m_success)
            {
                if (m_selectedItemInList != null)
                    m_selectedItemInList.color = Color.white;

                m_buyBtn.gameObject.SetActive(false);

                if (m_selectSlotWeapon != null)
                    m_selectSlotWeapon.SaveSelection();

                AnalyticsManager.Instance.OnBuyWeapon(
                    StaticDb.Instance.weapon[response.m_weaponId].name.Value,
                    Core.Game.Xp2LevelId(Reseption.RcClient.Instance.Rc.Xp).ToString());
            }

            // Rebuilds the panel from the current item list, so the buy, upgrade and pack display
            // follow the new ownership.
            UpdateData(m_currWeaponId, m_selectedItemInList, m_selectSlotWeapon);

            // Money spending is reported only for hard-price weapons, after the refresh.
            if (response.m_success && StaticDb.Instance.weapon[response.m_weaponId].is_hard_price.Value == 1)
            {
                AnalyticsManager.Instance.OnSpendMoney(
                    "weapon_" + StaticDb.Instance.weapon[response.m_weaponId].name.Value,
                    StaticDb.Instance.weapon[response.m_weaponId].price.Value);
            }
        }

        /// <summary>
        /// Linear search that returns null when no row has the type.
        /// </summary>
        ParamInfo GetParamInfo(ParamInfo.EParamType tp)
        {
            foreach (var pi in m_params)
            {
                if (pi.m_type == tp)
                {
                    return pi;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows per-attack damage as bullet power times bullets_per_attack, so power 25 with 4
        /// bullets shows 100. A non-damage primary interactor is drawn green with its time, e.g.
        /// "100(2s)". A damaging second interactor adds a red "+power2(time)" part. The row is
        /// hidden for zero damage and for health-creating bullets.
        /// </summary>
        void UpdateDamage(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            float dmg1 = 0;
            float dmg2 = 0;
            float time1 = 0;
            float time2 = 0;

            dmg1 += bulletRecord.power.Value;
            time1 = bulletRecord.interactor_time.Value;

            if (bulletRecord.interactor_id.Value == (long)MMO.DbProxy.StaticData.EInteractorType.CREATE_HEALTH)
            {
                info.m_obj.gameObject.SetActive(false);
                return;
            }

            // The second interactor is optional; a null id means there is none.
            if (bulletRecord.interactor2_id != null)
            {
                if (StaticDb.Instance.interactor[bulletRecord.interactor2_id.Value].is_damage.Value == 1)
                {
                    time2 = bulletRecord.interactor2_time.Value;
                    dmg2 += bulletRecord.power2.Value;
                }
            }

            dmg1 *= dbRecored.bullets_per_attack.Value;

            info.m_obj.gameObject.SetActive(dmg1 == 0 ? false : true);
            string dps = dmg1.ToString();
            if (StaticDb.Instance.interactor[bulletRecord.interactor_id.Value].is_damage.Value == 0)
            {
                dps = "<color=#00FF00>" + dmg1.ToString() + "(" + time1.ToString() + "s)</color>";
            }
            if (dmg2 > 0)
                info.m_value.text = dps + "+" + "<color=#ff0000>" + dmg2.ToString() + "(" + time2.ToString() + "s)</color>";
            else
                info.m_value.text = dps;
        }

        /// <summary>
        /// Shots per minute from the cooldown in seconds, truncated: a cooldown of 0.7 gives 60 /
        /// 0.7 = 85.7, shown as 85. A cooldown of zero or less shows 0 and hides the row.
        /// </summary>
        void UpdateAttackSpeed(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            int ppm = 0;
            if (dbRecored.cooldown.Value > 0)
            {
                double ppmf = 60d / dbRecored.cooldown.Value;
                ppm = (int)ppmf;
            }

            info.m_obj.gameObject.SetActive(ppm == 0 ? false : true);
            info.m_value.text = ppm.ToString();
        }

        /// <summary>
        /// Distance as life_time times speed, truncated: 1.5 s at 40 units/s shows 60; a zero
        /// result hides the row.
        /// </summary>
        void UpdateRange(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            int range = 0;
            range = (int)(bulletRecord.life_time.Value * bulletRecord.speed.Value);

            info.m_obj.gameObject.SetActive(range == 0 ? false : true);
            info.m_value.text = range.ToString();
        }

        /// <summary>
        /// Attacks per magazine by integer division: 30 bullets at 4 per attack shows 7.
        /// </summary>
        void UpdateBulletsCount(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            int ammo = 0;
            ammo = dbRecored.bullets_count.Value / dbRecored.bullets_per_attack.Value;

            info.m_obj.gameObject.SetActive(ammo > 0 ? true : false);
            info.m_value.text = ammo.ToString();
        }

        /// <summary>
        /// Consumables always show zero reload time, and the row appears only for positive values.
        /// </summary>
        void UpdateReloadTime(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            float relTime = 0.0f;
            relTime = dbRecored.reload_time.Value;

            if (dbRecored.is_consumable.Value == 1)
            {
                relTime = 0.0f;                
            }
            info.m_obj.gameObject.SetActive(relTime > 0 ? true : false);
            info.m_value.text = relTime.ToString() + "s";
        }

        /// <summary>
        /// The explosion radius is truncated to an int, so a radius of 0.8 becomes 0 and hides the
        /// row.
        /// </summary>
        void UpdateAOE(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            int radius = 0;
            radius = (int)bulletRecord.explosion_radius.Value;

            info.m_obj.gameObject.SetActive(radius > 0 ? true : false);
            info.m_value.text = radius.ToString();
        }

        /// <summary>
        /// Cooldown appears only for consumables; other weapons show 0 with the row hidden. The int
        /// cast truncates, so a 0.5 s cooldown also hides the row.
        /// </summary>
        void UpdateCooldown(Core.Weapon.WeaponController wpController, StaticData.weapon dbRecored, StaticData.bullet bulletRecord, ParamInfo info)
        {
            int coold = 0;

            if (dbRecored.is_consumable.Value == 1)
            {
                coold = (int)dbRecored.cooldown.Value;
                               
            }
            info.m_obj.gameObject.SetActive(coold > 0 ? true : false);
            info.m_value.text = coold.ToString() + "s";
        }
    }
}
