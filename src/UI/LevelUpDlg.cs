/*
 * Builds a level-up reward panel when it starts. It derives the player's level from current XP,
 * reads that level's reward row and shows only the reward rows whose values are set. It then lists
 * every weapon that unlocks at that level. Whoever creates the panel must assign m_root before it
 * is closed, because closing reports back through m_root and then destroys the panel.
 * RewardEndGameDlg creates it this way after a reward response flags a level-up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class LevelUpDlg : MonoBehaviour
    {
        public Text m_levelLable;
        public Image m_levelIcon;

        [Space(15)]
        public Transform m_money;
        public Text m_moneyLable;

        [Space(15)]
        public Transform m_gold;
        public Text m_goldLable;

        [Space(15)]
        public Transform m_vip;
        public Text m_vipLable;

        /// <summary>
        /// Weapon rows 1 and 2 have count labels and rows 3 and 4 have none, so Start passes rows 3
        /// and 4 a count of 0 and a null label.
        /// </summary>
        [Space(15)]
        public Transform m_weapon1;
        public Image m_weapon1Icon;
        public Text m_weapon1lable;
        public Text m_weapon1Count;

        [Space(15)]
        public Transform m_weapon2;
        public Image m_weapon2Icon;
        public Text m_weapon2lable;
        public Text m_weapon2Count;

        [Space(15)]
        public Transform m_weapon3;
        public Image m_weapon3Icon;
        public Text m_weapon3lable;

        [Space(15)]
        public Transform m_weapon4;
        public Image m_weapon4Icon;
        public Text m_weapon4lable;

        /// <summary>
        /// This window is shown only when at least one weapon has an unlock level equal to the new
        /// level, and m_newItemPref is cloned into m_newItemsList once per such weapon.
        /// </summary>
        [Space(15)]
        public Transform m_newItemsWnd;
        public Transform m_newItemsList;
        public LevelUpNewItemInf m_newItemPref;

        /// <summary>
        /// Set by whoever instantiates the dialog; OnPressClose calls it, so it must be non-null
        /// before closing.
        /// </summary>
        public SelectCharacterScreen m_root;


        ///////////////////
        // private

        void Start()
        {
            // The level is computed from XP rather than stored, and the same value indexes both
            // the reward table and the level icon array, so both need an entry for every reachable
            // level.
            var level = StaticData.Player.PlayerUtils.Xp2Level(Reseption.RcClient.Instance.Rc.Xp);
            var levelReward = StaticDb.Instance.levelup[level];

            m_levelLable.text = "Level " + level;
            m_levelIcon.sprite = LevelObjects.Factory.Instance.m_levelIcons[level];

            // Every reward row starts hidden so that only rewards with a positive amount, or a
            // weapon id above zero, turn their row on; a zero or negative amount keeps it off.
            m_money.gameObject.SetActive(false);
            m_gold.gameObject.SetActive(false);
            m_vip.gameObject.SetActive(false);
            m_weapon1.gameObject.SetActive(false);
            m_weapon2.gameObject.SetActive(false);
            m_weapon3.gameObject.SetActive(false);
            m_weapon4.gameObject.SetActive(false);

            if (levelReward.reward_money.Value > 0)
            {
                m_money.gameObject.SetActive(true);
                m_moneyLable.text = levelReward.reward_money.Value + " gems";
            }

            if (levelReward.reward_gold.Value > 0)
            {
                m_gold.gameObject.SetActive(true);
                m_goldLable.text = levelReward.reward_gold.Value + " golds";
            }

            if (levelReward.reward_vip_add.Value > 0)
            {
                m_vip.gameObject.SetActive(true);
                // The VIP bonus is shown as hours, so a value of 24 becomes "24h".
                m_vipLable.text = levelReward.reward_vip_add.Value + "h";
            }

            // A weapon field may be absent, and a present field with id 0 still leaves its row
            // hidden because InitWeapon checks id > 0.
            if (levelReward.reward_weapon_1 != null)
            {
                InitWeapon(levelReward.reward_weapon_1.Value, levelReward.reward_weapon_1_count.Value, m_weapon1, m_weapon1Icon, m_weapon1lable, m_weapon1Count);
            }

            if (levelReward.reward_weapon_2 != null)
            {
                InitWeapon(levelReward.reward_weapon_2.Value, levelReward.reward_weapon_2_count.Value, m_weapon2, m_weapon2Icon, m_weapon2lable, m_weapon2Count);
            }

            if (levelReward.reward_weapon_3 != null)
            {
                InitWeapon(levelReward.reward_weapon_3.Value, 0, m_weapon3, m_weapon3Icon, m_weapon3lable, null);
            }

            if (levelReward.reward_weapon_4 != null)
            {
                InitWeapon(levelReward.reward_weapon_4.Value, 0, m_weapon4, m_weapon4Icon, m_weapon4lable, null);
            }

            InitNewItemsList(level);
        }

        /// <summary>
        /// Shows one weapon row when id is positive, taking the name from the weapon table and the
        /// sprite from the factory by the same id. The count label is touched only when count &gt;
        /// 0: a count of 1 clears it and a count of 3 shows "3", so callers without a count label
        /// must pass 0 together with null.
        /// </summary>
        static void InitWeapon(int id, int count, Transform view, Image icon, Text lable, Text countLavle)
        {
            if (id > 0)
            {
                view.gameObject.SetActive(true);
                var weapon = StaticDb.Instance.weapon[id];
                lable.text = weapon.name.Value;

                if (count > 0)
                {
                    countLavle.text = string.Empty;
                    if (count > 1)
                    {
                        countLavle.text = count.ToString();
                    }
                }

                icon.sprite = LevelObjects.Factory.Instance.m_weapons[id].m_icon;
            }
        }

        void InitNewItemsList(Int32 level)
        {
            // Hidden first and re-shown on the first matching weapon, so a level that unlocks
            // nothing leaves the window off.
            m_newItemsWnd.gameObject.SetActive(false);

            foreach (var item in StaticDb.Instance.weapon)
            {
                if (item.Value.level.Value == level)
                {
                    m_newItemsWnd.gameObject.SetActive(true);

                    // Each match adds a new instance under the list and nothing removes earlier
                    // ones, so the list is filled once, from Start.
                    var inst = Instantiate(m_newItemPref, m_newItemsList);
                    inst.m_icon.sprite = LevelObjects.Factory.Instance.m_weapons[item.Key].m_icon;
                    inst.m_name.text = item.Value.name.Value;
                }
            }
        }

        /// <summary>
        /// Reports the level-up to the screen first, then destroys the whole dialog object.
        /// </summary>
        public void OnPressClose()
        {
            m_root.OnLevelUp();

            Destroy(gameObject);
        }
    }
}
