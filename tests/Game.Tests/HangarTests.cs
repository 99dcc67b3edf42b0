/*
 * Checks the hangar scene: what it shows on entry, mech browsing in the customize screen, server
 * questions, profile sync between two accounts sharing a sign-in, and the options dialog. Each
 * test opens the hangar, calls UI handlers directly, and advances the game with Stage.Play or
 * Stage.PlayUntil until client and server agree. Some tests change state that outlives a single
 * test: StaticDb rows, the UI language and GameSettings events. Those tests put it back in finally
 * blocks or by unsubscribing, so later tests start from the usual values.
 */
using System;
using System.Linq;
using Core;
using Core.Weapon;
using GameServer;
using LevelObjects;
using MMO.Client.Unity.Operations;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class HangarTests : ServerStage
    {
        [Fact]
        public void HangarShowsThePlayerTheSelectedMechWithItsWeaponAndTheBundles()
        {
            Account account = OpenHangar();
            // Bundles come from the server after entry, so the test waits until both bundle items
            // exist.
            Assert.True(Stage.PlayUntil(() => Object.FindObjectsOfType<bundle_item>().Length == 2));

            Assert.Equal(account.Name, Hangar.m_playerName.text);
            TankView mech = Hangar.CurrVehicleView;
            // The mech is instantiated from a prefab named Tank plus the vehicle id, hence the
            // (Clone) suffix. It is parented under the hangar's tank pivot.
            Assert.Equal("Tank" + LocalStorage.DEF_VEHICLE + "(Clone)", mech.name);
            Assert.Same(Hangar.m_tankPivot, mech.transform.parent);
            int weaponId = (int)MMO.DbProxy.StaticData.EConst.DEFAULT_WEAPON_ID;
            // Single also asserts that the mech has exactly one slot of the default weapon's slot
            // type. A WeaponView under that slot shows the weapon is mounted.
            WeaponSlot slot = mech.m_weaponSlots.Single(s => (int)s.Type == StaticDb.Instance.weapon[weaponId].weapon_slot_type_id.Value);
            Assert.NotNull(slot.GetComponentInChildren<WeaponView>());
            Assert.Contains(Object.FindObjectsOfType<bundle_item>(), b => b.name.text == StaticDb.Instance.bundles[1].name.Value);
        }

        [Fact]
        public void BrowsingSkipsHiddenMechsAndOnlyAVipSavesTheChoice()
        {
            Account account = OpenHangar();
            UI.MechSetup.Customize customize = Object.FindObjectOfType<UI.MechSetup.Customize>();
            Hangar.OnOpenCastomize();

            // Six presses of next from the default end on vehicle 0. One press of prev from there
            // lands on vehicle 6, so browsing wraps in both directions.
            for (int i = 0; i < 6; i++)
                customize.OnPressNextMech();
            Assert.Equal(0, Hangar.CurrVehicleId);
            customize.OnPressPrevMech();
            Assert.Equal("Tank6(Clone)", Hangar.CurrVehicleView.name);

            // A non-VIP save opens the gems shop and leaves the stored selection at the default.
            // Cancel then returns the preview to it.
            customize.OnPressSave();
            Assert.True(Object.FindObjectOfType<BuyCoinsDlg>().gameObject.activeSelf);
            Assert.Equal(LocalStorage.DEF_VEHICLE, LocalStorage.Instance.m_selectedMech);
            customize.OnPressCancel();
            Assert.Equal(LocalStorage.DEF_VEHICLE, Hangar.CurrVehicleId);

            // with the first two mechs hidden too, next from the last and prev from the third
            // wrap round past the hidden ones
            MMO.DbProxy.DbValue<int> shown = StaticDb.Instance.vehicle[0].show_in_game;
            // The old show_in_game value is kept so finally can restore both rows, since every
            // later test shares StaticDb.
            try
            {
                StaticDb.Instance.vehicle[0].show_in_game = StaticDb.Instance.vehicle[1].show_in_game = new MMO.DbProxy.DbValue<int>(0);
                // Starting the preview from mech 6 means next has to wrap to 0. Because 0 and 1
                // are hidden, it goes on to 2; prev from 2 comes back to 6 the same way.
                Hangar.ChangePreviewTank(6);
                customize.OnPressNextMech();
                Assert.Equal(2, Hangar.CurrVehicleId);
                customize.OnPressPrevMech();
                Assert.Equal(6, Hangar.CurrVehicleId);
            }
            finally
            {
                StaticDb.Instance.vehicle[0].show_in_game = StaticDb.Instance.vehicle[1].show_in_game = shown;
            }
            Hangar.ChangePreviewTank(LocalStorage.DEF_VEHICLE);

            // The VIP end date is written under Server.Lock. The test then sends a developer
            // request and waits until the client reports IsVip before trying to save.
            lock (Server.Lock)
                account.VipEnd = DateTime.UtcNow.AddDays(1);
            Cl2Rc_DeveloperHack.SendRequest(Rc, "golds 0", (handler, ret) => { });
            Assert.True(Stage.PlayUntil(() => Rc.IsVip));
            customize.OnPressNextMech();
            customize.OnPressSave();
            // As a VIP, one press of next from the default gives mech 2, and save stores it in
            // LocalStorage.
            Assert.Equal(2, LocalStorage.Instance.m_selectedMech);
            Assert.Equal(2, Hangar.CurrVehicleId);
        }

        [Fact]
        public void QuestionsAreShownInTurnAndTheAnswersReachTheServer()
        {
            // Two questions queued before entry are shown one after the other in the same dialog.
            Account account = OpenHangar(new ServerOptions { Questions = { "Join the clan?", "Play again?" } });
            // The guids are captured now because answered questions are removed from
            // account.Questions, as the last assertion checks.
            string[] guids = account.Questions.Select(q => q.Guid).ToArray();
            ServerQuestionMessage dialog = Object.FindObjectOfType<ServerQuestionMessage>();

            Assert.Equal("Join the clan?", dialog.m_message.text);
            // OK is recorded as true and Cancel as false; after the last queued question the
            // dialog hides.
            dialog.OnPressOk();
            Assert.Equal("Play again?", dialog.m_message.text);
            dialog.OnPressCancel();
            Assert.False(dialog.gameObject.activeSelf);

            // A question queued while the player is already in the hangar opens the dialog again.
            Question later = Server.QueueQuestion(account, "Ready?");
            Assert.True(Stage.PlayUntil(() => dialog.gameObject.activeSelf));
            Assert.Equal("Ready?", dialog.m_message.text);
            dialog.OnPressOk();

            // Answers are written on the server side, so they are read under Server.Lock.
            Assert.True(Stage.PlayUntil(() => { lock (Server.Lock) return account.Answers.Count == 3; }));
            Assert.True(account.Answers[guids[0]]);
            Assert.False(account.Answers[guids[1]]);
            Assert.True(account.Answers[later.Guid]);
            Assert.Empty(account.Questions);
        }

        [Fact]
        public void ProfileSyncSavesTheAccountUnderTheSignInIdAndLoadsItBack()
        {
            Account first = OpenHangar();
            // The sign-in id is stored some time after entry. It must equal the local platform
            // user's id.
            Assert.True(Stage.PlayUntil(() => { lock (Server.Lock) return first.SignInId != null; }));
            Assert.Equal(UnityEngine.Social.localUser.id, first.SignInId);

            // A second entry creates a new account with a different id. Its profile dialog lists
            // the earlier account saved under the same sign-in.
            Account second = OpenGame();
            UserProfileDlg profile = Shown<UserProfileDlg>();
            Assert.NotEqual(first.Id, second.Id);
            Button pick = profile.m_accountsList.GetChild(0).GetComponent<Button>();
            Assert.Equal(first.Name, pick.GetComponentInChildren<Text>().text);

            // Picking that account reloads through the Start level. The hangar then opens as the
            // first account, with its token, id and name.
            pick.OnPointerClick(null);
            Assert.True(Stage.PlayUntil(() => LevelIs("Start")));
            WaitForHangar();
            Assert.Equal(first.Token, LocalStorage.Instance.m_accessToken);
            Assert.Equal(first.Id, Rc.AccountId);
            Assert.Equal(first.Name, Hangar.m_playerName.text);
        }

        [Fact]
        public void OptionsAreKeptAppliedAndTheirTitleLocalized()
        {
            OpenHangar();
            Hangar.OnShowOptionsDlg();
            OptionsDlg options = Object.FindObjectOfType<OptionsDlg>();
            Text title = options.GetComponentInChildren<Text>();
            // Switching language updates the same Text at once; finally restores English for the
            // tests that follow.
            Assert.Equal("Settings", title.text);
            try
            {
                LocalizedText.SelectLanguage(ELanguage.RU);
                Assert.Equal("Настройки", title.text);
            }
            finally
            {
                LocalizedText.SelectLanguage(ELanguage.EN);
            }

            // Each handler takes the control's raw value and applies a derived setting. Here sound
            // 1 pauses audio, distance 2 gives a far plane of 100, and sensitivity 100 gives 60.
            options.OnChangeSound(1);
            options.OnChangeMaxDist(2);
            options.OnChangeCameraSens(100);
            Assert.True(AudioListener.pause);
            Assert.Equal(100f, GameSettings.GetMaxFar());
            Assert.Equal(60f, GameSettings.GetCameraSens());

            // The handler records the setting as it stands during the event. The assertion
            // therefore holds only if the event fires with AutoAttackEnable already false. It is
            // removed right after so the static event keeps no handler from this test.
            bool autoAttackHeard = false;
            Action heard = () => autoAttackHeard = !GameSettings.AutoAttackEnable;
            GameSettings.onChangeAutoAttack += heard;
            options.OnChangeAutoAttack(1);
            GameSettings.onChangeAutoAttack -= heard;
            Assert.True(autoAttackHeard);

            options.OnPressClose();
            // The dialog is gone only after a short play, so the check waits for it.
            Stage.Play(0.1f);
            Assert.Null(Object.FindObjectOfType<OptionsDlg>());
        }
    }
}
