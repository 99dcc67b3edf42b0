/*
 * Plays the hangar's weapons page against the server: picking and previewing a weapon for a slot,
 * buying one, running and finishing upgrades, and refusing a weapon above the player's level. Each
 * test opens the hangar on a fresh account and drives the page through its press handlers. It then
 * plays simulated time until the client's Rc state matches, and compares that with the server's
 * Account, whose fields are touched only under Server.Lock. OpenSlot must come first to bring up
 * the picker that Pick then works on.
 */
using System;
using System.Linq;
using Core.Weapon;
using GameServer;
using MMO.DbProxy.StaticData;
using StaticData.Upgrades;
using UI;
using UI.MechSetup;
using UI.WeaponsUpgrades;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponsTests : ServerStage
    {
        /// <summary>
        /// Weapon db ids; the machine gun is the default weapon a new account owns.
        /// </summary>
        const int RIFLE = 14;
        const int SHOTGUN = 15;
        const int MACHINE_GUN = (int)EConst.DEFAULT_WEAPON_ID;

        /// <summary>
        /// Opens the weapons page, lets its slots' equip replies bring the account in, and opens
        /// the picker of a slot.
        /// </summary>
        static SelectSlotWeapon OpenSlot(EWeaponSlotType type)
        {
            Hangar.OnPressOpenBuyWeapons();
            // The slots' equip replies must arrive before a slot is opened, so this waits for the
            // server to answer.
            PlayUntilAnswered();
            Hangar.m_weaponsPage.Slots.First(s => s.m_weaponSlotType == type).OnPressChange();
            Stage.Play(0.1f);
            return Hangar.m_weaponsPage.m_selectWeapon;
        }

        /// <summary>Taps the weapon in the picker's list, which selects and previews it.</summary>
        static void Pick(SelectSlotWeapon picker, int weaponId)
        {
            // Finds the list entry by weapon db id and taps it; First throws if the weapon is not
            // listed.
            picker.m_content.GetComponentsInChildren<WeaponsListItem>().First(i => i.WeaponDbId == weaponId).OnPressToItem();
            Stage.Play(0.1f);
        }

        static string ViewName(Transform mount)
        {
            // Inactive views are included, and the name is the clone name, such as
            // WeaponView14(Clone) for the rifle.
            return mount.GetComponentInChildren<WeaponView>(true).name;
        }

        [Fact]
        public void PickingAnOwnedWeaponEquipsItAtTheServerAndOnThePreview()
        {
            Account account = OpenHangar();
            StaticData.item rifle;
            lock (Server.Lock)
                rifle = Server.Accounts.AddItem(account, RIFLE, 1);

            SelectSlotWeapon picker = OpenSlot(EWeaponSlotType.AUTO1);
            // Before any pick, the preview shows the equipped machine gun.
            Assert.Equal("WeaponView" + MACHINE_GUN + "(Clone)", ViewName(Hangar.m_weaponsPage.Mech.m_activeWeapon.transform));
            Pick(picker, RIFLE);

            Assert.Equal("WeaponView" + RIFLE + "(Clone)", ViewName(Hangar.m_weaponsPage.Mech.m_activeWeapon.transform));
            // The equip goes to the server, and the test waits until the client's AUTO1 slot holds
            // the rifle's item id.
            Assert.True(Stage.PlayUntil(() => Rc.TryGetEquipSlotValue(EWeaponSlotType.AUTO1) == rifle.id.Value));
            Assert.Equal(rifle.id.Value, account.Equip[(int)EWeaponSlotType.AUTO1]);
            Hangar.OnPressBack();
            // Back in the hangar, the vehicle's own AUTO1 mount shows the rifle too.
            Core.Weapon.WeaponSlot mount = Hangar.CurrVehicleView.m_weaponSlots.First(s => s.Type == EWeaponSlotType.AUTO1);
            Assert.Equal("WeaponView" + RIFLE + "(Clone)", ViewName(mount.transform));
        }

        [Fact]
        public void ThePickerSelectsAsItScrollsSidewaysPreviewsOnEachMountAndLeavingItSettlesTheMechAndCamera()
        {
            OpenHangar();
            SetupWeapons page = Hangar.m_weaponsPage;
            Hangar.OnPressOpenBuyWeapons();
            PlayUntilAnswered();
            Vector3 home = page.m_camera.transform.localPosition;
            // The camera gets a target 10 units ahead, and the mech view's target is detached and
            // moved far off, so both are mid-move when checked.
            page.m_targetPos = home + new Vector3(0, 0, 10);
            page.m_mechView.m_target.SetParent(null);
            page.m_mechView.m_target.position = new Vector3(100, 0, 0);
            // A second visual AUTO1 mount is added to the mech, so the preview must go on every
            // mount of the slot's type.
            Core.Weapon.WeaponSlot mount = new GameObject("Mount2", typeof(Core.Weapon.WeaponSlot)).GetComponent<Core.Weapon.WeaponSlot>();
            mount.m_type = EWeaponSlotType.AUTO1;
            mount.m_visual = true;
            mount.transform.SetParent(page.Mech.transform, false);
            page.Mech.m_weaponSlots = page.Mech.m_weaponSlots.Concat(new[] { mount }).ToArray();
            UI.MechSetup.WeaponSlot slot = page.Slots.First(s => s.m_weaponSlotType == EWeaponSlotType.AUTO1);
            slot.OnPressChange();
            Stage.Play(0.1f);
            SelectSlotWeapon picker = page.m_selectWeapon;

            // Scrolling to the end selects the last weapon in the list without a tap.
            picker.m_list.horizontalNormalizedPosition = 1;
            Stage.Play(0.1f);
            Assert.Equal(picker.m_content.GetComponentsInChildren<WeaponsListItem>().Last().WeaponDbId, slot.WeaponDbId);
            Pick(picker, RIFLE);
            Assert.Equal(new[] { "WeaponView" + RIFLE + "(Clone)", "WeaponView" + RIFLE + "(Clone)" },
                page.Mech.GetComponentsInChildren<WeaponView>().Select(v => v.name));

            // the mech's slide stopped midway ends where it was going; closing stops the camera
            Assert.NotEqual(page.m_mechView.m_target.position, page.m_mechView.transform.position);
            page.m_mechView.gameObject.SetActive(false);
            Assert.Equal(page.m_mechView.m_target.position, page.m_mechView.transform.position);
            page.m_mechView.gameObject.SetActive(true);
            page.OnCloseChangeSlotDlg();
            Stage.Play(0.5f);
            // After the picker closes, the camera is back at its starting local position.
            Assert.Equal(home, page.m_camera.transform.localPosition);
        }

        [Fact]
        public void BuyingAnAffordableWeaponOwnsItAndTakesItsPriceATooDearOneOpensTheShop()
        {
            Account account = OpenHangar();
            // The account gets the xp of exp_info[2], so the level-2 shotgun is offered for sale
            // and only its price can stop it.
            lock (Server.Lock)
                account.Xp = StaticDb.Instance.exp_info[2].exp.Value;
            SelectSlotWeapon picker = OpenSlot(EWeaponSlotType.AUTO1);

            Pick(picker, RIFLE);
            // The rifle costs 500 of the 1000 starting gold, leaving 500 on both sides.
            Assert.Equal("500", picker.m_infoView.m_price.text);
            picker.m_infoView.OnPressTryBuy();
            Assert.True(Stage.PlayUntil(() => Rc.IsHaveWeapon(RIFLE)));
            Assert.Equal(500, Rc.Golds);
            Assert.Equal(500, account.Golds);
            // Buying also equips the rifle in the open AUTO1 slot.
            Assert.Equal(account.FindWeapon(RIFLE).id.Value, account.Equip[(int)EWeaponSlotType.AUTO1]);
            Assert.Null(UnityEngine.Object.FindObjectOfType<BuyCoinsDlg>());

            Pick(picker, SHOTGUN);
            picker.m_infoView.OnPressTryBuy();
            // The shotgun costs more than the 500 left, so the shop dialog opens instead of a
            // purchase.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<BuyCoinsDlg>());
            PlayUntilAnswered();
            Assert.False(Rc.IsHaveWeapon(SHOTGUN));
            Assert.Equal(500, account.Golds);
        }

        [Fact]
        public void AnUpgradeStartedAndFinishedForGemsRaisesTheLevelAndTakesThePrice()
        {
            Account account = OpenHangar();
            SelectSlotWeapon picker = OpenSlot(EWeaponSlotType.AUTO1);
            picker.OnPressOpenUpgradesDlg();
            WUElement cannon = picker.m_upgradeDlg.m_elements[(int)EUpgradeType.eCANNON];
            // Waits until the upgrade dialog has shown the cannon element.
            Assert.True(Stage.PlayUntil(() => cannon.gameObject.activeSelf));

            cannon.OnPressUpgrade();
            Assert.True(Stage.PlayUntil(() => Rc.ActiveUpgrade != null));
            // Starting the upgrade took 200 of the 1000 gold.
            Assert.Equal(800, account.Golds);
            // Once a second has passed on both clocks, both ask 4 of the 5 gems.
            Assert.True(Stage.PlayUntil(() => cannon.m_price.text == "4"));
            // Just under ten minutes remain, so the timer reads 0:09:5 followed by a digit.
            Assert.StartsWith("0:09:5", cannon.m_time.text);
            UpgradeMiniWidget widget = UnityEngine.Object.FindObjectOfType<UpgradeMiniWidget>();
            Assert.True(Stage.PlayUntil(() => widget.m_timer.text.StartsWith("0:09:5") && widget.m_price.text == "4"));
            cannon.OnPressFinish();

            Assert.True(Stage.PlayUntil(() => Rc.ActiveUpgrade == null));
            // The 30 starting gems less the 4 spent leave 26.
            Assert.Equal(26, account.Money);
            Assert.Equal(26, Rc.Money);
            Assert.Equal(1, account.FindWeapon(MACHINE_GUN).upgrade_gun.Value);
            Assert.Equal(1, Rc.Items.First(i => i.weapon_id.Value == MACHINE_GUN).upgrade_gun.Value);
            Assert.Equal("1", cannon.m_level.text);
            Pick(picker, RIFLE);
            // Picking away and back rebuilds the info view, whose range now reflects cannon level
            // 1.
            Pick(picker, MACHINE_GUN);
            Assert.Equal("88", picker.m_infoView.m_params[(int)ParamInfo.EParamType.RANGE].m_value.text);
        }

        [Fact]
        public void TheMiniWidgetOpensTheRunningUpgradeAndEndsItFreeWhenItsTimeIsOver()
        {
            Account account = OpenHangar();
            UpgradeMiniWidget widget = UnityEngine.Object.FindObjectOfType<UpgradeMiniWidget>();
            int itemId = account.FindWeapon(MACHINE_GUN).id.Value;
            // The armor upgrade is started with a direct request rather than through the page.
            MMO.Client.Unity.Operations.Cl2Rc_TryStartUpgrade.SendRequest(Rc, EUpgradeType.eARMOR, itemId, false, null);
            Assert.True(Stage.PlayUntil(() => Rc.ActiveUpgrade != null));

            widget.OnPressShowUpgrade();
            WUDialog dialog = Hangar.m_weaponsPage.m_selectWeapon.m_upgradeDlg;
            Assert.True(dialog.gameObject.activeInHierarchy);
            // The dialog opens on the machine gun, the weapon being upgraded.
            Assert.Same(LevelObjects.Factory.Instance.GetWeaponSprite(MACHINE_GUN), dialog.m_icon.sprite);

            // The start is moved 600 seconds back, so the upgrade's time has run out on the
            // server's clock.
            lock (Server.Lock)
                account.UpgradeStart = DateTime.UtcNow.AddSeconds(-600);
            widget.gameObject.SetActive(false);
            // Turning the widget off and on runs its enable path again, after which the upgrade
            // ends without gems, so money stays at 30.
            widget.gameObject.SetActive(true);

            Assert.True(Stage.PlayUntil(() => Rc.ActiveUpgrade == null));
            Assert.Equal(1, account.FindWeapon(MACHINE_GUN).upgrade_armor.Value);
            Assert.Equal(30, account.Money);
        }

        [Fact]
        public void AWeaponAboveThePlayersLevelShowsItsLevelAndTheServerRefusesIt()
        {
            Account account = OpenHangar();
            SelectSlotWeapon picker = OpenSlot(EWeaponSlotType.AUTO1);
            Pick(picker, SHOTGUN);
            // The shotgun needs level 2 and the new account is below it, so the buy button is
            // hidden.
            Assert.Equal("Requires level 2", picker.m_infoView.m_levelRequaredText.text);
            Assert.False(picker.m_infoView.m_buyBtn.gameObject.activeSelf);

            bool? success = null;
            // The purchase is sent straight to the server to show that the server refuses it on
            // its own.
            MMO.Client.Unity.Operations.Cl2Rc_TryBuyWeapon.SendRequest(Rc, SHOTGUN, (h, ret) =>
                success = ((MMO.Common.Operations.Cl2Rc_TryBuyWeapon.Response)h.GetResponse()).m_success);
            Assert.True(Stage.PlayUntil(() => success != null));
            Assert.False(success.Value);
            Assert.Null(account.FindWeapon(SHOTGUN));
            // The refused purchase leaves the 1000 gold untouched.
            Assert.Equal(1000, account.Golds);
        }
    }
}
