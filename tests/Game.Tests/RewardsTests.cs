/*
 * Checks what the hangar shows from server-driven state: queued battle rewards and the level-up
 * window, the top-players board and its refresh timer, the social window and friend requests, the
 * buy-armor tutorial, and ads. Rewards are seeded through ServerOptions and appear in
 * RewardEndGameDlg on entry; ShownReward and TakeLevelUpReward wrap the wait-and-take steps
 * several tests share. Reopen hides the top board, lets time pass and shows it again, and Rows
 * turns a row set into "position name xp" strings for comparison. AdsShown counts ad calls in the
 * application log, which is shared by all tests.
 */
using System;
using System.Linq;
using GameServer;
using MMO.Client.Unity.Operations;
using UI;
using UI.HardShop;
using UI.MechSetup;
using UI.Social;
using UI.Tutorial;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class RewardsTests : ServerStage
    {
        /// <summary>
        /// Builds options with a single queued reward; callers may add more rewards to the returned
        /// options.
        /// </summary>
        static ServerOptions WithReward(int gold, int xp, int boxId)
        {
            ServerOptions options = new ServerOptions();
            options.Rewards.Add(new Reward { Gold = gold, Xp = xp, BoxId = boxId });
            return options;
        }

        /// <summary>Waits for the post-battle reward window to show its reward.</summary>
        static RewardEndGameDlg ShownReward()
        {
            RewardEndGameDlg dlg = Object.FindObjectOfType<RewardEndGameDlg>();
            // The dialog object is present from the start, and its m_view turns on once a reward
            // is shown.
            Assert.True(Stage.PlayUntil(() => dlg.m_view.gameObject.activeSelf));
            return dlg;
        }

        /// <summary>Takes the reward on show, which raises the level, and waits for the level-up window.</summary>
        static LevelUpDlg TakeLevelUpReward()
        {
            // The short play after the window appears lets it settle before the caller reads its
            // labels.
            ShownReward().OnPressGetReward();
            LevelUpDlg up = Shown<LevelUpDlg>();
            Stage.Play(0.1f);
            return up;
        }

        [Fact]
        public void AQueuedRewardIsShownTakenOnceAndALevelUpOpensTheLevelUpWindow()
        {
            // 50 gold, 120 xp and box 1. The token is kept so the same reward can be claimed again
            // at the end.
            Account account = OpenHangar(WithReward(50, 120, 1));
            string token = account.Rewards[0].Token;
            RewardEndGameDlg dlg = ShownReward();
            Assert.Equal("50", dlg.m_rewardSilver.text);
            Assert.Equal("120", dlg.m_rewardXp.text);
            // A free slot exists, so the chest icon shows. A non-VIP sees the VIP panel dimmed to
            // 0.7 with its get-VIP button.
            Assert.True(dlg.m_boxIcon.gameObject.activeSelf);
            Assert.False(dlg.m_allSlotsBusy.gameObject.activeSelf);
            Assert.Equal(0.7f, dlg.m_vipWnd.alpha);
            Assert.True(dlg.m_getVipBtn.gameObject.activeSelf);

            LevelUpDlg up = TakeLevelUpReward();
            Assert.False(dlg.m_view.gameObject.activeSelf);
            // 120 xp reaches level 2, which grants 2 gems, 200 golds and 2 grenades. The new-item
            // names are sorted so their display order doesn't matter.
            Assert.Equal("Level 2", up.m_levelLable.text);
            Assert.Equal("2 gems", up.m_moneyLable.text);
            Assert.Equal("200 golds", up.m_goldLable.text);
            Assert.Equal("Grenade", up.m_weapon1lable.text);
            Assert.Equal("2", up.m_weapon1Count.text);
            Assert.False(up.m_weapon2.gameObject.activeSelf);
            Assert.Equal(new[] { "Armor plate", "Blade", "Mine", "Revolver", "Shield helmet", "Shotgun" },
                up.m_newItemsList.GetComponentsInChildren<LevelUpNewItemInf>().Select(i => i.m_name.text).OrderBy(n => n));
            // Starting balances are 1000 golds and 30 gems, plus the reward and level-up amounts:
            // 1000 + 50 + 200 = 1250 and 30 + 2. Box 1 lands in slot 0, and weapon 18 holds the
            // count of 2.
            Assert.Equal(120, account.Xp);
            Assert.Equal(1000 + 50 + 200, account.Golds);
            Assert.Equal(30 + 2, account.Money);
            Assert.Equal(1, account.Boxes[0]);
            Assert.Equal(2, account.FindWeapon(18).count.Value);

            // Claiming the same token again must fail and change nothing: gold stays at 1250 and
            // the reward window stays closed.
            bool? paid = null;
            Cl2Rc_GetReward.SendRequest(Rc, token,
                (handler, ret) => paid = ((MMO.Common.Operations.Cl2Rc_GetReward.Response)handler.GetResponse()).m_success);
            Assert.True(Stage.PlayUntil(() => paid.HasValue));
            Assert.False(paid.Value);
            Assert.Equal(1250, account.Golds);
            Assert.False(dlg.m_view.gameObject.activeSelf);
        }

        [Fact]
        public void WithAllSlotsBusyTheChestIsMarkedAndAVipTakesTwice()
        {
            // Two rewards: the first gives 10 gold and 5 xp with no box, the second 40 gold and 10
            // xp with box 2.
            ServerOptions options = WithReward(10, 5, 0);
            options.Rewards.Add(new Reward { Gold = 40, Xp = 10, BoxId = 2 });
            Account account = OpenHangar(options);
            // All four slots are filled before the rewards are shown, so the second reward's chest
            // has no free slot.
            account.Boxes = new[] { 1, 1, 1, 1 };
            account.VipEnd = DateTime.UtcNow.AddDays(1);

            RewardEndGameDlg dlg = ShownReward();
            // Taking the first reward brings the second up in the same dialog.
            dlg.OnPressGetReward();
            Assert.True(Stage.PlayUntil(() => dlg.m_view.gameObject.activeSelf));
            Assert.True(dlg.m_allSlotsBusy.gameObject.activeSelf);
            Assert.False(dlg.m_boxIcon.gameObject.activeSelf);
            // For a VIP the panel is at full alpha, has no buy button and shows the VIP gold for
            // this reward, +40.
            Assert.Equal(1f, dlg.m_vipWnd.alpha);
            Assert.False(dlg.m_getVipBtn.gameObject.activeSelf);
            Assert.Equal("+40", dlg.m_vipGold.text);

            dlg.OnPressGetReward();
            // A VIP takes each reward twice. Gold becomes 1000 + 2×10 + 2×40 = 1100, xp becomes
            // 2×(5 + 10) = 30, and the boxes stay as they were.
            Assert.True(Stage.PlayUntil(() => Rc.Golds == 1000 + 20 + 80));
            Assert.Equal(30, account.Xp);
            Assert.Equal(new[] { 1, 1, 1, 1 }, account.Boxes);
        }

        [Fact]
        public void TheTopShowsTheAccountsByXpWithThePlayersPlaceRefreshedByItsTimer()
        {
            Account me = OpenHangar();
            foreach (int xp in new[] { 500, 300, 100, 50, 20, 10 })
                Server.Accounts.Create("top" + xp).Xp = xp;
            TopPlayerView view = Object.FindObjectOfType<TopPlayerView>();
            Assert.True(Stage.PlayUntil(() => Rc.Top5Info.Inited));

            // With 1000 xp the player is first. Reopening after 1 s still shows the empty
            // placeholder rows. After 180 s the rows around the player arrive, with an empty row
            // above since nobody ranks higher.
            me.Xp = 1000;
            Assert.Equal(new[] { "- - -", "- - -", "- - -" }, Reopen(view, 1));
            Assert.Equal(new[] { "- - -", "1 Pilot1 1000", "2 Pilot2 500" }, Reopen(view, 180));
            Assert.Equal(new[] { "1 Pilot1 1000", "2 Pilot2 500", "3 Pilot3 300", "4 Pilot4 100", "5 Pilot5 50" }, Rows(view.m_itemsTop5));

            // Dropping to 150 xp places the player third, between 300 and 100. Another 181 s
            // passes before reopening, and the board shows the new place.
            me.Xp = 150;
            Assert.Equal(new[] { "2 Pilot3 300", "3 Pilot1 150", "4 Pilot4 100" }, Reopen(view, 181));
            Assert.Equal("1 Pilot2 500", Rows(view.m_itemsTop5)[0]);
            // After a refresh the content fades back in, so the test waits for its alpha to reach
            // 1.
            Assert.True(Stage.PlayUntil(() => view.m_content.alpha >= 1));

            // back in the hangar within the 180 s, the new board shows the cached top at once
            Application.LoadLevel("MechAngar");
            Stage.Play(0.1f);
            Assert.Equal("1 Pilot2 500", Rows(Object.FindObjectOfType<TopPlayerView>().m_itemsTop5)[0]);
        }

        /// <summary>Shows the board again after some seconds and returns its rows around the player.</summary>
        static string[] Reopen(TopPlayerView view, float seconds)
        {
            // The board is hidden for the wait and shown again. The test then waits for server
            // answers before reading the rows around the player.
            view.gameObject.SetActive(false);
            Stage.Play(seconds);
            view.gameObject.SetActive(true);
            PlayUntilAnswered();
            return Rows(view.m_itemsMyPos);
        }

        static string[] Rows(TopPlayerViewItem[] rows)
        {
            return rows.Select(r => r.m_position.text + " " + r.m_name.text + " " + r.m_xp.text).ToArray();
        }

        [Fact]
        public void TheSocialWindowSwitchesItsPagesAndTheClansTabByItsButtons()
        {
            OpenHangar();
            // The social window opens on the chat tab, showing the global chat.
            Hangar.OnPressShowSocialBtn();
            Stage.Play(0.1f);
            SocialDlg social = Hangar.m_social;
            Assert.True(social.m_tapChat.gameObject.activeSelf);
            Assert.True(social.m_chatPage.gameObject.activeSelf);
            Assert.Equal("CHAT: Global", social.m_chatPage.m_header.text);

            // Clan chat hides the chat page and reports that this account has no clan.
            social.OnPressOpenClanChat();
            Assert.False(social.m_chatPage.gameObject.activeSelf);
            Assert.Equal("You are not in the clan", social.m_header.text);

            social.OnPressOpenClan();
            Stage.Play(0.1f);
            Assert.True(social.m_tapClan.gameObject.activeSelf);
            Assert.False(social.m_tapChat.gameObject.activeSelf);
            Assert.True(social.m_clanPage.gameObject.activeSelf);
            SocialClansTab clans = Object.FindObjectOfType<SocialClansTab>();
            Assert.Equal("Top 100 clans", clans.m_header.text);
            // Buttons 1 and 2 of the clans tab switch to clan info and then to clan creation. Each
            // switch is read after a short play.
            clans.m_buttons.m_buttons[1].OnPointerClick(null);
            Stage.Play(0.1f);
            Assert.Equal("You are not in a clan.", clans.m_header.text);
            Assert.True(clans.m_clanInfo.gameObject.activeSelf);
            Assert.False(clans.m_topClans.gameObject.activeSelf);
            clans.m_buttons.m_buttons[2].OnPointerClick(null);
            Stage.Play(0.1f);
            Assert.Equal("Create clan", clans.m_header.text);
            Assert.True(clans.m_createClan.gameObject.activeSelf);

            // The find-friend dialog replaces the clan page.
            social.OnPressOpenFindFriendDlg();
            Assert.True(social.m_findFriendDlg.gameObject.activeSelf);
            Assert.False(social.m_clanPage.gameObject.activeSelf);
        }

        [Fact]
        public void AddFriendReachesTheServerAndTheButtonComesBackAfter5Seconds()
        {
            Account me = OpenHangar();
            Account other = Server.Accounts.Create("friend");
            Hangar.OnPressShowSocialBtn();
            // Selecting another account opens its info dialog.
            Hangar.m_social.OnSelectFriend(other.Id, other.Name);
            Stage.Play(0.1f);
            UserInfoDlg info = Object.FindObjectOfType<UserInfoDlg>();
            Assert.Equal(other.Name, info.m_name.text);

            // The add-friend button hides at once and stays hidden for 5 s: still hidden at 4 s,
            // back at 5 s. The request goes to the other account only, so me.FriendRequests stays
            // empty.
            info.OnPressAddToFriend();
            Assert.False(info.m_buttonAddFriend.gameObject.activeSelf);
            Assert.True(Stage.PlayUntil(() => other.FriendRequests.Contains(me.Id)));
            Stage.Play(4f);
            Assert.False(info.m_buttonAddFriend.gameObject.activeSelf);
            Stage.Play(1f);
            Assert.True(info.m_buttonAddFriend.gameObject.activeSelf);
            Assert.Empty(me.FriendRequests);
        }

        [Fact]
        public void ClosingTheLevel2WindowStartsTheBuyArmorTutorialWhichGoesOnAtEachButtonPress()
        {
            // 100 xp reaches level 2. Closing that level-up window is what starts the buy-armor
            // tutorial.
            OpenHangar(WithReward(0, 100, 0));
            SetupWeapons page = Hangar.m_weaponsPage;
            // the weapons page's armor slot, which opens the list where the armor is bought
            WeaponSlot armorSlot = Object.Instantiate(Host.CreatePrefab<WeaponSlot>("ArmorSlot"), page.m_slotRoot.transform);
            // Setting the slot type to body armor makes its list offer armor.
            armorSlot.m_weaponSlotType = MMO.DbProxy.StaticData.EWeaponSlotType.ARMOR_BODY;
            // The tutorial marks the active button by giving it a Canvas with sorting order 990.
            // Buttons without a Canvas are not marked, so the Canvas checks track which step is
            // current.
            TutorialButton buy = page.m_selectWeapon.m_infoView.m_buyBtn.GetComponent<TutorialButton>();
            TakeLevelUpReward().OnPressClose();
            Stage.Play(0.1f);

            UiTutorial tutorial = Object.FindObjectOfType<UiTutorial>();
            TutorialButton weapons = Object.FindObjectsOfType<TutorialButton>().Single(b => b.m_id == "weapons");
            Assert.Equal(990, weapons.GetComponent<Canvas>().sortingOrder);
            Assert.Null(buy.GetComponent<Canvas>());

            // Pressing the marked weapons button opens the page, removes its mark and sends a
            // tutorial_step event.
            weapons.GetComponent<Button>().OnPointerClick(null);
            Stage.Play(0.1f);
            Assert.True(page.gameObject.activeSelf);
            Assert.Null(weapons.GetComponent<Canvas>());
            Assert.Null(buy.GetComponent<Canvas>());
            AssertEventSent("tutorial_step");

            armorSlot.OnPressChange();
            // the weapon info shows beside the list (its stand-in placeholder starts hidden)
            page.m_selectWeapon.m_infoView.gameObject.SetActive(true);
            Stage.Play(0.1f);
            Assert.Equal("Armor plate", page.m_selectWeapon.m_infoView.m_name.text);
            // The buy button is marked only once the armor's info is shown.
            Assert.NotNull(buy.GetComponent<Canvas>());

            int golds = Rc.Golds;
            buy.GetComponent<Button>().OnPointerClick(null);
            // Buying spends weapon 53's price in gold. The tutorial then hides, sends its
            // completion event and stores Tutorial_BuyArmor = 1 in PlayerPrefs.
            Assert.True(Stage.PlayUntil(() => Rc.Golds == golds - StaticDb.Instance.weapon[53].price.Value));
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.Null(buy.GetComponent<Canvas>());
            AssertEventSent("tutorial_complite");
            Assert.Equal(1, PlayerPrefs.GetInt("Tutorial_BuyArmor", 0));
        }

        static int AdsShown()
        {
            // Counts log lines from both the video and the interstitial ad calls.
            return EntryPoint.AppEntry.Instance.Log.Split('\n').Count(l => l.StartsWith("Advertisement.Show: video") || l.StartsWith("InterstitialAd.Show"));
        }

        [Fact]
        public void TheHangarEntryAdShowsOnceAfterItsDelayAndNotForAVipUser()
        {
            // ADS_StartDelay is set to 3 s for this test.
            Account account = OpenHangar(WithReward(0, 0, 0), Stage.Setting("ADS_StartDelay", 3));
            // an ad an earlier test showed may hold this one back for the delay
            for (float t = 0; t < 600 && AdsShown() == 0; t += 0.05f)
                Stage.Play(0.05f);
            Assert.Equal(1, AdsShown());
            AssertEventSent("request_show_ads");

            // After a reload the next ad waits out the delay: none at 2.5 s, one more at 3.5 s,
            // and no further ad in the 4 s after that.
            Application.LoadLevel("MechAngar");
            Stage.Play(2.5f);
            Assert.Equal(1, AdsShown());
            Stage.Play(1f);
            Assert.Equal(2, AdsShown());
            Stage.Play(4f);
            Assert.Equal(2, AdsShown());

            // the client learns of the VIP with the account a taken reward brings
            account.VipEnd = DateTime.UtcNow.AddDays(1);
            ShownReward().OnPressGetReward();
            Assert.True(Stage.PlayUntil(() => Rc.IsVip));
            Application.LoadLevel("MechAngar");
            Stage.Play(5f);
            // For a VIP, Show still returns true, but no ad call is logged.
            Assert.True(Utils.AdsManager.Instance.Show());
            Assert.Equal(2, AdsShown());
        }

        [Fact]
        public void WithAdMobFirstAFinishedRewardedVideoGrantsItsAccountEvent()
        {
            // With AdMob priority 0 the rewarded video goes through RewardBasedVideoAd, as the log
            // check confirms.
            Account account = OpenHangar(null, Stage.Setting("ADS_AdMob_Priority", 0));
            BuyCoinsDlg shop = OpenShop();
            shop.OnPressOpenFreePage();
            FollowItem video = shop.m_freeMoneyDlg.Find("REWARDED_VIDEO").GetComponent<FollowItem>();
            Assert.True(Stage.PlayUntil(() => !video.m_lock.gameObject.activeSelf));

            video.OnPress();
            // The finished video grants 2 gems on top of 30, and the video item locks again.
            Assert.True(Stage.PlayUntil(() => account.Money == 30 + 2));
            Assert.Contains("RewardBasedVideoAd.Show", EntryPoint.AppEntry.Instance.Log);
            AssertEventSent("request_show_ads");
            Assert.True(Stage.PlayUntil(() => video.m_lock.gameObject.activeSelf));
        }
    }
}
