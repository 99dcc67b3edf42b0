/*
 * Drives one equipment slot of the mech setup screen. It shows the equipped weapon's icon, name
 * and stack count, and builds 3D previews on the owner's mech. Init must run first because
 * SetWeapon reads the owner's Mech. Init looks up the equipped item for this slot type in the
 * player's data and passes its weapon id on. SetWeapon falls back to the first owned weapon of the
 * slot type when the id is invalid, replaces the previews and, by default, sends an equip-slot
 * change for the first owned item of that weapon.
 */
using System.Collections.Generic;
using Core.Weapon;
using LevelObjects;
using MMO.DbProxy;
using MMO.DbProxy.StaticData;
using UnityEngine;
using UnityEngine.UI;

namespace UI.MechSetup
{
    public class WeaponSlot : MonoBehaviour
    {
        /// <summary>
        /// Slot type this UI stands for; it selects the equipped item, the fallback weapon and
        /// which mech slots get previews.
        /// </summary>
        public EWeaponSlotType m_weaponSlotType;

        public Image m_icon;
        public Text m_name;
        public Text m_count;
        public Image m_iconEmpty;

        SetupWeapons m_owner;

        /// <summary>
        /// Previews created by the last SetWeapon call; the next call destroys them.
        /// </summary>
        List<WeaponView> m_weaponViews = new List<WeaponView>();

        /// <summary>
        /// Weapon database id currently shown, or -1 when the slot is empty.
        /// </summary>
        public int WeaponDbId { get; private set; }

        public void Init(SetupWeapons owner)
        {
            m_owner = owner;
            // default 
            int id = Reseption.RcClient.Instance.Rc.TryGetEquipSlotValue(m_weaponSlotType);
            StaticData.item item = Reseption.RcClient.Instance.Rc.FindItem(id);
            if (item == null)
            {
                // -1 is invalid, so SetWeapon replaces it with GetDefault, which itself returns -1
                // when nothing fits.
                SetWeapon(-1, true);
            }
            else
            {
                SetWeapon(item.weapon_id.Value, true);
            }
        }

        public void OnPressChange()
        {
            // Hands this slot to the owner's change handler.
            m_owner.OnPressChangeSlot(this, false);
        }

        /// <summary>
        /// An invalid id becomes the first owned weapon for this slot type, or -1 for empty; the
        /// old previews are always destroyed first so only the new weapon's exist.
        /// </summary>
        public void SetWeapon(int dbId, bool saveToStorage = true, bool visualToActiveWeapon = false)
        {
            if (IsValid(dbId) == false)
            {
                dbId = GetDefault();
            }

            WeaponDbId = dbId;

            foreach (WeaponView view in m_weaponViews)
            {
                if (view != null)
                {
                    Destroy(view.gameObject);
                }
            }
            m_weaponViews.Clear();

            // Empty slot: no sprite, an "Empty" label, a count of "0" and the empty icon when one
            // is assigned.
            if (WeaponDbId == -1)
            {
                m_icon.sprite = null;
                m_name.text = "Empty";

                if (m_count != null)
                {
                    m_count.text = "0";
                }

                if(m_iconEmpty != null)
                {
                    m_iconEmpty.gameObject.SetActive(true);
                }
                m_icon.gameObject.SetActive(false);
            }
            else
            {
                if (m_iconEmpty != null)
                {
                    m_iconEmpty.gameObject.SetActive(false);
                }
                m_icon.gameObject.SetActive(true);
                m_icon.sprite = LevelObjects.Factory.Instance.m_weapons[WeaponDbId].m_icon;
                m_name.text = StaticDb.Instance.weapon[WeaponDbId].name.Value;

                // The count of the first owned item of this weapon, shown only for stacks of more
                // than one.
                StaticData.item item = System.Linq.Enumerable.FirstOrDefault(Reseption.RcClient.Instance.Rc.Items, it => !it.weapon_id.IsNull && it.weapon_id.Value == WeaponDbId);
                if (item != null && item.count.Value > 1)
                {
                    m_name.text = StaticDb.Instance.weapon[WeaponDbId].name.Value;
                    if (m_count != null)
                    {
                        m_count.text = item.count.Value.ToString();
                    }
                }
                else if (m_count != null)
                {
                    m_count.text = string.Empty;
                }

                // A preview is built for each visual mech slot of this type.
                foreach (var iter in m_owner.Mech.m_weaponSlots)
                {
                    if (iter.m_type == m_weaponSlotType && iter.m_visual)
                    {
                        WeaponView wv = Instantiate(LevelObjects.Factory.Instance.m_weapons[WeaponDbId].m_viewPref);

                        // With visualToActiveWeapon set, SLOT_1, SLOT_2 and SLOT_4 previews are
                        // parented to the mech's active weapon and set the animator's
                        // WeaponType_int. Other slot types attach to the mech slot at the weapon's
                        // attack point index.
                        if (visualToActiveWeapon)
                        {
                            if (m_weaponSlotType == EWeaponSlotType.SLOT_1 || m_weaponSlotType == EWeaponSlotType.SLOT_2 || m_weaponSlotType == EWeaponSlotType.SLOT_4)
                            {
                                wv.transform.SetParent(m_owner.Mech.m_activeWeapon.transform, false);
                                m_owner.Mech.m_animator.SetInteger("WeaponType_int", LevelObjects.Factory.Instance.m_weapons[WeaponDbId].AnimationItemId);
                            }
                            else
                            {
                                iter.Attach(wv.transform, LevelObjects.Factory.Instance.m_weapons[WeaponDbId].m_attackPointIndex);
                            }
                        }
                        else
                        {
                            iter.Attach(wv.transform, LevelObjects.Factory.Instance.m_weapons[WeaponDbId].m_attackPointIndex);
                        }

                        // Previews on the active weapon sit at its origin; slot-attached previews
                        // use the view's own m_slotOffset.
                        if (visualToActiveWeapon)
                        {
                            wv.transform.localPosition = Vector3.zero;
                        }
                        else
                        {
                            wv.transform.localPosition = wv.m_slotOffset;
                        }
                        wv.transform.localRotation = Quaternion.identity;
                        wv.Init(false);
                        m_weaponViews.Add(wv);
                    }
                }
            }

            if (saveToStorage)
            {
                // put to storage
                foreach (var it in Reseption.RcClient.Instance.Rc.Items)
                {
                    if (!it.weapon_id.IsNull && it.weapon_id.Value == WeaponDbId)
                    {
                        // Sends an empty string with the item id, for the first matching item
                        // only; if no owned item has this weapon id, nothing is sent.
                        MMO.Client.Unity.Operations.Cl2Rc_TryChangeEquipSlot.SendRequest(Reseption.RcClient.Instance.Rc, string.Empty, it.id.Value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Negative ids and ids missing from the weapon table are invalid.
        /// </summary>
        bool IsValid(int id)
        {
            if (id < 0 || StaticDb.Instance.weapon.ContainsKey(id) == false)
            {
                return false;
            }
            else return true;
        }

        /// <summary>
        /// Scans factory weapons in index order, using the index as the database id. The lowest
        /// index that is non-null, present in the weapon table, of this slot type and owned wins;
        /// otherwise the result is -1.
        /// </summary>
        int GetDefault()
        {
            for (int i = 0; i < LevelObjects.Factory.Instance.m_weapons.Length; i++)
            {
                var wb = LevelObjects.Factory.Instance.m_weapons[i];
                if (wb == null)
                {
                    continue;
                }
                if (StaticDb.Instance.weapon.ContainsKey(i) == false)
                {
                    continue;
                }
                StaticData.weapon dbRec = StaticDb.Instance.weapon[i];
                int slotType = dbRec.weapon_slot_type_id.Value;

                if (slotType == (int)m_weaponSlotType)
                {
                    if (Reseption.RcClient.Instance.Rc.IsHaveWeapon(dbRec.id.Value))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }
    }
}
