/*
 * One row in the weapon selection list. Init fills the icon and name and blacks out the icon for
 * inactive entries. For active consumables, Init shows the count of the first owned item with that
 * weapon id. UpdateCount refreshes that count. A press reports the row's index, not its weapon id,
 * to the owning SelectSlotWeapon.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.DbProxy;

namespace UI.MechSetup
{
    public class WeaponsListItem : MonoBehaviour
    {
        public Image m_icon;
        public Text m_name;
        public Text m_count;

        int m_id;
        int m_index;

        public int WeaponDbId
        {
            get { return m_id; }
        }

        SelectSlotWeapon m_owner;

        public void Init(SelectSlotWeapon owner, int id, int index, Sprite icon, string name, bool isActive)
        {
            m_owner = owner;

            m_id = id;
            m_index = index;

            m_icon.sprite = icon;
            m_name.text = name;

            // Cleared first, so inactive and non-consumable rows show no count.
            m_count.text = string.Empty;

            if (isActive == false)
            {
                m_icon.color = Color.black;
            }
            else
            {
                if (StaticDb.Instance.weapon[WeaponDbId].is_consumable.Value == 1)
                { 
                    foreach( var it in Reseption.RcClient.Instance.Rc.Items)
                    {
                        if (it.weapon_id.Value == WeaponDbId)
                        {
                            m_count.text = it.count.Value.ToString();
                            break;
                        }
                    }
                }
            }


        }

        /// <summary>
        /// Leaves the text unchanged when the player owns no item of this weapon.
        /// </summary>
        public void UpdateCount()
        {
            if (StaticDb.Instance.weapon[WeaponDbId].is_consumable.Value == 1)
            {
                foreach (var it in Reseption.RcClient.Instance.Rc.Items)
                {
                    if (it.weapon_id.Value == WeaponDbId)
                    {
                        m_count.text = it.count.Value.ToString();
                        break;
                    }
                }
            }
        }

        public void OnPressToItem()
        {
            m_owner.OnClickVehicleList(m_index);
        }
    }
}
