/*
 * Horizontal scrolling weapon picker for one slot. BeginChangeSlot adds one item for each visible
 * weapon that has a factory controller and matches the slot type, ordered by weapon level, then
 * scrolls to the slot's current weapon. Every frame Update maps the scroll position to an item.
 * When that item changes, Update switches between the select button and the info panel by
 * ownership, applies the weapon to the slot and refreshes the info view. While the mouse button is
 * up, the list eases toward the selected item.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using Core.Weapon;

using MMO.Client.Unity.Reseption;
using Reseption;


namespace UI.MechSetup
{
    public class SelectSlotWeapon : MonoBehaviour
    {
        public ScrollRect m_list;
        public Transform m_content;
        public WeaponsListItem m_itemPref;
        public WeaponInfo m_infoView;
        public bool m_shopMode = false;
        public Button m_selectBtn;
        public Transform m_info;
        public WeaponsUpgrades.WUDialog m_upgradeDlg;

        /// <summary>
        /// The slot being edited. It is set by BeginChangeSlot and receives the weapon on every
        /// change of selection.
        /// </summary>
        WeaponSlot m_currSlot;
        /// <summary>
        /// Set by Update, which BeginChangeSlot calls at its end, so it is filled before any button
        /// handler needs it.
        /// </summary>
        WeaponsListItem m_currentSelected;

        List<WeaponsListItem> m_arItems = new List<WeaponsListItem>();
        
        public void BeginChangeSlot(WeaponSlot slot)
        {
            m_currSlot = slot;
            ClearItems();
            int startItem = 0;

            // The keys are weapon levels, so going through the dictionary lists weapons from the
            // lowest level up, in the table's enumeration order within each level.
            SortedDictionary<int, List<StaticData.weapon>> sortedItems = new SortedDictionary<int, List<StaticData.weapon>>();
            foreach (var row in StaticDb.Instance.weapon)
            {
                StaticData.weapon weapon = row.Value;
                if (weapon.show_in_game.Value == 0)
                    continue;
                if (!sortedItems.ContainsKey(weapon.level.Value))
                    sortedItems.Add(weapon.level.Value, new List<StaticData.weapon>());
                sortedItems[weapon.level.Value].Add(weapon);
            }

            foreach (var row in sortedItems)
            {
                foreach (var weapon in row.Value)
                {
                    // The factory array is indexed by weapon id, so every shown weapon id must be
                    // a valid index into it.
                    WeaponController wc = LevelObjects.Factory.Instance.m_weapons[weapon.id.Value];
                    if (wc == null)
                        continue;

                    int wpType = weapon.weapon_slot_type_id.Value;
                    if (wpType != (int)slot.m_weaponSlotType)
                        continue;

                    WeaponsListItem itemObj = Instantiate(m_itemPref);
                    itemObj.Init(this, weapon.id.Value, m_arItems.Count, wc.m_icon, weapon.name.Value, RcClient.Instance.Rc.IsHaveWeapon(weapon.id.Value));
                    itemObj.transform.SetParent(m_content, false);
                    // The content width grows by the width of each item so that the scroll range
                    // covers them all. ClearItems resets it to zero.
                    float itemSize = itemObj.GetComponent<RectTransform>().rect.width;
                    RectTransform contentRect = m_content.GetComponent<RectTransform>();
                    contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x + itemSize, contentRect.sizeDelta.y);

                    m_arItems.Add(itemObj);
                    // The list opens on the slot's current weapon. If that weapon is not listed,
                    // it opens on item 0.
                    if(slot.WeaponDbId == weapon.id.Value)
                        startItem = m_arItems.Count - 1;
                }
            }

            // The position is the sibling index divided by (children - 1). The item at index 3 of
            // 5 children gives 3 / 4 = 0.75.
            m_list.horizontalNormalizedPosition = ((float)m_arItems[startItem].transform.GetSiblingIndex() / ((float)m_content.childCount - 1));
            // Calling Update here sets the selection, the slot, the buttons and the info view
            // without waiting a frame.
            Update();
        }


        public  void OnClickVehicleList(int index)
        {
            // With index 2 of 5 children: 2/4 = 0.5.
            m_list.horizontalNormalizedPosition = ((float)index / (float)((m_content.childCount - 1)));
        }

        /// <summary>
        /// Opens the dialog for the first row in the client's item list whose weapon matches the
        /// selection. If no row matches, nothing opens.
        /// </summary>
        public void OnPressOpenUpgradesDlg()
        {
            foreach (var row in RcClient.Instance.Rc.Items)
            {
                if(row.weapon_id.Value == m_currentSelected.WeaponDbId)
                {
                    m_upgradeDlg.gameObject.SetActive(true);
                    m_upgradeDlg.Init(row);
                    break;
                }
            }
        }

        /// <summary>
        /// Hides the picker and applies the current selection to the slot once more.
        /// </summary>
        public void OnPressClose()
        {
            this.gameObject.SetActive(false);
            m_currSlot.SetWeapon(m_currentSelected.WeaponDbId, RcClient.Instance.Rc.IsHaveWeapon(m_currentSelected.WeaponDbId), true);
        }
		public void SaveSelection()
		{
			m_currSlot.SetWeapon(m_currentSelected.WeaponDbId, RcClient.Instance.Rc.IsHaveWeapon(m_currentSelected.WeaponDbId), true);
		}
        void ClearItems()
        {
            foreach (WeaponsListItem item in m_arItems)
            {
                // Destroy takes effect only at the end of the frame, so detaching first takes the
                // item out of the content at once. childCount is then already right for the
                // position math of a list rebuilt in the same frame.
                item.transform.SetParent(null, false);
                GameObject.Destroy(item.gameObject);
            }
            m_arItems.Clear();

            RectTransform contentRect = m_content.GetComponent<RectTransform>();
            contentRect.sizeDelta = new Vector2(0.0f, contentRect.sizeDelta.y);
        }

        void Update()
        {
            // Rounds the scroll position to the nearest child index. For example, with 5 children
            // and a position of 0.6: 0.6 * 4 + 0.5 = 2.9, which gives index 2.
            int selectedIndex = (int)((m_list.horizontalNormalizedPosition * ((float)m_content.childCount - 1)) + 0.5f);
            // Keeps the index on the last item when the position is past 1 or the content has more
            // children than items.
            if (selectedIndex >= m_arItems.Count)
                selectedIndex = m_arItems.Count - 1;

            if (m_arItems[selectedIndex] != null)
                m_arItems[selectedIndex].UpdateCount();

            if (m_currentSelected != m_arItems[selectedIndex])
            {
                m_currentSelected = m_arItems[selectedIndex];
                // In shop mode the select button and the info panel are left as they are.
                if(!m_shopMode)
                {
                    if (RcClient.Instance.Rc.IsHaveWeapon(m_currentSelected.WeaponDbId))
                    {
                        m_selectBtn.gameObject.SetActive(true);
                        m_info.gameObject.SetActive(false);
                    }
                    else
                    {
                        m_selectBtn.gameObject.SetActive(false);
                        m_info.gameObject.SetActive(true);
                    }
                }

				// Every change of the item under the scroll applies that weapon and its ownership
				// flag to the slot, so the slot follows the scrolling.
				m_currSlot.SetWeapon(m_currentSelected.WeaponDbId, RcClient.Instance.Rc.IsHaveWeapon(m_currentSelected.WeaponDbId), true);
                    m_infoView.UpdateData(m_currentSelected.WeaponDbId, m_currentSelected.m_icon, this);
            }

            // With the mouse up, each frame covers 10% of the remaining distance to the selected
            // item, which settles the list on it.
            if (!Input.GetMouseButton(0)) 
            {
                m_list.horizontalNormalizedPosition = Mathf.Lerp(m_list.horizontalNormalizedPosition, ((float)m_currentSelected.transform.GetSiblingIndex() / ((float)m_content.childCount - 1)), 0.1f);
            }
        }
    }
}
