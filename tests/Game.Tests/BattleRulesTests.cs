/*
 * Opens a battle under each game mode and checks that the client picks the matching rules object
 * and that its view reflects what happens on the server. Kills are made by having the server deal
 * 100000 damage to a bot. The flag, base and capture point are approached by moving the local
 * player onto or near them. Each check then waits with Stage.PlayUntil until the view's text or
 * fill shows the result.
 */
using System.Linq;
using GameServer;
using MMO.Client.Unity.World.Objects;
using MMO.Common.World.Rules;
using UI.Battle;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Each game mode's view shows the score or state the server's rules send.</summary>
    public class BattleRulesTests : ServerStage
    {
        [Fact]
        public void DeathmatchRanksThePlayerByKills()
        {
            OpenBattle();
            BattlePlayer bot = Server.Battle.AddBot();
            BattlePlayer me = ServerPlayer(LocalPlayer.Item.Id);
            UI.Battle.DM.RulesInfoView view = Object.FindObjectOfType<UI.Battle.DM.RulesInfoView>();
            // 100000 damage is far above the 1500 hp seen elsewhere, so the bot dies and the local
            // player holds the only kill, which ranks it #1.
            Server.Battle.Damage(ServerPlayer(bot.Id), 100000, me);
            Assert.True(Stage.PlayUntil(() => view.m_rank.GetComponent<UnityEngine.UI.Text>().text == "#1"));
        }

        [Fact]
        public void TeamDeathmatchShowsBothTeamsScores()
        {
            OpenBattle(new ServerOptions { GameRules = EGameRules.TeamDeathmatch });
            Assert.IsType<Rules.TeamDeathmatch>(Core.Game.Instance.Rules);
            BattlePlayer bot = Server.Battle.AddBot();
            Server.Battle.Damage(ServerPlayer(bot.Id), 100000, ServerPlayer(LocalPlayer.Item.Id));
            UI.Battle.TeamDM.RulesInfoView view = Object.FindObjectOfType<UI.Battle.TeamDM.RulesInfoView>();
            Assert.True(Stage.PlayUntil(() => view.m_myScore.GetComponent<UnityEngine.UI.Text>().text == "1"));
            // The enemy score stays 0, because only the local player's team scored.
            Assert.Equal("0", view.m_enamyScore.GetComponent<UnityEngine.UI.Text>().text);
            // A clock text starting with "4:5", such as 4:58, shows the round time counting down
            // just under five minutes.
            Assert.True(Stage.PlayUntil(() => view.m_roundTime.text.StartsWith("4:5")));
        }

        [Fact]
        public void CaptureTheFlagHandsTheEnemyFlagToItsCarrier()
        {
            OpenBattle(new ServerOptions { GameRules = EGameRules.CaptureTheFlag });
            Rules.CTFView ctf = Assert.IsType<Rules.CTFView>(Core.Game.Instance.Rules);
            // A player on team 1 targets team 2's flag; a player on any other team targets team
            // 1's flag.
            TeamFlag enemy = LocalPlayer.Item.Team == 1 ? ctf.m_flagTeam2 : ctf.m_flagTeam1;
            LocalPlayer.transform.position = enemy.transform.position;
            Assert.True(Stage.PlayUntil(() => enemy.state == MMO.Common.INFO.TeamFlagInfo.STATE_CARRIED));
            // Once the flag is carried, its view is parented to the carrier's weapon slot 0
            // transform.
            Assert.Same(LocalPlayer.View.GetWeaponSlot(0).transform, enemy.m_view.parent);
        }

        [Fact]
        public void DestroyTheBaseShowsTheEnemyBaseHit()
        {
            OpenBattle(new ServerOptions { GameRules = EGameRules.DestroyBase });
            Rules.DestroyBase rules = Assert.IsType<Rules.DestroyBase>(Core.Game.Instance.Rules);
            Destroyable[] bases = { rules.m_redFlag, rules.m_blueFlag };
            Vector3 enemyBase = bases.Single(b => b.teamId != LocalPlayer.Item.Team).transform.position;
            Vector3 ownBase = bases.Single(b => b.teamId == LocalPlayer.Item.Team).transform.position;
            // Puts the player 10 units from the enemy base, on the side toward its own base,
            // before aiming and firing at it.
            LocalPlayer.transform.position = enemyBase + (ownBase - enemyBase).normalized * 10;
            Face(enemyBase);
            HoldFire(true);
            Assert.True(Stage.PlayUntil(() => rules.m_redFlagHpView.fillAmount < 1));
            HoldFire(false);
            Assert.Equal(1f, rules.m_blueFlagHpView.fillAmount);
        }

        [Fact]
        public void DominationShowsAPointBeingCaptured()
        {
            OpenBattle(new ServerOptions { GameRules = EGameRules.Domination });
            Assert.IsType<Rules.Domination>(Core.Game.Instance.Rules);
            // Point A is found by m_name; standing on it must raise its captureProgress above 0.2,
            // and some DominationPointView tied to it must show a matching fill.
            MMO.Server.World.Objects.DominationPoint a = Object.FindObjectsOfType<MMO.Server.World.Objects.DominationPoint>().Single(p => p.m_name == "A");
            LocalPlayer.transform.position = a.transform.position;
            Assert.True(Stage.PlayUntil(() => a.captureProgress > 0.2f));
            Assert.Contains(Object.FindObjectsOfType<DominationPointView>(), v => v.DominationPoint == a && v.m_progress.fillAmount > 0.2f);
        }
    }
}
