/*
 * Exercises combat and the battle HUD end to end against the test server. It covers shots and
 * hits, weapon switches and reloads, recoil and hide animations, the sniper scope, equipment
 * skills, dropped weapons, crates and turrets. It also covers HUD panels, the team list, leaving a
 * battle, a lost connection and the end-of-round dialog. Tests choose weapons by id through
 * ServerOptions.Weapons and reach HUD slots through Slot, then act through UI handlers, Host input
 * or direct server calls such as Damage, AddBot and EndRound. Server state is read through
 * ServerPlayer, and code that walks the server's player list directly holds Server.Lock. Several
 * tests end by checking that the AppEntry log has no NullReferenceException, which would show
 * errors raised during teardown or on an empty slot.
 */
using System.Linq;
using GameServer;
using LevelObjects;
using MMO.Common.World.Rules;
using UI;
using UI.Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BattleTests : ServerStage
    {
        /// <summary>
        /// Finds the one HUD slot bound to the given weapon slot type; Single throws, failing the
        /// test, if none or several match.
        /// </summary>
        static LocalPlayerWeaponSlot Slot(MMO.DbProxy.StaticData.EWeaponSlotType type)
        {
            return Object.FindObjectsOfType<LocalPlayerWeaponSlot>().Single(s => s.m_weaponSlotType == type);
        }

        [Fact]
        public void AShotAtTheBotHitsItAndTheShooterSeesTheDamageNumberAndTheXp()
        {
            OpenBattle();
            BattlePlayer bot = Server.Battle.AddBot();
            ForeignPlayer foreign = Shown<ForeignPlayer>(f => f.View != null);

            // Face is called again on every frame of the wait, so the aim follows the bot until
            // its server hp drops.
            HoldFire(true);
            Assert.True(Stage.PlayUntil(() =>
            {
                Face(foreign.transform.position);
                return ServerPlayer(bot.Id).Hp < bot.HpMax;
            }));
            HoldFire(false);

            // The damage is measured on the server after fire stops; it must be at least the 10
            // that the hit text shows.
            int damage = bot.HpMax - ServerPlayer(bot.Id).Hp;
            Assert.True(Stage.PlayUntil(() => Object.FindObjectsOfType<HitText>().Any(h => h.m_text.text == "10")));
            XpInfoView xp = Object.FindObjectOfType<BattleUi>().m_xpInfoView;
            // The xp popup must become active with text such as "+5 xp", as the pattern below
            // checks.
            Assert.True(Stage.PlayUntil(() => xp.m_text.gameObject.activeSelf && xp.m_text.text.StartsWith("+")));
            Assert.True(damage >= 10);
            Assert.Matches(@"^\+\d+ xp", xp.m_text.text);
        }

        [Fact]
        public void AHitOnThePlayerShowsTheBloodOverlayAndWhereTheShotCameFrom()
        {
            OpenBattle();
            BattlePlayer bot = Server.Battle.AddBot();
            Shown<ForeignPlayer>();
            BattleUi ui = Object.FindObjectOfType<BattleUi>();
            Assert.False(ui.m_blood.gameObject.activeSelf);

            // The bot deals 100 damage: 1500 − 100 leaves 1400, and 1400/1500 ≈ 0.933 is the hp
            // fraction checked to three decimals.
            Server.Battle.Damage(ServerPlayer(LocalPlayer.Item.Id), 100, ServerPlayer(bot.Id));
            Assert.True(Stage.PlayUntil(() => ui.m_blood.gameObject.activeSelf && ui.m_bloodTarget.gameObject.activeSelf));
            Assert.Equal(1400f / 1500f, LocalPlayer.HpProgress, 3);
            // The blood overlay must hide again on its own after the hit.
            Assert.True(Stage.PlayUntil(() => !ui.m_blood.gameObject.activeSelf));
        }

        [Fact]
        public void ASwitchAndAReloadChangeTheSlotHud()
        {
            OpenBattle(new ServerOptions { Weapons = { 23, 17 } });
            LocalPlayerWeaponSlot pistol = Slot(MMO.DbProxy.StaticData.EWeaponSlotType.PISTOL);

            // Activating the pistol slot must make 23 the server's active weapon and put weapon
            // 23's icon in the active-slot view.
            pistol.OnActivate();
            Assert.True(Stage.PlayUntil(() => ServerPlayer(LocalPlayer.Item.Id).ActiveWeaponId == 23));
            Assert.True(Stage.PlayUntil(() => Object.FindObjectOfType<LocalPLayerActiveSlotView>().m_icon.sprite == Factory.Instance.m_weapons[23].m_icon));
            // The bullet text reads loaded/reserve: 12/48 when full, 11/48 after one shot, then
            // 12/47 once a reload moves one round from the reserve.
            Assert.Equal("12/48", pistol.m_bulletsCount.text);

            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => pistol.m_bulletsCount.text == "11/48"));
            HoldFire(false);
            Object.FindObjectOfType<BattleUi>().OnPressReload();
            // The cooldown fill must rise during the reload and be back at 0 once the count
            // updates.
            Assert.True(Stage.PlayUntil(() => pistol.m_cooldown.fillAmount > 0));
            Assert.True(Stage.PlayUntil(() => pistol.m_bulletsCount.text == "12/47"));
            Assert.Equal(0, pistol.m_cooldown.fillAmount);

            // a switch while the rocket launcher charges ends its fire
            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.AUTO2).OnActivate();
            // The controller is kept so that its IsInFire can still be read after the hand
            // switches to the pistol.
            Core.Weapon.WeaponController launcher = LocalPlayer.ActiveWeapon;
            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => launcher.IsInFire));
            pistol.OnActivate();
            // Fire is released only after the switch, so IsInFire being false already shows that
            // the switch ended the fire.
            HoldFire(false);
            Assert.False(launcher.IsInFire);
        }

        [Fact]
        public void AShotsRecoilComesBackToRestAndABarrelHiddenWhileFiringShowsWhenFireEnds()
        {
            OpenBattle(new ServerOptions { Weapons = { 25 } });
            Core.Weapon.WeaponView gun = LocalPlayer.ActiveWeapon.View;
            // With m_animationPower at 1, holding fire must push the gun's local x past 0.5; one
            // second after release, it must be exactly back at zero.
            gun.m_animationPower = 1;
            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => gun.transform.localPosition.x > 0.5f));
            HoldFire(false);
            Stage.Play(1f);
            Assert.Equal(Vector3.zero, gun.transform.localPosition);

            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.AUTO2).OnActivate();
            Core.Weapon.WeaponView laser = LocalPlayer.ActiveWeapon.View;
            // With the HIDE type and an m_animationTime of 10, the element must be hidden during
            // fire and active again once IsInFire turns false.
            laser.m_animType = Core.Weapon.EWeaponAnimationType.HIDE;
            laser.m_animationTime = 10;
            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => !laser.m_animationElement.gameObject.activeSelf));
            HoldFire(false);
            Assert.True(Stage.PlayUntil(() => !LocalPlayer.ActiveWeapon.IsInFire));
            Assert.True(laser.m_animationElement.gameObject.activeSelf);
        }

        [Fact]
        public void TheSniperRifleAimsThroughItsScopeInFirstPerson()
        {
            // Weapon 20 must be active at the start; the view button swaps the normal reticle for
            // the scope and sets the field of view to 20, and a second press restores 60.
            OpenBattle(new ServerOptions { Weapons = { 20 } });
            BattleUi ui = Object.FindObjectOfType<BattleUi>();
            Assert.Equal(20, LocalPlayer.ActiveWeapon.Id);
            Assert.True(ui.m_reticle.gameObject.activeSelf);
            Assert.False(ui.m_sniperReticle.gameObject.activeSelf);

            ui.OnChangeViewBtn();
            Assert.True(ui.m_sniperReticle.gameObject.activeSelf);
            Assert.False(ui.m_reticle.gameObject.activeSelf);
            Assert.Equal(20, LevelObjects.Player.ActiveCamera.fieldOfView);
            ui.OnChangeViewBtn();
            Assert.Equal(60, LevelObjects.Player.ActiveCamera.fieldOfView);
            Assert.True(ui.m_reticle.gameObject.activeSelf);
        }

        [Fact]
        public void TheRepairKitSpendsOneAndRepairsTheJumpJetFliesAndTheShieldKeepsDamageOff()
        {
            // Weapon 55 is the repair kit whose count on the account is read before and after use.
            Account account = OpenBattle(new ServerOptions { Weapons = { 55, 52, 54 } });
            BattlePlayer bot = Server.Battle.AddBot();
            // The 500 damage is dealt first so that the kit has hp to restore.
            Server.Battle.Damage(ServerPlayer(LocalPlayer.Item.Id), 500, ServerPlayer(bot.Id));
            Assert.True(Stage.PlayUntil(() => LocalPlayer.HpProgress < 1));
            int kits = account.FindWeapon(55).count.Value;

            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.Heal).OnActivate();
            Assert.True(Stage.PlayUntil(() => LocalPlayer.HpProgress == 1));
            // Using the kit must cost exactly one from the account's count.
            Assert.Equal(kits - 1, account.FindWeapon(55).count.Value);
            Assert.NotNull(LocalPlayer.GetComponentInChildren<InteractorView>());

            // a gun that cannot fire in flight dims its slot until the landing
            LocalPlayer.WeaponControllers[0].m_canFireOnFly = false;
            LocalPlayerWeaponSlot gun = Slot(MMO.DbProxy.StaticData.EWeaponSlotType.AUTO1);
            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.Skill0).OnActivate();
            Assert.True(Stage.PlayUntil(() => LocalPlayer.GetComponentInChildren<InteractorJump>() != null && LocalPlayer.MovementCtrl.FlyMode));
            // While FlyMode is on, the AUTO1 slot's canvas alpha drops to 0.5; it returns to 1
            // after the jump interactor is gone and the player has landed.
            Assert.True(Stage.PlayUntil(() => gun.m_canvasGroup.alpha == 0.5f));
            Assert.True(Stage.PlayUntil(() => LocalPlayer.GetComponentInChildren<InteractorJump>() == null));
            Assert.False(LocalPlayer.MovementCtrl.FlyMode);
            Assert.True(Stage.PlayUntil(() => gun.m_canvasGroup.alpha == 1f));

            // The shield slot is activated and fire is held until a ShieldInteractorView appears;
            // the 500 damage that follows must leave the server hp at its maximum.
            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.ARMOR_HEAD).OnActivate();
            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => LocalPlayer.GetComponentInChildren<ShieldInteractorView>() != null));
            HoldFire(false);
            Server.Battle.Damage(ServerPlayer(LocalPlayer.Item.Id), 500, ServerPlayer(bot.Id));
            Assert.Equal(ServerPlayer(LocalPlayer.Item.Id).HpMax, ServerPlayer(LocalPlayer.Item.Id).Hp);
        }

        [Fact]
        public void ADroppedWeaponLiesInTheLevelAndIsPickedUpInReach()
        {
            OpenBattle(new ServerOptions { Weapons = { 23 } });
            int machineGun = LocalPlayer.ActiveWeapon.Id;
            // Dropping from the AUTO1 slot must leave a LevelObjects.Weapon in the level holding
            // the dropped weapon's record and empty controller 0.
            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.AUTO1).DropWeapon();
            LevelObjects.Weapon lying = Shown<LevelObjects.Weapon>();
            Assert.True(Stage.PlayUntil(() => LocalPlayer.WeaponControllers[0] == null));
            Assert.Equal(machineGun, lying.Record.id.Value);

            // with no weapon in hand the HUD runs, the view turns and another slot is taken
            Assert.Null(LocalPlayer.ActiveWeapon);
            BattleUi ui = Object.FindObjectOfType<BattleUi>();
            // The two toggles return the view to where it started; any exception they raised would
            // show in the log checked at the end.
            ui.OnChangeViewBtn();
            ui.OnChangeViewBtn();
            LocalPlayerWeaponSlot pistol = Slot(MMO.DbProxy.StaticData.EWeaponSlotType.PISTOL);
            pistol.OnActivate();
            Assert.Same(LocalPlayer.WeaponControllers[1], LocalPlayer.ActiveWeapon);

            // picked up into its slot, it leaves the pistol in hand
            LocalPlayer.transform.position = lying.transform.position;
            Assert.True(Stage.PlayUntil(() => LocalPlayer.WeaponControllers[0] != null));
            Assert.Equal(machineGun, LocalPlayer.WeaponControllers[0].Id);
            // Once picked up, the lying weapon object must be gone from the level.
            Assert.Null(Object.FindObjectOfType<LevelObjects.Weapon>());
            Assert.Same(LocalPlayer.WeaponControllers[1], LocalPlayer.ActiveWeapon);
            // The picked-up weapon returns to slot 0 without being equipped.
            Assert.False(LocalPlayer.WeaponControllers[0].IsEquipped);
            Assert.DoesNotContain("NullReferenceException", EntryPoint.AppEntry.Instance.Log);
        }

        [Fact]
        public void ACrateBreaksWhenThePlayerWalksIntoIt()
        {
            OpenBattle();
            DestructibleEnv crate = Shown<DestructibleEnv>();
            // Half a unit below the crate's position puts the player inside it; Unity's overloaded
            // == makes the destroyed crate compare equal to null.
            LocalPlayer.transform.position = crate.transform.position - new Vector3(0, 0.5f, 0);
            Assert.True(Stage.PlayUntil(() => crate == null));
        }

        [Fact]
        public void APlacedTurretShootsTheBot()
        {
            OpenBattle(new ServerOptions { Weapons = { 47 } });
            BattlePlayer bot = Server.Battle.AddBot();
            Slot(MMO.DbProxy.StaticData.EWeaponSlotType.Heal).OnActivate();
            // Using weapon 47 from the Heal slot must spawn an AiTurret that this client controls.
            Shown<LevelObjects.AI.AiTurret>(t => t.LocalControlled);
            // The lock keeps the server from changing its player list while it is searched.
            lock (Server.Lock)
            {
                // The placing bullet's power names the turret's mech, which is armed with its armored weapon.
                BattlePlayer turret = Server.Battle.Players.Single(p => p.Owner != null);
                Assert.Equal(StaticDb.Instance.vehicle[turret.VehicleId].armored_weapon_id.Value, turret.Weapons.Single().Id);
            }
            LocalPlayer.transform.position += new Vector3(0, 0, 10);
            // The bot must lose hp to the turret, and this wait allows up to 20 seconds.
            Assert.True(Stage.PlayUntil(() => ServerPlayer(bot.Id).Hp < bot.HpMax, 20));

            // the turret destroyed leaves the level, its scripts reading nothing gone on the way out
            lock (Server.Lock)
                Server.Battle.Damage(Server.Battle.Players.Single(p => p.Owner != null), 100000, ServerPlayer(bot.Id));
            // Destroying the turret must remove it from the client, with no NullReferenceException
            // logged on the way.
            Assert.True(Stage.PlayUntil(() => Object.FindObjectOfType<LevelObjects.AI.AiTurret>() == null));
            Assert.DoesNotContain("NullReferenceException", EntryPoint.AppEntry.Instance.Log);
        }

        [Fact]
        public void TheHudShowsHpPingTeamsMapRadarAndTheEmojiSentAndShownOverTheSender()
        {
            OpenBattle(new ServerOptions { GameRules = EGameRules.TeamDeathmatch });
            BattlePlayer bot = Server.Battle.AddBot();
            BattleUi ui = Object.FindObjectOfType<BattleUi>();
            Assert.True(Stage.PlayUntil(() => ui.m_textPing.text.StartsWith("Ping: ")));
            // The hp text shows the current hp followed by the maximum inside a size-14 rich-text
            // span.
            Assert.Equal("1500<size=14> / 1500</size>", Object.FindObjectOfType<LocalPlayerHpBar>().m_hpValue.text);

            ui.OnShowCommandsInfoDlg();
            // In team deathmatch, the one bot must be the single enemy entry, and the local player
            // must appear in its own team list.
            Assert.True(Stage.PlayUntil(() => ui.m_teamListDlg.m_enamyTeamList.GetComponentsInChildren<InGameTeamListElement>().Length == 1));
            Assert.Equal(bot.Name, ui.m_teamListDlg.m_enamyTeamList.GetComponentInChildren<InGameTeamListElement>().m_name.text);
            Assert.Equal(LocalPlayer.Item.Name, ui.m_teamListDlg.m_myTeamList.GetComponentInChildren<InGameTeamListElement>().m_name.text);
            Assert.True(Stage.PlayUntil(() => Object.FindObjectOfType<UI.MiniMap.RadarView>().m_elementsRoot.childCount == 2));
            Assert.Equal(1, Core.Game.Instance.Rules.MiniMap.m_layers[0].childCount);

            EmojiDlg emoji = Object.FindObjectOfType<EmojiDlg>();
            emoji.OnPressOpenDlg();
            Stage.Play(0.1f);
            // The smile item's button is clicked directly; the server must then record "smile" for
            // the player, and the emoji dialog must have closed.
            Object.FindObjectsOfType<EmojiItemView>().Single(e => e.m_name == "smile").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
            Assert.True(Stage.PlayUntil(() => ServerPlayer(LocalPlayer.Item.Id).Emoji == "smile"));
            Assert.False(emoji.m_dialogView.gameObject.activeSelf);
            // An emoji the server sends for the bot must show in the bot's label, the only
            // ObjectLable, with its cloud active.
            Server.Battle.SendEmoji(ServerPlayer(bot.Id), "cool");
            ObjectLable label = Object.FindObjectOfType<ObjectLable>();
            Assert.True(Stage.PlayUntil(() => label.m_emojiView.sprite == Factory.Instance.FindEmoji("cool").Value.m_sprite));
            Assert.True(label.m_emojiCloud.gameObject.activeSelf);
        }

        [Fact]
        public void TheTeamListRanksByKillsThoseMadeBeforeJoiningTooAndHidesWhenClosedMidFade()
        {
            OpenHangar(new ServerOptions { Bots = 3 });
            // Bot 0 kills bots 1 and 2 before the player joins, so it starts with two kills.
            BattlePlayer[] bots = Server.Battle.Players.ToArray();
            Server.Battle.Damage(bots[1], 100000, bots[0]);
            Server.Battle.Damage(bots[2], 100000, bots[0]);
            StartBattle(EGameRules.Deathmatch);
            Assert.True(Stage.PlayUntil(() => LocalPlayer != null && LocalPlayer.View != null));
            BattleUi ui = Object.FindObjectOfType<BattleUi>();
            TeamListDlg dialog = ui.m_teamListDlg;
            RectTransform list = dialog.m_myTeamList;
            ui.OnShowCommandsInfoDlg();
            // Four entries are expected: the three bots and the local player.
            Assert.True(Stage.PlayUntil(() => list.GetComponentsInChildren<InGameTeamListElement>().Length == 4));

            // Bot 1 then kills the player, so bot 0 with two kills stays first and bot 1 with one
            // kill takes second place.
            Server.Battle.Damage(ServerPlayer(LocalPlayer.Item.Id), 100000, bots[1]);
            Assert.True(Stage.PlayUntil(() => list.GetChild(1).GetComponent<InGameTeamListElement>().m_name.text == bots[1].Name));
            Assert.Equal(bots[0].Name, list.GetChild(0).GetComponent<InGameTeamListElement>().m_name.text);

            // A close after a full fade-in must deactivate the dialog; a reopen followed by a
            // close 0.2 s later, mid fade, must still deactivate it within 3 seconds.
            Assert.True(Stage.PlayUntil(() => dialog.m_group.alpha == 1));
            dialog.Show(false);
            Assert.True(Stage.PlayUntil(() => !dialog.gameObject.activeSelf));
            dialog.Show(true);
            Stage.Play(0.2f);
            dialog.Show(false);
            Assert.True(Stage.PlayUntil(() => !dialog.gameObject.activeSelf, 3));
        }

        [Fact]
        public void TheBattleMenuLeavesTheBattleAndALostConnectionIsShown()
        {
            OpenBattle();
            BattleUi ui = Object.FindObjectOfType<BattleUi>();
            Assert.False(ui.m_connectionLostDlg.gameObject.activeSelf);
            // Stopping the server mid-battle must bring up the connection-lost dialog.
            Server.Battle.Stop();
            Assert.True(Stage.PlayUntil(() => ui.m_connectionLostDlg.gameObject.activeSelf));

            // Escape must still open the battle menu while that dialog shows, and its exit must
            // reach the hangar with NetGame cleared to null.
            UnityEngine.StandIn.Host.PressButton("Escape");
            Assert.True(Stage.PlayUntil(() => ui.m_battleMenu.gameObject.activeSelf));
            ui.m_battleMenu.OnPressExit();
            Assert.True(Stage.PlayUntil(() => LevelIs("MechAngar")));
            Assert.Null(Core.Game.Instance.NetGame);
        }

        [Fact]
        public void LeavingTheBattleTakesThePlayerOutOfTheRoom()
        {
            OpenBattle();
            Object.FindObjectOfType<BattleUi>().OnShowBattleMenu();
            Object.FindObjectOfType<BattleMenuDlg>().OnPressExit();
            // The exit must remove the player from the server battle, which then has no players
            // left.
            Assert.True(Stage.PlayUntil(() => !Server.Battle.Players.Any()));
            Assert.True(Stage.PlayUntil(() => LevelIs("MechAngar")));
            Assert.DoesNotContain("NullReferenceException", EntryPoint.AppEntry.Instance.Log);
        }

        /// <summary>
        /// botScores picks who kills whom: false means the player kills the bot and should see
        /// victory; true means the bot kills the player and should see defeat.
        /// </summary>
        [Theory]
        [InlineData(EGameRules.TeamDeathmatch, false)]
        [InlineData(EGameRules.TeamDeathmatch, true)]
        [InlineData(EGameRules.DestroyBase, false)]
        public void TheRoundEndShowsVictoryOrDefeatAndExitReachesTheHangarWithTheReward(EGameRules rules, bool botScores)
        {
            Account account = OpenBattle(new ServerOptions { GameRules = rules });
            BattlePlayer bot = Server.Battle.AddBot();
            BattlePlayer me = ServerPlayer(LocalPlayer.Item.Id);
            Server.Battle.Damage(botScores ? me : ServerPlayer(bot.Id), 100000, botScores ? ServerPlayer(bot.Id) : me);
            Server.Battle.EndRound();

            GameFinalDlg final = Shown<GameFinalDlg>();
            Assert.Equal(!botScores, final.m_victory.gameObject.activeSelf);
            Assert.Equal(botScores, final.m_defeat.gameObject.activeSelf);
            // Two list elements are expected: the player and the bot.
            Assert.Equal(2, final.GetComponentsInChildren<TeamListElement>().Length);

            // The log length before the exit marks where to start reading, so only output from the
            // exit onward is checked.
            int logged = EntryPoint.AppEntry.Instance.Log.Length;
            final.m_exit.OnPointerClick(null);
            // The exit must log an Advertisement.Show call for a video.
            Assert.Contains("Advertisement.Show: video", EntryPoint.AppEntry.Instance.Log.Substring(logged));
            Assert.True(Stage.PlayUntil(() => LevelIs("MechAngar")));
            Assert.DoesNotContain("NullReferenceException", EntryPoint.AppEntry.Instance.Log.Substring(logged));
            // Only bots may remain in the server battle after the exit.
            Assert.DoesNotContain(Server.Battle.Players, p => !p.IsBot);
            RewardEndGameDlg reward = Object.FindObjectOfType<RewardEndGameDlg>();
            // The reward dialog must show the account's single reward, with its Gold value in the
            // silver field and its Xp value in the xp field.
            Assert.True(Stage.PlayUntil(() => reward.m_rewardSilver.text == account.Rewards.Single().Gold.ToString()));
            Assert.Equal(account.Rewards.Single().Xp.ToString(), reward.m_rewardXp.text);
        }
    }
}
