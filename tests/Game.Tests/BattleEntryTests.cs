/*
 * Drives the game client against a local test server to check the way into a battle. The paths
 * covered are the start button through the rules choice and the lobby, a group leader's ready
 * check, and the join that builds the player and the HUD. They also cover movement sync with the
 * server, other players, an unreachable battle server and the Apple review game. Each test opens
 * the hangar or a battle through ServerStage helpers and acts on UI objects found in the scene. It
 * then uses Stage.PlayUntil to advance frames until the client or the server account shows the
 * expected state.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using LevelObjects;
using MMO.Common.World.Rules;
using UI;
using UI.Battle;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class BattleEntryTests : ServerStage
    {
        [Fact]
        public void WithNoGroupTheStartGoesThroughTheRulesChoiceToTheLobbyWhichAsksForThatMode()
        {
            Account account = OpenHangar();

            // The first press is backed out of, to check that Back returns to the hangar; the
            // second press then picks team deathmatch.
            Hangar.OnPressStartBtn();
            Assert.True(Stage.PlayUntil(() => LevelIs("SelectGameRules")));
            Object.FindObjectOfType<SelectGameRules>().OnPressBack();
            Assert.True(Stage.PlayUntil(() => LevelIs("MechAngar")));

            Hangar.OnPressStartBtn();
            Assert.True(Stage.PlayUntil(() => LevelIs("SelectGameRules")));
            Object.FindObjectOfType<SelectGameRules>().OnSelectRules(EGameRules.TeamDeathmatch);
            Assert.True(Stage.PlayUntil(() => LevelIs("Lobby")));
            Assert.Equal(EGameRules.TeamDeathmatch, Lobby.SelectedRules);
            // The account's vehicle and rules are read on the server side, so this waits until
            // both match the locally selected mech and team deathmatch rather than asserting at
            // once.
            Assert.True(Stage.PlayUntil(() => account.GameVehicleId == Core.LocalStorage.Instance.m_selectedMech && account.GameRules == EGameRules.TeamDeathmatch));
            // Reaching the lobby must not yet have recorded any "Battle" ping on the account.
            Assert.Equal(0, account.Pings["Battle"]);
        }

        [Fact]
        public void InAGroupTheLeadersStartNeedsAReadyMemberAndLoadsTheLobby()
        {
            OpenHangar(new ServerOptions { GroupSize = 2 });
            // The leader's stage folder is kept so that Reopen can bring that client back after
            // OpenGame starts another.
            string leader = Stage.Folder;
            // a friend logs in on another device, which forms the group; the leader comes back
            OpenGame();
            Stage.Reopen(leader);
            WaitForHangar();
            // The group must exist and list the leader as member 0 before the start button is
            // tested.
            Assert.True(Stage.PlayUntil(() => Rc.Group != null && Rc.Group.Members[0].accountId == Rc.AccountId));

            Hangar.OnPressStartBtn();
            // The wait is capped at one second and its result ignored; the level must still be the
            // hangar afterwards, because no member is ready yet.
            Stage.PlayUntil(() => !LevelIs("MechAngar"), 1f);
            Assert.True(LevelIs("MechAngar"));

            // Once the leader, member 0, is marked ready, the same start button loads the lobby.
            Hangar.OnPressStartReady();
            Assert.True(Stage.PlayUntil(() => Rc.Group.Members[0].ready));
            Hangar.OnPressStartBtn();
            Assert.True(Stage.PlayUntil(() => LevelIs("Lobby")));
        }

        [Fact]
        public void TheJoinLoadsTheLevelWithThePlayerBuiltFromTheAccountsMechAndWeaponsAndTheHud()
        {
            // OpenBattle returns the server account whose mech and equipment the checks below
            // compare against.
            Account account = OpenBattle();

            Assert.True(LevelIs("Map_3"));
            Assert.IsType<Rules.Deathmatch>(Core.Game.Instance.Rules);
            int vehicleId = Core.LocalStorage.Instance.m_selectedMech;
            Assert.Equal(vehicleId, (int)LocalPlayer.Item.Property["vehicleId"]);
            // The view must be the factory prefab that the vehicle's view_id names, instantiated,
            // hence the "(Clone)" suffix Unity appends to copies.
            Assert.Equal(Factory.Instance.m_tanks[StaticDb.Instance.vehicle[vehicleId].view_id.Value].name + "(Clone)", LocalPlayer.View.name);
            // Maps each equip slot to the weapon_id of the account item placed in it; for example,
            // slot 0 holding item id 7 with weapon_id 23 gives the pair (0, 23).
            List<KeyValuePair<int, int>> weapons = account.Equip
                .Select(slot => new KeyValuePair<int, int>(slot.Key, account.Items.Find(it => it.id.Value == slot.Value).weapon_id.Value))
                .ToList();
            Assert.NotEmpty(weapons);
            foreach (KeyValuePair<int, int> weapon in weapons)
                Assert.Equal(weapon.Value, LocalPlayer.WeaponControllers[weapon.Key].Id);
            // Counting the non-null controllers checks that no slot outside the account's
            // equipment got a weapon.
            Assert.Equal(weapons.Count, LocalPlayer.WeaponControllers.Count(w => w != null));
            Assert.NotNull(LocalPlayer.ActiveWeapon);

            Assert.True(Object.FindObjectOfType<BattleUi>().m_inGameGui.gameObject.activeSelf);
            // A tenth of a second lets the camera take its place before its distance from the
            // player is required to be between 5 and 20 units.
            Stage.Play(0.1f);
            Vector3 camera = LevelObjects.Player.ActiveCamera.transform.position;
            Assert.InRange(Vector3.Distance(camera, LocalPlayer.transform.position), 5f, 20f);
        }

        [Fact]
        public void MovingForwardMovesThePlayerAndTheServerGetsItsMovesAndJumps()
        {
            OpenBattle();
            Vector3 start = LocalPlayer.transform.position;

            // Two seconds of full forward input must carry the player more than two units along
            // its facing direction.
            Host.SetAxis("Vertical", 1);
            Stage.Play(2f);
            Host.SetAxis("Vertical", 0);

            Vector3 moved = LocalPlayer.transform.position;
            Assert.True(Vector3.Dot(moved - start, LocalPlayer.transform.forward) > 2f);
            // The server's copy of the player must come within 0.1 units of the position the
            // client reached.
            Assert.True(Stage.PlayUntil(() => Vector3.Distance(ServerPlayer(LocalPlayer.Item.Id).Position, moved) < 0.1f));

            // After 0.3 s the jump must have lifted the player above height 1, and after two more
            // seconds it must be grounded again.
            Object.FindObjectOfType<BattleUi>().OnHoldJumpBtn();
            Stage.Play(0.3f);
            Assert.True(LocalPlayer.transform.position.y > 1f);
            Stage.Play(2f);
            Assert.True(LocalPlayer.MovementCtrl.IsGrounded);
        }

        [Fact]
        public void AnotherPlayerInTheRoomIsAForeignPlayerThatFollowsItsMovesUnderItsLabel()
        {
            OpenBattle();
            // AddBot puts a second player into the server battle, which the client must show as a
            // ForeignPlayer with the same id.
            BattlePlayer bot = Server.Battle.AddBot();

            ForeignPlayer foreign = Shown<ForeignPlayer>(f => f.View != null);
            Assert.Equal(bot.Id, foreign.Item.Id);
            ObjectLable label = Object.FindObjectsOfType<ObjectLable>().Single();
            Assert.Equal(bot.Name, label.m_name.text);
            Assert.Equal(1f, label.m_hpProgress.fillAmount);
            // A bot with no xp must show the level icon that Xp2Level gives for 0.
            Assert.Same(Factory.Instance.m_levelIcons[StaticData.Player.PlayerUtils.Xp2Level(0)], label.m_levelIconMin.sprite);

            Vector3 seen = foreign.transform.position;
            // Waiting for a two-unit move shows that the client follows the bot; the final check
            // allows 1.5 units between the client and the server position.
            Assert.True(Stage.PlayUntil(() => Vector3.Distance(foreign.transform.position, seen) > 2f));
            Vector3 server = ServerPlayer(bot.Id).Position;
            Assert.InRange(Vector3.Distance(foreign.transform.position, server), 0f, 1.5f);
        }

        [Fact]
        public void ABattleServerThatCannotBeReachedSendsTheGameBackToStart()
        {
            OpenHangar();
            // Stopping the battle server before the start makes the join fail.
            Server.Battle.Stop();

            StartBattle(EGameRules.Deathmatch);
            // The lobby is still reached first; only after that does the failed connection send
            // the game to Start with the net game disconnected.
            Assert.True(Stage.PlayUntil(() => LevelIs("Lobby")));
            Assert.True(Stage.PlayUntil(() => LevelIs("Start")));
            Assert.False(Core.Game.Instance.NetGame.IsConnected);
        }

        [Fact]
        public void TheAppleReviewGamePlaysOnMap3OnThisDevicesServer()
        {
            // Stage.Setting turns on AppleReview, and LocalPort points the client's on-device
            // server at the test server's battle port.
            OpenHangar(null, Stage.Setting("AppleReview", true));
            MMO.Client.Unity.LocalGame.PeerLocalServer.LocalPort = Server.BattlePort;

            Hangar.OnPressStartBtn();
            Assert.True(Stage.PlayUntil(() => LocalPlayer != null && LocalPlayer.View != null));

            Assert.True(LevelIs("Map_3"));
            Assert.True(MMO.Client.Unity.NetSettings.IsLocalGame);
            // The only player in the server battle must be this account.
            Assert.Equal(Rc.AccountId, Server.Battle.Players.Single().Account.Id);
        }
    }
}
