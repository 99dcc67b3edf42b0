using MMO.DbProxy.StaticData;
using StaticData.Upgrades;
using UI.MechSetup;
using UI.WeaponsUpgrades;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// What the hangar's scene file holds on the weapons page besides its wired references: one
    /// WeaponSlot per slot type under the slot root, named after it, the stat rows of the weapon
    /// info (shown, as no script shows it) and its buy button's click, one row per upgrade type in
    /// the upgrade dialog, and each label under the panel it belongs to, named after what it shows.
    /// The slot and row templates are wired as the scene's references are.
    /// </summary>
    public class WeaponsPage : MonoBehaviour
    {
        public SetupWeapons m_page;
        public UI.UpgradeMiniWidget m_miniWidget;
        public UI.MechSetup.WeaponSlot m_slot;
        public WUElement m_element;

        void Awake()
        {
            m_page.m_mechView.gameObject.SetActive(true);
            for (EWeaponSlotType type = EWeaponSlotType.AUTO1; type <= EWeaponSlotType.AUTO2; type++)
            {
                UI.MechSetup.WeaponSlot slot = Instantiate(m_slot, m_page.m_slotRoot.transform);
                slot.m_weaponSlotType = type;
                slot.gameObject.SetActive(true);
                slot.name = type.ToString();
                Name(slot.gameObject, slot.name);
            }

            Name(m_page.m_selectWeapon.m_itemPref.gameObject, "item");
            WeaponInfo info = m_page.m_selectWeapon.m_infoView;
            info.gameObject.SetActive(true);
            Name(info.gameObject, "info");
            info.m_params = new ParamInfo[(int)ParamInfo.EParamType.COOLDOWN + 1];
            for (int i = 0; i < info.m_params.Length; i++)
            {
                Text value = new GameObject(((ParamInfo.EParamType)i).ToString(), typeof(Text)).GetComponent<Text>();
                value.transform.SetParent(info.transform, false);
                info.m_params[i] = new ParamInfo { m_type = (ParamInfo.EParamType)i, m_obj = value.transform, m_value = value };
            }
            info.m_levelRequaredText.transform.SetParent(info.m_levelRequared, false);
            info.m_buyCount.transform.SetParent(info.m_packInfo, false);
            info.m_price.transform.SetParent(info.m_buyBtn.transform, false);
            info.m_buyBtn.onClick.AddListener(info.OnPressTryBuy);

            WUDialog dialog = m_page.m_selectWeapon.m_upgradeDlg;
            dialog.m_elements = new WUElement[(int)EUpgradeType.eENGINE + 1];
            for (int i = 0; i < dialog.m_elements.Length; i++)
            {
                dialog.m_elements[i] = Instantiate(m_element, dialog.transform);
                dialog.m_elements[i].m_type = (EUpgradeType)i;
                Name(dialog.m_elements[i].gameObject, ((EUpgradeType)i).ToString());
            }

            m_miniWidget.m_timer.transform.SetParent(m_miniWidget.m_stateUpgrade, false);
            m_miniWidget.m_price.transform.SetParent(m_miniWidget.m_stateUpgrade, false);
            Name(m_miniWidget.gameObject, "upgrade");
        }

        /// <summary>Names the labels under an object after what it stands for ("AUTO1 name").</summary>
        static void Name(GameObject row, string what)
        {
            foreach (Text text in row.GetComponentsInChildren<Text>(true))
                text.name = what + " " + text.name.Substring(2);
        }
    }
}
