using System;
using MMO.DbProxy.StaticData;
using UI;
using UI.HardShop;
using UnityEngine;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// What the hangar's scene file holds for its chests, shop and offers beyond blank
    /// placeholders: the chest slots by index, the freedom pack banner beside the starter pack's,
    /// the promo banner, and the shop dialog's rows (a store product each, a free reward each).
    /// The last root of "MechAngar": it sets them up as it wakes, before any Start runs.
    /// </summary>
    public class HangarShop : MonoBehaviour
    {
        /// <summary>The remote setting that turns the promo banner on.</summary>
        public const string PROMO_KEY = "Promo_OpenTank";

        void Awake()
        {
            // Each slot its own states: slots 2 to 4 are copies of the first (their placeholders
            // share its states).
            BoxSlotsPanel slots = FindObjectOfType<BoxSlotsPanel>();
            foreach (BoxSlot placeholder in new[] { slots.m_slot2, slots.m_slot3, slots.m_slot4 })
                Destroy(placeholder.gameObject);
            slots.m_slot2 = Copy(slots.m_slot1, "m_slot2", s => s.m_slotIndex = 1);
            slots.m_slot3 = Copy(slots.m_slot1, "m_slot3", s => s.m_slotIndex = 2);
            slots.m_slot4 = Copy(slots.m_slot1, "m_slot4", s => s.m_slotIndex = 3);
            Copy(FindObjectOfType<StarterPackBanner>(), "FreedomPackBanner", b => b.m_packType = ESalePackType.FreedomPack);

            PromoBannersManager promo = FindObjectOfType<PromoBannersManager>();
            PromoBanner banner = Scenes.Add<PromoBanner>(promo.transform, "PromoBanner");
            banner.gameObject.SetActive(false);
            banner.m_enableKey = PROMO_KEY;
            banner.m_type = EBannerType.OpenTank;
            banner.m_tankId = 6;
            banner.m_maxShowCount = 2;
            banner.m_maxShowDelay = 3;
            Scenes.Add<Button>(banner.transform, "Close");
            promo.m_banners = new[] { banner };
            promo.m_bg.gameObject.SetActive(false);

            BuyCoinsDlg shop = FindObjectOfType<SelectCharacterScreen>().m_buyGoldsDlgPref;
            foreach (BuyGemsItem.EProducts product in Enum.GetValues(typeof(BuyGemsItem.EProducts)))
            {
                bool gems = product <= BuyGemsItem.EProducts.GOLDS_PACK_MICRO;
                BuyGemsItem item = Scenes.Add<BuyGemsItem>(gems ? shop.m_buyMoneyDlg : shop.m_buyGoldsDlg, product.ToString());
                item.gameObject.AddComponent<Button>();
                item.m_owner = shop;
                item.m_product = product;
                item.m_isGemsItem = gems;
                item.m_saleWnd = Scenes.Add<Transform>(item.transform, "m_saleWnd");
                item.m_timer = Scenes.Add<Text>(item.transform, "m_timer");
                item.m_price = Scenes.Add<Text>(item.transform, "m_price");
                item.m_x10 = Scenes.Add<Transform>(item.transform, "m_x10");
                item.m_x15 = Scenes.Add<Transform>(item.transform, "m_x15");
                item.m_x20 = Scenes.Add<Transform>(item.transform, "m_x20");
            }
            foreach (string name in new[] { "FB_LIKE", "TW_LIKE", "REWARDED_VIDEO" })
            {
                FollowItem item = Scenes.Add<FollowItem>(shop.m_freeMoneyDlg, name);
                item.m_event = (EAccountEvents)Enum.Parse(typeof(EAccountEvents), name);
                item.m_waitTime = Scenes.Add<Text>(item.transform, "m_waitTime");
                item.m_lock = Scenes.Add<Transform>(item.transform, "m_lock");
                item.m_wait = Scenes.Add<Transform>(item.transform, "m_wait");
            }
        }

        /// <summary>
        /// A copy of the original beside it, as active as the original, set up before it wakes.
        /// </summary>
        static T Copy<T>(T original, string name, Action<T> setUp) where T : Component
        {
            GameObject asleep = new GameObject(name);
            asleep.SetActive(false);
            T copy = Instantiate(original, asleep.transform);
            copy.name = name;
            copy.gameObject.SetActive(original.gameObject.activeSelf);
            setUp(copy);
            copy.transform.SetParent(original.transform.parent, false);
            Destroy(asleep);
            return copy;
        }
    }
}
