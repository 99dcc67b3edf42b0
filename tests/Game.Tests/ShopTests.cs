/*
 * Exercises the shop: gold bought for gems, chests bought and opened, store purchases through
 * Unity IAP with the server's grants, free rewards and time-limited offers. Tap finds a product's
 * button by its enum name on the gems or gold page. Delivered has the billing module deliver the
 * next purchase and confirms the receipt check refused it. PastTheReceiptCheck then hands that
 * same purchase to IAP with a receipt built here, so the grant runs. A purchase meant to be
 * granted goes through both helpers in that order; one meant to be refused goes through Delivered
 * alone.
 */
using System;
using GameServer;
using MMO.Client.Unity.Operations;
using MMO.DbProxy.StaticData;
using UI;
using UI.HardShop;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Purchasing.StandIn;
using UnityEngine.UI;
using Utils;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ShopTests : ServerStage
    {
        /// <summary>Taps a store product on the shop's gems or gold page.</summary>
        static void Tap(BuyCoinsDlg shop, BuyGemsItem.EProducts product)
        {
            // Products up to GOLDS_PACK_MICRO in enum order sit on m_buyMoneyDlg. The rest need
            // the gold page opened and a short play before their button can be found.
            bool gems = product <= BuyGemsItem.EProducts.GOLDS_PACK_MICRO;
            if (!gems)
            {
                shop.OnPressOpenGoldPage();
                Stage.Play(0.1f);
            }
            (gems ? shop.m_buyMoneyDlg : shop.m_buyGoldsDlg).Find(product.ToString()).GetComponent<Button>().OnPointerClick(null);
        }

        /// <summary>
        /// Has the store deliver the purchase the action makes, and returns it; the receipt check
        /// refuses it (no store key validates a receipt).
        /// </summary>
        static PurchaseEventArgs Delivered(Action buy)
        {
            // The last delivered purchase is kept so the assertion can prove a new one arrived.
            PurchaseEventArgs before = Billing.LastDelivered;
            Billing.DeliverNextPurchase();
            buy();
            Assert.NotSame(before, Billing.LastDelivered);
            // The log must end with the refusal followed by this product's completion, which ties
            // the refusal to this purchase.
            Assert.EndsWith("Invalid receipt, not unlocking content" + Environment.NewLine + "UnityPurchasing: "
                + Billing.LastDelivered.purchasedProduct.definition.id + " delivered, Complete", EntryPoint.AppEntry.Instance.Log.TrimEnd());
            PlayUntilAnswered();
            return Billing.LastDelivered;
        }

        /// <summary>Hands a delivered purchase to the grant as if its receipt had passed the check.</summary>
        static void PastTheReceiptCheck(PurchaseEventArgs purchase)
        {
            // A new GUID per call gives each purchase handed over its own transaction id.
            // OnTransactionComplite must return true.
            Assert.True(IAP.Instance.OnTransactionComplite(purchase, new GooglePlayReceipt(purchase.purchasedProduct.definition.id, Guid.NewGuid().ToString("N"), "token")));
            PlayUntilAnswered();
        }

        [Fact]
        public void GoldBoughtForGemsChangesBothWhileTooFewGemsOrAnAmountOffThePriceTableBuyNothing()
        {
            // 300 gems to start. 2500 gold costs 250 gems, leaving 50 gems and 3500 gold on both
            // server and client.
            Account account = OpenHangar(new ServerOptions { StartMoney = 300 });
            BuyCoinsDlg shop = OpenShop();
            shop.OnPressOpenGoldPage();
            shop.OnPressBuyGold(2500);
            Assert.True(Stage.PlayUntil(() => !shop.gameObject.activeSelf));
            Assert.Equal(50, account.Money);
            Assert.Equal(3500, account.Golds);
            Assert.Equal(50, Rc.Money);
            Assert.Equal(3500, Rc.Golds);

            OpenShop().OnPressOpenGoldPage();
            // With only 50 gems, 7500 gold can't be bought, so the shop switches to the gems page.
            shop.OnPressBuyGold(7500);
            Assert.True(shop.m_buyMoneyDlg.gameObject.activeSelf && !shop.m_buyGoldsDlg.gameObject.activeSelf);
            // Direct requests for amounts not in the price table, 25000 and 100, change neither
            // balance.
            foreach (int gold in new[] { 25000, 100 })
                Cl2Sv_BuyGolds.SendRequest(Rc, string.Empty, string.Empty, gold, true, string.Empty, string.Empty, null);
            PlayUntilAnswered();
            Assert.Equal(50, account.Money);
            Assert.Equal(3500, account.Golds);
        }

        [Fact]
        public void AChestBoughtInTheShopIsOpenedForItsCost()
        {
            Account account = OpenHangar(new ServerOptions { StartMoney = 50 });
            BuyCoinsDlg shop = OpenShop();
            shop.OnPressOpenBoxPage();
            // Chest 2 is bought and finished at once. Money ends between 50 − 18 + 3 and 50 − 18 +
            // 10, and golds rise above 1000.
            shop.OnPressBuyBox(2);
            Object.FindObjectOfType<BoxInfoDlg>().OpenChestByMoney();
            UI.Boxes.OpenBoxDlg.Dialog dialog = Hangar.m_openBox;
            Assert.True(Stage.PlayUntil(() => dialog.gameObject.activeSelf));
            Assert.InRange(account.Money, 50 - 18 + 3, 50 - 18 + 10);
            Assert.True(account.Golds > 1000);
        }

        [Fact]
        public void AStorePurchaseFailsUnpaidAndOneDeliveredIsRefusedByTheReceiptCheckWithNoGrant()
        {
            Account account = OpenHangar();
            BuyCoinsDlg shop = OpenShop();
            // No purchase was set to be delivered, so both requests end as not paid and the wait
            // overlay closes. The VIP 7 price is shown as $0.99.
            Tap(shop, BuyGemsItem.EProducts.GOLDS_PACK_SMALL);
            shop.OnPressBuyVIP(7);
            Assert.Contains("cube.smallbox not paid", EntryPoint.AppEntry.Instance.Log);
            Assert.Contains("vip_7 not paid", EntryPoint.AppEntry.Instance.Log);
            Assert.False(shop.m_waitIAP.gameObject.activeSelf);
            Assert.Equal("$0.99", shop.m_vip7Price.text);

            // Purchases refused by the receipt check grant nothing: 30 gems, 1000 golds and no VIP
            // remain.
            Delivered(() => OpenShop().OnPressBuyVIP(30));
            Delivered(() => Tap(OpenShop(), BuyGemsItem.EProducts.SOFT_PACK_BIG));
            Assert.Equal(30, account.Money);
            Assert.Equal(1000, account.Golds);
            Assert.False(Rc.IsVip);
        }

        [Fact]
        public void PastTheReceiptCheckGemPacksVipAndTheStarterPackReachTheServerGrant()
        {
            Account account = OpenHangar();
            BuyCoinsDlg shop = OpenShop();
            // The first small pack grants 1000 gems and sets the small_x20 sale flag. The second
            // gives 750 and sets small_x15, and the third gives 500.
            PastTheReceiptCheck(Delivered(() => Tap(shop, BuyGemsItem.EProducts.GOLDS_PACK_SMALL)));
            Assert.Equal(30 + 1000, account.Money);
            Assert.Contains("Analytics event iap_complite packId=cube.smallbox, price=0.99, currency=USD, ", EntryPoint.AppEntry.Instance.Log);
            Assert.True(Rc.Sales.small_x20 && account.Sales.small_x20);
            PastTheReceiptCheck(Delivered(() => Tap(OpenShop(), BuyGemsItem.EProducts.GOLDS_PACK_SMALL)));
            Assert.Equal(30 + 1000 + 750, account.Money);
            Assert.True(Rc.Sales.small_x15);
            PastTheReceiptCheck(Delivered(() => Tap(OpenShop(), BuyGemsItem.EProducts.GOLDS_PACK_SMALL)));
            Assert.Equal(30 + 1000 + 750 + 500, account.Money);

            PastTheReceiptCheck(Delivered(() => OpenShop().OnPressBuyVIP(7)));
            // Seven days of VIP. About a second later the timer reads 6d 23:59.
            Assert.InRange((account.VipEnd - DateTime.UtcNow).TotalDays, 6.9, 7);
            Assert.True(Rc.IsVip);
            Stage.Play(1.1f);
            Assert.StartsWith("6d 23:59:", Object.FindObjectOfType<VipTimer>().m_text.text);

            StarterPackBanner starter = Object.FindObjectOfType<StarterPackBanner>();
            PastTheReceiptCheck(Delivered(starter.OnPressBuy));
            // The starter pack banner hides and stops taking input. Weapons 54 and 55 are equipped
            // in the head-armor and heal slots, and the banner stays hidden after a hangar reload.
            PlayUntilAnswered();
            Assert.Equal(0f, starter.m_canvasGroup.alpha);
            Assert.False(starter.m_canvasGroup.blocksRaycasts || starter.m_canvasGroup.interactable);
            Assert.Equal(account.FindWeapon(54).id.Value, Rc.TryGetEquipSlotValue(EWeaponSlotType.ARMOR_HEAD));
            Assert.Equal(account.FindWeapon(55).id.Value, Rc.TryGetEquipSlotValue(EWeaponSlotType.Heal));
            Application.LoadLevel("MechAngar");
            Stage.Play(0.5f);
            Assert.Equal(0f, Object.FindObjectOfType<StarterPackBanner>().m_canvasGroup.alpha);
        }

        [Fact]
        public void ABundleBoughtPastTheReceiptCheckIsGrantedAndEquipped()
        {
            Account account = OpenHangar();
            // Waits for the server's bundle answer before reading the bundle strip.
            PlayUntilAnswered();
            Bundles strip = Object.FindObjectOfType<Bundles>();
            Assert.True(strip.starterBundle.gameObject.activeSelf && strip.rotateBundle.gameObject.activeSelf);
            Assert.Equal("Starter bundle", strip.starterBundle.name.text);
            // The starter bundle's timer starts just under 3 days.
            Assert.StartsWith("2d 23:59:", strip.starterBundle.timer.text);
            strip.starterBundle.OnClick();
            BundleDlg dialog = Object.FindObjectOfType<BundleDlg>();
            Assert.Equal("Starter bundle", dialog.name.text);

            // The first buy is not delivered and ends unpaid; the second is delivered and passed
            // through the receipt check.
            dialog.OnBuy_Click();
            Assert.Contains("bundle_starter not paid", EntryPoint.AppEntry.Instance.Log);
            PastTheReceiptCheck(Delivered(dialog.OnBuy_Click));
            PlayUntilAnswered();
            // The bundle adds 50 gems and 2000 gold and equips weapons 17, 24 and 55 in the slots
            // of their types. It gives 3 of weapon 55, sets hat 1 and mech 2 locally, and hides
            // both the strip entry and the dialog.
            Assert.Equal(30 + 50, account.Money);
            Assert.Equal(1000 + 2000, account.Golds);
            foreach (int weapon in new[] { 17, 24, 55 })
                Assert.Equal(account.FindWeapon(weapon).id.Value, Rc.TryGetEquipSlotValue((EWeaponSlotType)StaticDb.Instance.weapon[weapon].weapon_slot_type_id.Value));
            Assert.Equal(3, account.FindWeapon(55).count.Value);
            Assert.Equal(1, Core.LocalStorage.Instance.m_hatId);
            Assert.Equal(2, Core.LocalStorage.Instance.m_selectedMech);
            Assert.False(strip.starterBundle.gameObject.activeSelf);
            Assert.False(dialog.gameObject.activeSelf);

            bool answered = false;
            // Asking for bundles again returns no starter bundle, shown as id -1.
            Rc.GetBundles((h, ret) => answered = true);
            Assert.True(Stage.PlayUntil(() => answered));
            Assert.Equal(-1, Rc.StarterBundle.id);
        }

        [Fact]
        public void AFreeRewardIsGrantedOnceAndThenLockedForItsWait()
        {
            Account account = OpenHangar();
            BuyCoinsDlg shop = OpenShop();
            shop.OnPressOpenFreePage();
            PlayUntilAnswered();
            FollowItem like = shop.m_freeMoneyDlg.Find("FB_LIKE").GetComponent<FollowItem>();
            FollowItem video = shop.m_freeMoneyDlg.Find("REWARDED_VIDEO").GetComponent<FollowItem>();
            // Both free items start unlocked.
            Assert.False(like.m_lock.gameObject.activeSelf || video.m_lock.gameObject.activeSelf);

            // FB_LIKE grants 5 gems once; a second press adds nothing.
            like.OnPress();
            PlayUntilAnswered();
            Assert.Equal(35, account.Money);
            like.OnPress();
            PlayUntilAnswered();
            Assert.Equal(35, account.Money);

            // The rewarded video grants 2 more gems. Repeating it, through the button or by a
            // direct request, adds nothing.
            video.OnPress();
            PlayUntilAnswered();
            Assert.Equal(37, account.Money);
            Assert.Contains("AdsManager::ShowRewarded - success", EntryPoint.AppEntry.Instance.Log);
            video.OnPress();
            Cl2Rc_TryExecAccountEvent.SendRequest(Rc, (int)EAccountEvents.REWARDED_VIDEO, false, null);
            PlayUntilAnswered();
            Assert.Equal(37, account.Money);

            // Leaving the free page and coming back refreshes it, and both items are now locked.
            // The video's wait then reads 30:00 or just under.
            shop.OnPressOpenMoneyPage();
            shop.OnPressOpenFreePage();
            PlayUntilAnswered();
            Assert.True(like.m_lock.gameObject.activeSelf && video.m_lock.gameObject.activeSelf);
            Stage.Play(0.1f);
            Assert.Matches("^0:(30:00|29:5)", video.m_waitTime.text);
        }

        [Fact]
        public void OffersShowTheSaleTheStarterPackByAccountAgeAndThePromoBannerUntilClosed()
        {
            ServerOptions options = new ServerOptions();
            // A one-hour offer placed in the store with the value X2.
            options.Offers.Add(new SpecialOffer { Name = "Gems sale", End = DateTime.UtcNow.AddHours(1), Place = "@STORE", Value = "X2" });
            Account account = OpenHangar(options);
            PlayUntilAnswered();
            ShopBtnWithOffer badge = Object.FindObjectOfType<ShopBtnWithOffer>();
            Assert.True(badge.m_offerWnd.gameObject.activeSelf);
            Assert.Equal("Gems sale", badge.m_offerName.text);
            Assert.StartsWith("0:59:", badge.m_timer.text);

            BuyCoinsDlg shop = OpenShop();
            BuyGemsItem pack = shop.m_buyMoneyDlg.Find("GOLDS_PACK_MEDIUM").GetComponent<BuyGemsItem>();
            Assert.True(pack.m_saleWnd.gameObject.activeSelf && pack.m_x20.gameObject.activeSelf);
            // The gems pack shows its sale marks. Buying SOFT_PACK_SMALL ends at 1000 + 2 × 2500
            // golds.
            PastTheReceiptCheck(Delivered(() => Tap(shop, BuyGemsItem.EProducts.SOFT_PACK_SMALL)));
            Assert.Equal(1000 + 2 * 2500, account.Golds);

            // For this account only the StarterPack banner is visible; the others have alpha 0.
            foreach (StarterPackBanner banner in Object.FindObjectsOfType<StarterPackBanner>())
                Assert.Equal(banner.m_packType == ESalePackType.StarterPack ? 1f : 0f, banner.m_canvasGroup.alpha);

            PromoBannersManager promo = Object.FindObjectOfType<PromoBannersManager>();
            Assert.NotNull(Object.FindObjectOfType<PromoBanner>());
            Assert.True(promo.m_bg.gameObject.activeSelf);
            // Closing removes the promo banner, and it does not come back after a hangar reload.
            promo.OnPressClose();
            Assert.Null(Object.FindObjectOfType<PromoBanner>());
            Application.LoadLevel("MechAngar");
            Stage.Play(0.5f);
            Assert.Null(Object.FindObjectOfType<PromoBanner>());
        }
    }
}
