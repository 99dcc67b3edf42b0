/*
 * Drives the hangar's chest slots end to end against the in-process server. Each test seeds an
 * account through ServerOptions, opens the hangar, and walks a slot through its states: filled,
 * then opening, then ready, then collected. It does this through the slot and info dialogs, using
 * Shown<T> to pick up the window each step should have brought up. After each step it checks both
 * the UI and the server-side Account. The tests rely on the chests in Boxes filling slots in
 * order, so the first chest is slot 0.
 */
using GameServer;
using MMO.Common.Operations;
using UI;
using UI.Boxes.OpenBoxDlg;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ChestTests : ServerStage
    {
        /// <summary>
        /// Box ids passed in ServerOptions.Boxes. In these tests the silver chest costs 17 or 18
        /// gems to finish early, and the wooden one is ready as soon as it is started.
        /// </summary>
        const int SILVER = 2;
        const int WOODEN = 1;

        /// <summary>Starts opening the chest of the first filled slot through its info dialog.</summary>
        static void StartOpening()
        {
            // Takes whichever filled slot Shown finds first; the tests below expect that to be
            // slot 0 even when two chests are present.
            Shown<BoxSlotFilledState>().OpenInfoDlg();
            Shown<BoxInfoDlg>().OpenChest();
        }

        [Fact]
        public void AChestFinishedForGemsAndCollectedShowsItsRewardsCardByCardAndTheAccountGainsThem()
        {
            // Golds are not seeded here; the assertion 1000 + m_addGold below shows the account
            // starts with 1000 golds.
            Account account = OpenHangar(new ServerOptions { StartMoney = 100, Boxes = { SILVER } });
            StartOpening();
            BoxSlotOpenState opening = Shown<BoxSlotOpenState>();
            Assert.Equal(0, account.OpeningSlot);
            // The finish-now price is checked as a range because it can be read as 17 or 18.
            Assert.InRange(int.Parse(opening.m_price.text), 17, 18);
            Assert.Contains("Chest 'Silver chest' opened!", EntryPoint.AppEntry.Instance.Log);

            opening.OpenBoxInfoDlg();
            Shown<BoxInfoDlg>().OpenChestByMoney();
            BoxSlotReadyState ready = Shown<BoxSlotReadyState>();
            // The gems spent equal that price, with the same range. The balance is kept before
            // release so the granted gems can be added to it.
            Assert.InRange(100 - account.Money, 17, 18);
            int gems = account.Money;

            // The handler must be attached before pressing open, so that the UI and account can be
            // compared with exactly what the server granted.
            Cl2Rc_TryReleaseBox.Response got = null;
            Rc.onReleaseBox += r => got = r;
            ready.OnPressOpenBox();
            Dialog dialog = Shown<Dialog>();
            Assert.Equal(1000 + got.m_addGold, account.Golds);
            Assert.Equal(gems + got.m_addMoney, account.Money);
            // -1 marks the slot as empty once the chest is collected.
            Assert.Equal(-1, account.Boxes[0]);
            // The dialog shows one card per press: gold first, then gems, then each item in
            // m_addItems order.
            Assert.Equal("+" + got.m_addGold, dialog.m_goldView.m_count.text);
            Assert.True(dialog.m_goldView.gameObject.activeSelf);
            dialog.OnPressNextItem();
            Assert.Equal("+" + got.m_addMoney, dialog.m_moneyView.m_count.text);
            Assert.True(dialog.m_moneyView.gameObject.activeSelf && !dialog.m_goldView.gameObject.activeSelf);
            Assert.NotEmpty(got.m_addItems);
            foreach (Cl2Rc_TryReleaseBox.AddItem added in got.m_addItems)
            {
                dialog.OnPressNextItem();
                // The item type picks both the static table that names it and the view that shows
                // it. Weapons use the consumable view; vehicles and custom items use the
                // skin-or-hats view.
                bool weapon = added.m_type == Cl2Rc_TryReleaseBox.EItemType.E_WEAPON;
                bool vehicle = added.m_type == Cl2Rc_TryReleaseBox.EItemType.E_VEHICLE;
                string name = weapon ? StaticDb.Instance.weapon[added.m_id].name.Value
                    : vehicle ? StaticDb.Instance.vehicle[added.m_id].name.Value
                    : StaticDb.Instance.custom_item[added.m_id].name.Value;
                Assert.Equal(name, (weapon ? dialog.m_consumableView.m_name : dialog.m_skinOrHatsView.m_name).text);
                // The id column checked matches the item type, and it must be non-null. The count
                // only needs to reach the granted amount, since the account may already have held
                // some.
                Assert.Contains(account.Items, it => (weapon ? it.weapon_id : vehicle ? it.vehicle_id : it.custom_item_id).Value == added.m_id
                    && !(weapon ? it.weapon_id : vehicle ? it.vehicle_id : it.custom_item_id).IsNull && it.count.Value >= added.m_addCount);
            }
            // One press past the last item closes the dialog.
            dialog.OnPressNextItem();
            Assert.False(dialog.gameObject.activeSelf);
            Assert.Contains("removed", EntryPoint.AppEntry.Instance.Log);
        }

        [Fact]
        public void TooFewGemsToFinishOpensTheShopAndTheChestKeepsOpening()
        {
            // 5 gems is below the 17–18 cost, so the finish request opens the gems shop instead of
            // spending.
            Account account = OpenHangar(new ServerOptions { StartMoney = 5, Boxes = { SILVER } });
            StartOpening();
            Shown<BoxSlotOpenState>().OpenBoxInfoDlg();
            Shown<BoxInfoDlg>().OpenChestByMoney();

            Shown<BuyCoinsDlg>();
            PlayUntilAnswered();
            Assert.Equal(5, account.Money);
            Assert.Equal(0, account.OpeningSlot);
            Assert.NotNull(Object.FindObjectOfType<BoxSlotOpenState>());
        }

        [Fact]
        public void OneChestOpensAtATimeAnotherIsBoughtForItsOpenCostAndNoneIsFinishedFreeBeforeItsTime()
        {
            // Two silver chests in slots 0 and 1, of which only the first is started.
            Account account = OpenHangar(new ServerOptions { StartMoney = 100, Boxes = { SILVER, SILVER } });
            StartOpening();
            Shown<BoxSlotOpenState>();
            BoxSlotFilledState second = Shown<BoxSlotFilledState>();
            // While another chest is opening, the second slot shows its locked text and no
            // tap-to-open prompt.
            Assert.True(second.m_lockedText.gameObject.activeSelf && !second.m_tapToOpen.gameObject.activeSelf);

            // Asking the server directly skips the locked UI. The server still refuses, so
            // OpeningSlot stays 0.
            Rc.BoxSlots.TryStartOpenBox(second.SlotIndex);
            PlayUntilAnswered();
            Assert.Equal(0, account.OpeningSlot);

            second.OpenInfoDlg();
            BoxInfoDlg info = Shown<BoxInfoDlg>();
            Assert.True(info.m_stateOpenOther.gameObject.activeSelf);
            // A chest that was never started costs its full price, 18, to finish at once. Buying
            // it makes slot 1 ready without changing which slot is opening.
            Assert.Equal("18", info.m_openByMoney.text);
            info.OpenChestByMoney();
            Assert.True(Stage.PlayUntil(() => Rc.BoxSlots.IsBoxReady(1)));
            Assert.Equal(100 - 18, account.Money);
            Assert.Equal(0, account.OpeningSlot);

            // Slot 0 is still counting down, so this buy must neither finish it nor take gems.
            Rc.BoxSlots.TryBuyOpenBox(0);
            PlayUntilAnswered();
            Assert.Equal(100 - 18, account.Money);
            Assert.False(account.BoxReady[0]);
        }

        [Fact]
        public void AChestWhoseCountdownRunsOutIsReadyForFree()
        {
            // With no gems, only the countdown can make this chest ready.
            Account account = OpenHangar(new ServerOptions { StartMoney = 0, Boxes = { SILVER } });
            StartOpening();
            BoxSlotOpenState opening = Shown<BoxSlotOpenState>();
            Stage.Play(10700, 100);
            // After that much play the cost has fallen to 1, yet the slot is still in its opening
            // state.
            Assert.Equal("1", opening.m_price.text);
            Assert.NotNull(Object.FindObjectOfType<BoxSlotOpenState>());
            // OpenEnd is written under Server.Lock, as the server reads account state on its own
            // side. The next short play then finds the countdown over.
            lock (Server.Lock)
                account.OpenEnd = System.DateTime.UtcNow;
            Stage.Play(100, 1);
            Shown<BoxSlotReadyState>();
            Assert.Equal(0, account.Money);
        }

        [Fact]
        public void AChestWithNoOpenTimeIsReadyOnceStarted()
        {
            // The wooden chest has no open time.
            Account account = OpenHangar(new ServerOptions { Boxes = { WOODEN } });
            StartOpening();
            Shown<BoxSlotReadyState>();
            // Starting it makes it ready at once: BoxReady is set and no slot is left opening
            // (-1).
            Assert.True(account.BoxReady[0]);
            Assert.Equal(-1, account.OpeningSlot);
        }
    }
}
