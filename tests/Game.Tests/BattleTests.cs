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
        [Fact]
        public void AShotAtTheBotHitsItAndTheShooterSeesTheDamageNumberAndTheXp()
        {
            OpenBattle();
            BattlePlayer bot = Server.Battle.AddBot();
            ForeignPlayer foreign = null;
            Assert.True(Stage.PlayUntil(() => (foreign = Object.FindObjectOfType<ForeignPlayer>()) != null && foreign.View != null));

            HoldFire(true);
            Assert.True(Stage.PlayUntil(() =>
            {
                Face(foreign.transform.position);
                return ServerPlayer(bot.Id).Hp < bot.HpMax;
            }));
            HoldFire(false);

            int damage = bot.HpMax - ServerPlayer(bot.Id).Hp;
            Assert.True(Stage.PlayUntil(() => Object.FindObjectsOfType<HitText>().Any(h => h.m_text.text == "10")));
            XpInfoView xp = Object.FindObjectOfType<BattleUi>().m_xpInfoView;
            Assert.True(Stage.PlayUntil(() => xp.m_text.gameObject.activeSelf && xp.m_text.text.StartsWith("+")));
            Assert.True(damage >= 10);
        }

        [Fact]
        public void ASwitchAndAReloadChangeTheSlotHud()
        {
            OpenBattle(new ServerOptions { Weapons = { 23 } });
            LocalPlayerWeaponSlot pistol = Object.FindObjectsOfType<LocalPlayerWeaponSlot>().Single(s => s.m_weaponSlotType == MMO.DbProxy.StaticData.EWeaponSlotType.PISTOL);

            pistol.OnActivate();
            Assert.True(Stage.PlayUntil(() => ServerPlayer(LocalPlayer.Item.Id).ActiveWeaponId == 23));
            Assert.True(Stage.PlayUntil(() => Object.FindObjectOfType<LocalPLayerActiveSlotView>().m_icon.sprite == Factory.Instance.m_weapons[23].m_icon));
            Assert.Equal("12/48", pistol.m_bulletsCount.text);

            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => pistol.m_bulletsCount.text == "11/48"));
            HoldFire(false);
            Object.FindObjectOfType<BattleUi>().OnPressReload();
            Assert.True(Stage.PlayUntil(() => pistol.m_cooldown.fillAmount > 0));
            Assert.True(Stage.PlayUntil(() => pistol.m_bulletsCount.text == "12/47"));
            Assert.Equal(0, pistol.m_cooldown.fillAmount);
        }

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

            GameFinalDlg final = null;
            Assert.True(Stage.PlayUntil(() => (final = Object.FindObjectOfType<GameFinalDlg>()) != null));
            Assert.Equal(!botScores, final.m_victory.gameObject.activeSelf);
            Assert.Equal(botScores, final.m_defeat.gameObject.activeSelf);
            Assert.Equal(2, final.GetComponentsInChildren<TeamListElement>().Length);

            int logged = EntryPoint.AppEntry.Instance.Log.Length;
            final.m_exit.OnPointerClick(null);
            Assert.Contains("Advertisement.Show: video", EntryPoint.AppEntry.Instance.Log.Substring(logged));
            Assert.True(Stage.PlayUntil(() => Application.loadedLevelName == "MechAngar"));
            Assert.DoesNotContain(Server.Battle.Players, p => !p.IsBot);
            RewardEndGameDlg reward = Object.FindObjectOfType<RewardEndGameDlg>();
            Assert.True(Stage.PlayUntil(() => reward.m_rewardSilver.text == account.Rewards.Single().Gold.ToString()));
            Assert.Equal(account.Rewards.Single().Xp.ToString(), reward.m_rewardXp.text);
        }
    }
}
