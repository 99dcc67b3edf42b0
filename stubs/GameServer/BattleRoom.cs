// Stand-in for the game's servers (not rebuilt): the battle server's one plain room. It places
// each player who enters at a spawn point with its account's mech and equipped weapons, relays
// moves, looks, jumps, weapon states, emoji and drops, makes bullets from attacks, deals the
// damage of explosions (deaths, kills, respawns) and the interactors of items (BattleItems.cs),
// runs the rules of its game mode and ends the round at the mode's score or when the time runs
// out, queueing each account's reward.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.StandIn;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Rules;
using MMO.Common;
using MMO.Common.INFO;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.World.Rules;
using MMO.DbProxy;
using UnityEngine;

namespace GameServer
{
    /// <summary>A player's mech in the room: a client's or a bot's.</summary>
    public class BattlePlayer
    {
        public int Id;
        public PeerConnection Connection;
        public Account Account;
        public bool IsBot;
        public string Name;
        public int Team;
        public int VehicleId;
        public int HatId;
        public int Hp;
        public int HpMax;
        public int Kills;
        public int Deaths;
        public float BattleXp;
        public float BattleGold;
        public EItemStates State;
        public Vector3 Position;
        public float Rotation;
        public List<BattleWeapon> Weapons = new List<BattleWeapon>();
        public int ActiveWeaponId = -1;
        public float DeathTime;
        public int PathPoint;
        /// <summary>Where the log last told the player moved to.</summary>
        public Vector3 LoggedPosition;
        /// <summary>The last emoji the player sent.</summary>
        public string Emoji;
        /// <summary>For an AI turret, the player who placed it (and whose client drives it).</summary>
        public BattlePlayer Owner;
    }

    /// <summary>A weapon of a player, in its slot.</summary>
    public class BattleWeapon
    {
        public int Id;
        public int Slot;
        public EWeaponState State;
        public int Bullets;
        public int Storage;
        public float AttackTime = float.MinValue;
        public float ReloadEnd;
    }

    public partial class BattleRoom
    {
        /// <summary>Hit radius of a bullet with no explosion radius.</summary>
        public const float HIT_RADIUS = 2f;
        public const float PICKUP_RADIUS = 2f;
        public const float FLAG_RADIUS = 3f;
        public const float BASE_RADIUS = 5f;
        public const float POINT_RADIUS = 6f;
        public const int BASE_HP = 5000;
        /// <summary>Seconds a death is shown before the mech leaves, and before it respawns.</summary>
        public const float DEATH_TIME = 3f;
        public const float RESPAWN_DELAY = 6f;
        public const float CAPTURE_SECONDS = 5f;
        public const float POINT_SCORE_SECONDS = 5f;
        public const float XP_PER_DAMAGE = 0.1f;
        public const float GOLD_PER_DAMAGE = 0.05f;
        public const int KILL_XP = 20;
        public const int KILL_GOLD = 10;
        public const float BOT_SPEED = 4f;
        const float TICK = 0.1f;

        static readonly Vector3[] s_spawns = { new Vector3(45, 0, 50), new Vector3(55, 0, 50), new Vector3(50, 0, 45), new Vector3(50, 0, 55) };
        static readonly Vector3[] s_bases = { new Vector3(30, 0, 50), new Vector3(70, 0, 50) };
        static readonly Vector3[] s_botPath = { new Vector3(42, 0, 42), new Vector3(58, 0, 42), new Vector3(58, 0, 58), new Vector3(42, 0, 58) };
        /// <summary>The capture points of domination, by name as the level's DominationPoints carry.</summary>
        static readonly string[] s_pointNames = { "A", "B", "C" };
        static readonly Vector3[] s_points = { new Vector3(35, 0, 35), new Vector3(50, 0, 50), new Vector3(65, 0, 65) };

        readonly Server m_server;
        readonly PeerListener m_listener;
        readonly Stopwatch m_clock = Stopwatch.StartNew();
        readonly Dictionary<int, BattlePlayer> m_players = new Dictionary<int, BattlePlayer>();
        /// <summary>Bullets flying, and those that exploded lately (for a grenade's later reports).</summary>
        readonly Dictionary<int, ItemReplicationSnapshot> m_bullets = new Dictionary<int, ItemReplicationSnapshot>();
        /// <summary>When each bullet leaves the world, or is forgotten once exploded.</summary>
        readonly Dictionary<int, float> m_bulletEnds = new Dictionary<int, float>();
        /// <summary>The players each exploded bullet hit.</summary>
        readonly Dictionary<int, List<int>> m_bulletHits = new Dictionary<int, List<int>>();
        readonly Dictionary<int, BattleWeapon> m_droppedWeapons = new Dictionary<int, BattleWeapon>();
        readonly Dictionary<int, Vector3> m_droppedPositions = new Dictionary<int, Vector3>();
        /// <summary>The interactors on the players, by instance id.</summary>
        readonly Dictionary<int, ActiveInteractor> m_interactors = new Dictionary<int, ActiveInteractor>();
        readonly Hashtable m_rules = new Hashtable();
        readonly int[] m_scores = new int[3];
        readonly int[] m_flagCarrier = { -1, -1, -1 };
        readonly int[] m_flagState = new int[3];
        readonly Vector3[] m_flagPositions = new Vector3[3];
        readonly int[] m_baseHp = new int[3];
        readonly int[] m_pointTeam = new int[s_pointNames.Length];
        readonly int[] m_pointCaptureTeam = new int[s_pointNames.Length];
        readonly float[] m_pointProgress = new float[s_pointNames.Length];
        Timer m_timer;
        int m_lastItemId;
        int m_lastInteractorId;
        float m_roundStart;
        float m_lastSecond;
        float m_lastPointScore;
        bool m_ended;

        public BattleRoom(Server server)
        {
            m_server = server;
            m_listener = new PeerListener(IPAddress.Parse(server.Options.Host), server.Options.BattlePort);
        }

        /// <summary>The port the room listens on.</summary>
        public int Port { get { return m_listener.Port; } }
        public EGameRules GameRules { get { return m_server.Options.GameRules; } }
        float Now { get { return (float)m_clock.Elapsed.TotalSeconds; } }
        StaticDb Db { get { return m_server.Db; } }

        /// <summary>A copy of the players' list, for a test to look at.</summary>
        public List<BattlePlayer> Players
        {
            get { lock (m_server.Lock) return m_players.Values.ToList(); }
        }

        public void Start()
        {
            m_listener.Start(OnConnect);
            lock (m_server.Lock)
            {
                ResetRound();
                for (int i = 0; i < m_server.Options.Bots; i++)
                    AddBot();
            }
            m_timer = new Timer(state => Tick(), null, 0, (int)(TICK * 1000));
        }

        /// <summary>Closes the room: no more ticks or players, and those in it are disconnected.</summary>
        public void Stop()
        {
            if (m_timer != null)
                m_timer.Dispose();
            m_listener.Stop();
            lock (m_server.Lock)
            {
                foreach (BattlePlayer player in Clients())
                    player.Connection.Disconnect();
            }
        }

        /// <summary>
        /// Adds a bot that walks a square round the middle of the level; it can be shot.
        /// </summary>
        public BattlePlayer AddBot()
        {
            lock (m_server.Lock)
            {
                BattlePlayer bot = new BattlePlayer { Id = ++m_lastItemId, IsBot = true, VehicleId = Core.LocalStorage.DEF_VEHICLE };
                bot.Name = "Bot" + bot.Id;
                bot.Team = TeamFor(bot);
                Spawn(bot, s_botPath[0]);
                m_players[bot.Id] = bot;
                BroadcastCreate(bot);
                Console.WriteLine("Battle: bot " + bot.Name + " added");
                return bot;
            }
        }

        /// <summary>Ends the round now; the team with the higher score wins.</summary>
        public void EndRound()
        {
            lock (m_server.Lock)
                EndRound(Leader());
        }

        void OnConnect(PeerConnection connection)
        {
            connection.OnRequest += OnRequest;
            connection.OnDisconnect += OnDisconnect;
        }

        void OnDisconnect(PeerConnection connection)
        {
            lock (m_server.Lock)
            {
                BattlePlayer player = connection.UserData as BattlePlayer;
                if (player == null)
                    return;
                m_players.Remove(player.Id);
                Broadcast(EEventCode.ItemDestroyed, player.Id, null, null);
                Console.WriteLine("Battle: " + player.Name + " left");
            }
        }

        void OnRequest(PeerConnection connection, OperationRequest request)
        {
            string data = (string)request.Parameters[EParameterCode.Data];
            lock (m_server.Lock)
            {
                BattlePlayer player = connection.UserData as BattlePlayer;
                EOpRet ret = EOpRet.Success;
                if (request.OperationCode == (byte)EItemRequestCode.EnterWorld)
                {
                    player = Enter(connection, JSON.Deserialize<Cl2Sv_EnterWorld>(data));
                    ret = player != null ? EOpRet.Success : EOpRet.Error;
                }
                else if (player == null)
                    ret = EOpRet.NotAuthorized;
                else
                    ret = Handle(player, request.OperationCode, data);
                Server.Respond(connection, request, ret, null);
            }
        }

        EOpRet Handle(BattlePlayer player, byte code, string data)
        {
            switch (code)
            {
                case (byte)EItemRequestCode.ItemMove:
                    Move(player, JSON.Deserialize<ItemMoved>(data));
                    return EOpRet.Success;
                case (byte)EItemRequestCode.ItemLook:
                    Broadcast(EEventCode.ItemLook, player.Id, data, null, player);
                    return EOpRet.Success;
                case (byte)EItemRequestCode.ItemJump:
                    Broadcast(EEventCode.ItemJump, player.Id, null, null, player);
                    return EOpRet.Success;
                case (byte)EItemRequestCode.Attack:
                    return Attack(player, JSON.Deserialize<Cl2Sv_Attack>(data));
                case (byte)EItemRequestCode.CreateExplosion:
                    Cl2Sv_CreateExplosion explosion = JSON.Deserialize<Cl2Sv_CreateExplosion>(data);
                    return Explode(player, explosion.m_bulletId, NetGame.ToVector(explosion.m_position), explosion.m_targetId);
                case (byte)EOperationCode.Cl2Sv_ChangeWeaponState:
                    return ChangeWeaponState(player, JSON.Deserialize<WeaponReplicationSnapshot>(data));
                case (byte)EOperationCode.Cl2Sv_ChangeActiveWeapon:
                    return ChangeActiveWeapon(player, JSON.Deserialize<Cl2Sv_ChangeActiveWeapon.Request>(data).m_weaponId);
                case (byte)EOperationCode.Cl2Sv_DropWeapon:
                    return Drop(player, JSON.Deserialize<WeaponReplicationSnapshot>(data));
                case (byte)EOperationCode.Cl2Sv_SendEmojiMessage:
                    SendEmoji(player, JSON.Deserialize<Cl2Sv_SendEmojiMessage.Request>(data).m_emoji);
                    return EOpRet.Success;
                case (byte)EOperationCode.Cl2Sv_TryChangeVehicle:
                    int vehicleId = JSON.Deserialize<Cl2Sv_TryChangeVehicle.Request>(data).m_vehicleId;
                    if (!Db.vehicle.ContainsKey(vehicleId))
                        return EOpRet.Error;
                    player.VehicleId = vehicleId;
                    return EOpRet.Success;
                case (byte)EOperationCode.Cl2Sv_TrySpawn:
                    if (player.State != EItemStates.Delete || m_ended)
                        return EOpRet.Error;
                    Respawn(player);
                    return EOpRet.Success;
                case (byte)EOperationCode.Cl2Sv_AiRequest:
                    return AiRequest(player, JSON.Deserialize<MMO.Common.Operations.Cl2Sv_AiRequest.Request>(data));
            }
            return EOpRet.Error;
        }

        /// <summary>
        /// Makes the mech of the account that entered, shows it the world, and it to everyone.
        /// </summary>
        BattlePlayer Enter(PeerConnection connection, Cl2Sv_EnterWorld request)
        {
            Account account = m_server.Accounts.Find(request.m_token);
            if (account == null)
                return null;
            if (m_ended && !Clients().Any())
                ResetRound();
            BattlePlayer player = new BattlePlayer
            {
                Id = ++m_lastItemId,
                Connection = connection,
                Account = account,
                Name = account.Name,
                VehicleId = request.m_vehicleId,
                HatId = request.m_hatId,
            };
            player.Team = TeamFor(player);
            foreach (KeyValuePair<int, int> slot in account.Equip)
            {
                StaticData.item it = account.FindItem(slot.Value);
                if (it != null && !it.weapon_id.IsNull)
                    player.Weapons.Add(NewWeapon(it.weapon_id.Value, slot.Key, it.count.Value));
            }
            if (player.Weapons.Count > 0)
                player.ActiveWeaponId = player.Weapons[0].Id;
            Spawn(player, SpawnPoint(player));
            connection.UserData = player;
            m_players[player.Id] = player;
            Console.WriteLine("Battle: " + player.Name + " entered " + m_server.Options.LevelName + " (" + GameRules + ") as item " + player.Id + ", team " + player.Team);

            foreach (DictionaryEntry property in m_rules)
                SendRulesProperty(player, (string)property.Key, property.Value);
            foreach (BattlePlayer other in m_players.Values)
                SendCreate(player, other);
            SendEvent(player, EEventCode.RulesEvent, -1, null, (int)EGameEvent.GAME_RULER_EVENT_SCORE_CHANGED, Scores());
            foreach (KeyValuePair<int, ItemReplicationSnapshot> bullet in m_bullets)
            {
                if (!m_bulletHits.ContainsKey(bullet.Key))
                    SendEvent(player, EEventCode.ItemCreated, bullet.Key, JSON.Serialize(bullet.Value), null, new Hashtable());
            }
            foreach (KeyValuePair<int, BattleWeapon> weapon in m_droppedWeapons)
                SendEvent(player, EEventCode.ItemCreated, weapon.Key, JSON.Serialize(WeaponItemSnapshot(weapon.Key)), null, new Hashtable());
            foreach (BattlePlayer other in Clients())
            {
                if (other != player)
                    SendCreate(other, player);
            }
            return player;
        }

        BattleWeapon NewWeapon(int weaponId, int slot, int count)
        {
            StaticData.weapon record = Db.weapon[weaponId];
            BattleWeapon weapon = new BattleWeapon { Id = weaponId, Slot = slot };
            if (record.is_consumable.Value != 0)
            {
                weapon.Bullets = Math.Min(record.bullets_count.Value, count);
                weapon.Storage = count - weapon.Bullets;
            }
            else
            {
                Refill(weapon, record);
            }
            return weapon;
        }

        /// <summary>A lasting weapon's magazine full, and four more in store.</summary>
        static void Refill(BattleWeapon weapon, StaticData.weapon record)
        {
            weapon.Bullets = record.bullets_count.Value;
            weapon.Storage = record.bullets_count.Value * 4;
        }

        int TeamFor(BattlePlayer player)
        {
            if (GameRules == EGameRules.Deathmatch)
                return player.Id;
            int team1 = m_players.Values.Count(p => p.Team == TEAM.Team1);
            int team2 = m_players.Values.Count(p => p.Team == TEAM.Team2);
            return team1 <= team2 ? TEAM.Team1 : TEAM.Team2;
        }

        Vector3 SpawnPoint(BattlePlayer player)
        {
            if (GameRules == EGameRules.Deathmatch)
                return s_spawns[player.Id % s_spawns.Length];
            // 8 units towards the middle, clear of the base (6 units wide in the start's level)
            return s_bases[player.Team - 1] + new Vector3(player.Team == TEAM.Team1 ? 8f : -8f, 0, (player.Id % 3 - 1) * 3f);
        }

        /// <summary>Puts the mech at a point, alive, with the full hp of its vehicle.</summary>
        void Spawn(BattlePlayer player, Vector3 position)
        {
            player.State = EItemStates.Normal;
            player.Position = player.LoggedPosition = position;
            player.HpMax = Db.vehicle[player.VehicleId].hardness.Value;
            player.Hp = player.HpMax;
        }

        void Respawn(BattlePlayer player)
        {
            Spawn(player, player.IsBot ? s_botPath[0] : SpawnPoint(player));
            player.PathPoint = 0;
            foreach (BattleWeapon weapon in player.Weapons)
            {
                StaticData.weapon record = Db.weapon[weapon.Id];
                weapon.State = EWeaponState.Ready;
                if (record.is_consumable.Value == 0)
                    Refill(weapon, record);
            }
            BroadcastProperty(player, ItemPropertiesName.VehicleId, player.VehicleId);
            BroadcastProperty(player, ItemPropertiesName.HpMax, player.HpMax);
            BroadcastProperty(player, ItemPropertiesName.Hp, player.Hp);
            Broadcast(EEventCode.ItemSynchPos, player.Id, JSON.Serialize(new ItemSynchPos { m_position = NetGame.ToVec3(player.Position), m_rotation = player.Rotation }), null);
            BroadcastInventory(player);
            Broadcast(EEventCode.ItemState, player.Id, null, (byte)player.State);
        }

        void Move(BattlePlayer player, ItemMoved moved)
        {
            Vector3 position = NetGame.ToVector(moved.m_position);
            if (Vector3.Distance(position, player.LoggedPosition) > 0.5f)
            {
                Console.WriteLine("Battle: " + player.Name + " moved to " + position.x.ToString("0.0") + ", " + position.y.ToString("0.0") + ", " + position.z.ToString("0.0"));
                player.LoggedPosition = position;
            }
            player.Position = position;
            Broadcast(EEventCode.ItemMoved, player.Id, JSON.Serialize(moved), null, player);
        }

        EOpRet ChangeWeaponState(BattlePlayer player, WeaponReplicationSnapshot request)
        {
            player = Shooter(player, request.m_id, request.m_slot, player.Position);
            BattleWeapon weapon = FindWeapon(player, request.m_id, request.m_slot);
            if (weapon == null || weapon.State == EWeaponState.Reloading)
                return EOpRet.Error;
            if (request.m_state == EWeaponState.Reloading)
            {
                if (weapon.Storage == 0 || weapon.Bullets >= Db.weapon[weapon.Id].bullets_count.Value)
                    return EOpRet.Error;
                StartReload(weapon);
            }
            else
            {
                weapon.State = request.m_state;
            }
            BroadcastWeapon(player, weapon);
            return EOpRet.Success;
        }

        void StartReload(BattleWeapon weapon)
        {
            weapon.State = EWeaponState.Reloading;
            weapon.ReloadEnd = Now + Db.weapon[weapon.Id].reload_time.Value;
        }

        EOpRet ChangeActiveWeapon(BattlePlayer player, int weaponId)
        {
            if (!player.Weapons.Any(w => w.Id == weaponId))
                return EOpRet.Error;
            player.ActiveWeaponId = weaponId;
            Broadcast(EEventCode.ItemActiveWeapon, player.Id, null, weaponId, player);
            return EOpRet.Success;
        }

        /// <summary>
        /// One shot: a ray hits its target at once, any other weapon makes a bullet flying from
        /// the point given in the direction given.
        /// </summary>
        EOpRet Attack(BattlePlayer player, Cl2Sv_Attack attack)
        {
            player = Shooter(player, attack.m_weaponId, attack.m_slot, NetGame.ToVector(attack.m_position));
            BattleWeapon weapon = FindWeapon(player, attack.m_weaponId, attack.m_slot);
            if (weapon == null || player.State != EItemStates.Normal || m_ended || weapon.State == EWeaponState.Reloading || weapon.Bullets <= 0)
                return EOpRet.Error;
            StaticData.weapon record = Db.weapon[weapon.Id];
            if (Now - weapon.AttackTime < record.cooldown.Value * 0.5f)
                return EOpRet.Error;
            weapon.AttackTime = Now;
            weapon.Bullets--;
            if (weapon.Bullets == 0 && weapon.Storage > 0)
                StartReload(weapon);
            BroadcastWeapon(player, weapon);

            StaticData.bullet bullet = Db.bullet[record.bullet_id.Value];
            if (bullet.bullet_type_id.Value == (int)MMO.DbProxy.StaticData.EBulletType.RAY)
            {
                BattlePlayer target;
                if (m_players.TryGetValue(attack.m_targetId, out target))
                    Damage(target, bullet.power.Value, player);
                return EOpRet.Success;
            }
            ItemReplicationSnapshot snapshot = new ItemReplicationSnapshot
            {
                m_id = ++m_lastItemId,
                m_type = EItemType.Bullet,
                m_position = attack.m_position,
                m_dbId = record.bullet_id.Value,
                m_casterId = player.Id,
                m_targetId = attack.m_targetId,
                m_weaponDbId = weapon.Id,
                m_slotId = weapon.Slot,
                m_forward = NetGame.ToVec3(NetGame.ToVector(attack.m_direction).normalized),
                m_team = player.Team,
            };
            m_bullets[snapshot.m_id] = snapshot;
            m_bulletEnds[snapshot.m_id] = Now + bullet.life_time.Value + 1f;
            foreach (BattlePlayer to in Clients())
            {
                snapshot.m_isMine = to == (player.Owner ?? player);
                SendEvent(to, EEventCode.ItemCreated, snapshot.m_id, JSON.Serialize(snapshot), null, new Hashtable());
            }
            return EOpRet.Success;
        }

        /// <summary>
        /// A bullet of the player exploded: it leaves the world, and deals its power to the target
        /// named (a grenade names each one), or to the enemies (and an enemy base) in its radius.
        /// A turret's bullet deals none: its power is the vehicle of the turret it places.
        /// </summary>
        EOpRet Explode(BattlePlayer player, int bulletId, Vector3 position, int targetId)
        {
            ItemReplicationSnapshot snapshot;
            if (!m_bullets.TryGetValue(bulletId, out snapshot) || !m_players.Values.Any(p => p.Id == snapshot.m_casterId && (p == player || p.Owner == player)))
                return EOpRet.Error;
            List<int> hit;
            if (!m_bulletHits.TryGetValue(bulletId, out hit))
                hit = RemoveBullet(bulletId);
            else if (targetId < 0)
                return EOpRet.Error;
            StaticData.bullet record = Db.bullet[snapshot.m_dbId];
            if (record.interactor_id.Value == (int)MMO.DbProxy.StaticData.EInteractorType.PLACE_TURRET)
            {
                AddTurret(player, position, (int)record.power.Value);
                return EOpRet.Success;
            }
            float radius = Math.Max(record.explosion_radius.Value, HIT_RADIUS);
            // A bullet with no power is an item used on its caster and the friends near.
            bool use = record.power.Value <= 0;
            foreach (BattlePlayer target in m_players.Values.ToList())
            {
                if (hit.Contains(target.Id) || target.State != EItemStates.Normal || (target.Team == player.Team) != use)
                    continue;
                if (target == player && use || (targetId >= 0 ? target.Id == targetId : Vector3.Distance(target.Position, position) <= radius))
                {
                    hit.Add(target.Id);
                    if (!use)
                        Damage(target, record.power.Value, player);
                    if (!record.interactor_id.IsNull && (use || record.interactor_time.Value > 0))
                        Interact(target, record.interactor_id.Value, record.interactor_time.Value);
                }
            }
            if (GameRules == EGameRules.DestroyBase && !m_ended)
            {
                int enemy = player.Team == TEAM.Team1 ? TEAM.Team2 : TEAM.Team1;
                if (Vector3.Distance(s_bases[enemy - 1], position) <= Math.Max(radius, BASE_RADIUS))
                {
                    m_baseHp[enemy] = Math.Max(0, m_baseHp[enemy] - (int)record.power.Value);
                    SetRulesProperty(Base.BaseHpProperty(enemy), m_baseHp[enemy]);
                    if (m_baseHp[enemy] == 0)
                        EndRound(player.Team);
                }
            }
            return EOpRet.Success;
        }

        /// <summary>The bullet leaves the world; it is kept a while for later reports of its hits.</summary>
        List<int> RemoveBullet(int bulletId)
        {
            List<int> hit = new List<int>();
            m_bulletHits[bulletId] = hit;
            m_bulletEnds[bulletId] = Now + 2f;
            Broadcast(EEventCode.ItemDestroyed, bulletId, null, null);
            return hit;
        }

        /// <summary>
        /// Takes hp off a player, pays the caster xp and gold for it and tells both; at 0 hp the
        /// player dies and the caster scores a kill.
        /// </summary>
        public void Damage(BattlePlayer target, float power, BattlePlayer caster)
        {
            lock (m_server.Lock)
            {
                if (target.State != EItemStates.Normal || m_ended || Has(target, MMO.DbProxy.StaticData.EInteractorType.SHIELD))
                    return;
                int damage = Math.Min(target.Hp, (int)Math.Round(power));
                target.Hp -= damage;
                caster.BattleXp += damage * XP_PER_DAMAGE;
                caster.BattleGold += damage * GOLD_PER_DAMAGE;
                Console.WriteLine("Battle: " + caster.Name + " hit " + target.Name + " for " + damage + ", hp " + target.Hp + "/" + target.HpMax);
                BroadcastProperty(target, ItemPropertiesName.Hp, target.Hp);
                if (target.Hp == 0)
                    Kill(target, caster);
                string info = JSON.Serialize(new Sv2Cl_DamageInfo { damage = damage, rewardXp = caster.BattleXp, rewardGold = caster.BattleGold });
                SendEvent(caster, EEventCode.DamageInfo, caster.Id, info, null, null);
                if (target != caster)
                    SendEvent(target, EEventCode.DamageInfo, caster.Id, info, null, null);
            }
        }

        /// <summary>Shows an emoji over the player to everyone (a bot's too, when a test sends one).</summary>
        public void SendEmoji(BattlePlayer player, string emoji)
        {
            lock (m_server.Lock)
            {
                player.Emoji = emoji;
                Console.WriteLine("Battle: " + player.Name + " sends emoji " + emoji);
                Broadcast(EEventCode.Emoji, player.Id, null, emoji);
            }
        }

        void Kill(BattlePlayer target, BattlePlayer caster)
        {
            target.State = EItemStates.Death;
            target.DeathTime = Now;
            target.Deaths++;
            caster.Kills++;
            caster.BattleXp += KILL_XP;
            caster.BattleGold += KILL_GOLD;
            Console.WriteLine("Battle: " + caster.Name + " killed " + target.Name);
            Broadcast(EEventCode.ItemState, target.Id, null, (byte)target.State);
            BroadcastProperty(target, Base.Property_ItemDeads, target.Deaths);
            BroadcastProperty(caster, Base.Property_ItemKills, caster.Kills);
            if (m_flagCarrier[1] == target.Id || m_flagCarrier[2] == target.Id)
                DropFlag(m_flagCarrier[1] == target.Id ? 1 : 2, target.Position);
            if (GameRules == EGameRules.Deathmatch || GameRules == EGameRules.TeamDeathmatch)
                AddScore(caster.Team, 1);
        }

        EOpRet Drop(BattlePlayer player, WeaponReplicationSnapshot request)
        {
            BattleWeapon weapon = FindWeapon(player, request.m_id, request.m_slot);
            if (weapon == null || player.State != EItemStates.Normal)
                return EOpRet.Error;
            player.Weapons.Remove(weapon);
            if (player.ActiveWeaponId == weapon.Id)
                player.ActiveWeaponId = player.Weapons.Count > 0 ? player.Weapons[0].Id : -1;
            weapon.State = EWeaponState.Ready;
            int id = ++m_lastItemId;
            m_droppedWeapons[id] = weapon;
            m_droppedPositions[id] = player.Position + new Vector3(0, 0, PICKUP_RADIUS * 1.5f);
            BroadcastInventory(player);
            foreach (BattlePlayer to in Clients())
                SendEvent(to, EEventCode.ItemCreated, id, JSON.Serialize(WeaponItemSnapshot(id)), null, new Hashtable());
            return EOpRet.Success;
        }

        ItemReplicationSnapshot WeaponItemSnapshot(int id)
        {
            return new ItemReplicationSnapshot { m_id = id, m_type = EItemType.Weapon, m_dbId = m_droppedWeapons[id].Id, m_position = NetGame.ToVec3(m_droppedPositions[id]) };
        }

        /// <summary>A weapon lying in reach of a living player goes into its slot.</summary>
        void PickUp()
        {
            foreach (KeyValuePair<int, BattleWeapon> dropped in m_droppedWeapons.ToList())
            {
                BattlePlayer player = m_players.Values.FirstOrDefault(p => p.State == EItemStates.Normal && Vector3.Distance(p.Position, m_droppedPositions[dropped.Key]) <= PICKUP_RADIUS);
                if (player == null)
                    continue;
                m_droppedWeapons.Remove(dropped.Key);
                m_droppedPositions.Remove(dropped.Key);
                player.Weapons.RemoveAll(w => w.Slot == dropped.Value.Slot);
                player.Weapons.Add(dropped.Value);
                if (player.ActiveWeaponId < 0)
                    player.ActiveWeaponId = dropped.Value.Id;
                Console.WriteLine("Battle: " + player.Name + " picked up weapon " + dropped.Value.Id);
                Broadcast(EEventCode.ItemDestroyed, dropped.Key, null, null);
                BroadcastInventory(player);
            }
        }

        void Tick()
        {
            lock (m_server.Lock)
            {
                float now = Now;
                foreach (BattlePlayer player in m_players.Values.ToList())
                {
                    foreach (BattleWeapon weapon in player.Weapons)
                    {
                        if (weapon.State == EWeaponState.Reloading && now >= weapon.ReloadEnd)
                        {
                            int take = Math.Min(weapon.Storage, Db.weapon[weapon.Id].bullets_count.Value - weapon.Bullets);
                            weapon.Bullets += take;
                            weapon.Storage -= take;
                            weapon.State = EWeaponState.Ready;
                            BroadcastWeapon(player, weapon);
                        }
                    }
                    if (player.State == EItemStates.Death && now - player.DeathTime >= DEATH_TIME && player.Owner != null)
                    {
                        m_players.Remove(player.Id);
                        Broadcast(EEventCode.ItemDestroyed, player.Id, null, null);
                    }
                    else if (player.State == EItemStates.Death && now - player.DeathTime >= DEATH_TIME)
                    {
                        player.State = EItemStates.Delete;
                        Broadcast(EEventCode.ItemState, player.Id, null, (byte)player.State);
                    }
                    if (player.State == EItemStates.Delete && now - player.DeathTime >= RESPAWN_DELAY && !m_ended)
                        Respawn(player);
                    if (player.IsBot && player.Owner == null && player.State == EItemStates.Normal)
                        WalkBot(player);
                }
                foreach (KeyValuePair<int, float> end in m_bulletEnds.ToList())
                {
                    if (now < end.Value)
                        continue;
                    if (!m_bulletHits.ContainsKey(end.Key))
                    {
                        RemoveBullet(end.Key);
                        continue;
                    }
                    m_bulletEnds.Remove(end.Key);
                    m_bullets.Remove(end.Key);
                    m_bulletHits.Remove(end.Key);
                }
                foreach (KeyValuePair<int, ActiveInteractor> end in m_interactors.ToList())
                {
                    if (now >= end.Value.End)
                        EndInteractor(end.Key, end.Value);
                }
                if (m_ended)
                    return;
                PickUp();
                if (GameRules == EGameRules.CaptureTheFlag)
                    UpdateFlags();
                if (GameRules == EGameRules.Domination)
                    UpdatePoints();
                if (now - m_lastSecond >= 1f)
                {
                    m_lastSecond = now;
                    int left = Math.Max(0, m_server.Options.RoundSeconds - (int)(now - m_roundStart));
                    SetRulesProperty(Base.Property_Timer, left);
                    Hashtable param = new Hashtable();
                    param[Base.Property_Timer] = left;
                    Broadcast(EEventCode.RulesEvent, -1, null, (int)EGameEvent.GAME_RULER_EVENT_GLOBAL_TIME_CHANGED, param);
                    if (left == 0)
                        EndRound(Leader());
                }
            }
        }

        void WalkBot(BattlePlayer bot)
        {
            Vector3 target = s_botPath[bot.PathPoint];
            Vector3 step = target - bot.Position;
            if (step.magnitude <= BOT_SPEED * TICK)
            {
                bot.Position = target;
                bot.PathPoint = (bot.PathPoint + 1) % s_botPath.Length;
            }
            else
            {
                bot.Position += step.normalized * BOT_SPEED * TICK;
            }
            Broadcast(EEventCode.ItemMoved, bot.Id, JSON.Serialize(new ItemMoved { m_position = NetGame.ToVec3(bot.Position), m_dt = TICK }), null);
        }

        /// <summary>
        /// Capture the flag: an enemy takes a flag at home or dropped, a friend returns a dropped
        /// one, and a carrier scores at its own base while its own flag is home.
        /// </summary>
        void UpdateFlags()
        {
            for (int team = TEAM.Team1; team <= TEAM.Team2; team++)
            {
                int enemy = team == TEAM.Team1 ? TEAM.Team2 : TEAM.Team1;
                BattlePlayer carrier;
                if (m_flagState[team] == TeamFlagInfo.STATE_CARRIED && m_players.TryGetValue(m_flagCarrier[team], out carrier))
                {
                    if (m_flagState[enemy] == TeamFlagInfo.STATE_HOME && Vector3.Distance(carrier.Position, s_bases[enemy - 1]) <= FLAG_RADIUS)
                    {
                        SetFlag(team, TeamFlagInfo.STATE_HOME, -1);
                        AddScore(enemy, 1);
                    }
                    continue;
                }
                if (m_flagState[team] == TeamFlagInfo.STATE_CARRIED)
                {
                    SetFlag(team, TeamFlagInfo.STATE_HOME, -1);
                    continue;
                }
                Vector3 flag = m_flagState[team] == TeamFlagInfo.STATE_HOME ? s_bases[team - 1] : m_flagPositions[team];
                foreach (BattlePlayer player in m_players.Values)
                {
                    if (player.State != EItemStates.Normal || Vector3.Distance(player.Position, flag) > FLAG_RADIUS)
                        continue;
                    if (player.Team == enemy)
                    {
                        SetFlag(team, TeamFlagInfo.STATE_CARRIED, player.Id);
                        break;
                    }
                    if (m_flagState[team] == TeamFlagInfo.STATE_DROPPED)
                    {
                        SetFlag(team, TeamFlagInfo.STATE_HOME, -1);
                        break;
                    }
                }
            }
        }

        void DropFlag(int team, Vector3 position)
        {
            m_flagPositions[team] = position;
            SetFlag(team, TeamFlagInfo.STATE_DROPPED, -1);
        }

        void SetFlag(int team, int state, int carrier)
        {
            m_flagState[team] = state;
            m_flagCarrier[team] = carrier;
            SetRulesProperty(TeamFlagInfo.CarrierProperty(team), carrier);
            SetRulesProperty(TeamFlagInfo.StateProperty(team), state);
        }

        /// <summary>
        /// Domination: the only team near a point captures it over CAPTURE_SECONDS; each point held
        /// scores for its team every POINT_SCORE_SECONDS.
        /// </summary>
        void UpdatePoints()
        {
            bool score = Now - m_lastPointScore >= POINT_SCORE_SECONDS;
            if (score)
                m_lastPointScore = Now;
            for (int i = 0; i < s_pointNames.Length; i++)
            {
                int[] teams = m_players.Values.Where(p => p.State == EItemStates.Normal && Vector3.Distance(p.Position, s_points[i]) <= POINT_RADIUS).Select(p => p.Team).Distinct().ToArray();
                if (teams.Length == 1 && teams[0] != m_pointTeam[i])
                {
                    if (m_pointCaptureTeam[i] != teams[0])
                    {
                        m_pointCaptureTeam[i] = teams[0];
                        m_pointProgress[i] = 0;
                        SetRulesProperty(Base.PointCaptureTeamProperty(s_pointNames[i]), teams[0]);
                    }
                    m_pointProgress[i] = Math.Min(1f, m_pointProgress[i] + TICK / CAPTURE_SECONDS);
                    if (m_pointProgress[i] >= 1f)
                    {
                        m_pointTeam[i] = teams[0];
                        SetRulesProperty(Base.PointTeamProperty(s_pointNames[i]), teams[0]);
                    }
                    SetRulesProperty(Base.PointProgressProperty(s_pointNames[i]), m_pointProgress[i]);
                }
                if (score && m_pointTeam[i] != 0)
                    AddScore(m_pointTeam[i], 1);
            }
        }

        void AddScore(int team, int score)
        {
            if (GameRules != EGameRules.Deathmatch)
                m_scores[team] += score;
            SendScore();
            int best = GameRules == EGameRules.Deathmatch ? m_players.Values.Max(p => p.Kills) : Math.Max(m_scores[1], m_scores[2]);
            if (best >= m_server.Options.ScoreToWin)
                EndRound(Leader());
        }

        void SendScore()
        {
            SetRulesProperty(Base.Property_Score1, m_scores[1]);
            SetRulesProperty(Base.Property_Score2, m_scores[2]);
            Broadcast(EEventCode.RulesEvent, -1, null, (int)EGameEvent.GAME_RULER_EVENT_SCORE_CHANGED, Scores());
        }

        Hashtable Scores()
        {
            Hashtable param = new Hashtable();
            param[Base.Property_Score1] = m_scores[1];
            param[Base.Property_Score2] = m_scores[2];
            return param;
        }

        /// <summary>The winner so far: the team ahead, or in deathmatch the player with most kills.</summary>
        int Leader()
        {
            if (GameRules == EGameRules.Deathmatch)
            {
                BattlePlayer best = m_players.Values.OrderByDescending(p => p.Kills).FirstOrDefault();
                return best != null ? best.Team : 0;
            }
            if (GameRules == EGameRules.DestroyBase)
                return m_baseHp[1] >= m_baseHp[2] ? TEAM.Team1 : TEAM.Team2;
            return m_scores[1] >= m_scores[2] ? TEAM.Team1 : TEAM.Team2;
        }

        /// <summary>
        /// Tells everyone the winner and the results, and queues each account its reward: the
        /// battle's gold and xp, with a chest for the winners.
        /// </summary>
        void EndRound(int winnerTeam)
        {
            if (m_ended)
                return;
            m_ended = true;
            List<PlayerInfo> results = m_players.Values.Select(p => new PlayerInfo
            {
                AvatarId = p.Id,
                Name = p.Name,
                Team = p.Team,
                Kills = p.Kills,
                Deads = p.Deaths,
                Xp = (int)p.BattleXp,
                Golds = (int)p.BattleGold,
            }).ToList();
            Broadcast(EEventCode.GameEnd, -1, JSON.Serialize(results), winnerTeam);
            foreach (BattlePlayer player in Clients())
                player.Account.AddReward((int)player.BattleGold, (int)player.BattleXp, player.Team == winnerTeam ? 1 : 0);
            Console.WriteLine("Battle: round over, team " + winnerTeam + " won");
        }

        /// <summary>A new round: scores, time, flags, bases and points as at the start.</summary>
        void ResetRound()
        {
            m_ended = false;
            m_roundStart = Now;
            m_lastSecond = Now;
            m_lastPointScore = Now;
            m_scores[1] = m_scores[2] = 0;
            m_rules.Clear();
            SetRulesProperty(Base.Property_MaxScore, m_server.Options.ScoreToWin);
            SendScore();
            if (GameRules == EGameRules.CaptureTheFlag)
            {
                SetFlag(TEAM.Team1, TeamFlagInfo.STATE_HOME, -1);
                SetFlag(TEAM.Team2, TeamFlagInfo.STATE_HOME, -1);
            }
            if (GameRules == EGameRules.DestroyBase)
            {
                for (int team = TEAM.Team1; team <= TEAM.Team2; team++)
                {
                    m_baseHp[team] = BASE_HP;
                    SetRulesProperty(Base.BaseHpMaxProperty(team), BASE_HP);
                    SetRulesProperty(Base.BaseHpProperty(team), BASE_HP);
                }
            }
            if (GameRules == EGameRules.Domination)
            {
                for (int i = 0; i < s_pointNames.Length; i++)
                {
                    m_pointTeam[i] = m_pointCaptureTeam[i] = 0;
                    m_pointProgress[i] = 0f;
                    SetRulesProperty(Base.PointTeamProperty(s_pointNames[i]), 0);
                    SetRulesProperty(Base.PointCaptureTeamProperty(s_pointNames[i]), 0);
                    SetRulesProperty(Base.PointProgressProperty(s_pointNames[i]), 0f);
                }
            }
            foreach (BattlePlayer player in m_players.Values)
            {
                player.Kills = player.Deaths = 0;
                player.BattleXp = player.BattleGold = 0;
            }
        }

        IEnumerable<BattlePlayer> Clients()
        {
            return m_players.Values.Where(p => p.Connection != null).ToList();
        }

        void SendCreate(BattlePlayer to, BattlePlayer player)
        {
            ItemReplicationSnapshot snapshot = new ItemReplicationSnapshot
            {
                m_id = player.Id,
                m_type = EItemType.Player,
                m_state = (byte)player.State,
                m_position = NetGame.ToVec3(player.Position),
                m_rotation = player.Rotation,
                m_isMine = to == player,
                m_team = player.Team,
                m_weapons = WeaponSnapshots(player),
                m_activeWeaponId = player.ActiveWeaponId,
            };
            Hashtable properties = new Hashtable();
            properties[ItemPropertiesName.Name] = player.Name;
            properties[ItemPropertiesName.Xp] = player.Account != null ? player.Account.Xp : 0;
            properties[ItemPropertiesName.VehicleId] = player.VehicleId;
            properties[ItemPropertiesName.HatId] = player.HatId;
            properties[ItemPropertiesName.Hp] = player.Hp;
            properties[ItemPropertiesName.HpMax] = player.HpMax;
            properties[ItemPropertiesName.MoveSpeed] = MoveSpeed(player);
            properties[ItemPropertiesName.DamageMult] = 100;
            properties[Base.Property_ItemTeam] = player.Team;
            properties[Base.Property_ItemKills] = player.Kills;
            properties[Base.Property_ItemDeads] = player.Deaths;
            if (player.Owner != null)
            {
                properties[ItemPropertiesName.AiOwnerId] = player.Owner.Id;
                properties[InitLook] = new Mathv.Vec3(0, 0, 1);
            }
            SendEvent(to, EEventCode.ItemCreated, player.Id, JSON.Serialize(snapshot), null, properties);
        }

        List<WeaponReplicationSnapshot> WeaponSnapshots(BattlePlayer player)
        {
            return player.Weapons.Select(Snapshot).ToList();
        }

        static BattleWeapon FindWeapon(BattlePlayer player, int weaponId, int slot)
        {
            return player.Weapons.Find(w => w.Id == weaponId && w.Slot == slot);
        }

        static WeaponReplicationSnapshot Snapshot(BattleWeapon weapon)
        {
            return new WeaponReplicationSnapshot { m_id = weapon.Id, m_slot = weapon.Slot, m_state = weapon.State, m_bullets = weapon.Bullets, m_storage = weapon.Storage };
        }

        void BroadcastWeapon(BattlePlayer player, BattleWeapon weapon)
        {
            Broadcast(EEventCode.WeaponState, player.Id, JSON.Serialize(Snapshot(weapon)), null);
        }

        void BroadcastInventory(BattlePlayer player)
        {
            Broadcast(EEventCode.ItemInventory, player.Id, JSON.Serialize(WeaponSnapshots(player)), player.ActiveWeaponId);
        }

        void BroadcastCreate(BattlePlayer player)
        {
            foreach (BattlePlayer to in Clients())
                SendCreate(to, player);
        }

        void BroadcastProperty(BattlePlayer player, string name, object value)
        {
            foreach (BattlePlayer to in Clients())
            {
                Dictionary<byte, object> parameters = Parameters(player.Id, null, value, null);
                parameters[EBattleParameterCode.Name] = name;
                Send(to, EEventCode.ItemProperty, parameters);
            }
        }

        void SetRulesProperty(string name, object value)
        {
            m_rules[name] = value;
            foreach (BattlePlayer to in Clients())
                SendRulesProperty(to, name, value);
        }

        void SendRulesProperty(BattlePlayer to, string name, object value)
        {
            Dictionary<byte, object> parameters = Parameters(-1, null, value, null);
            parameters[EBattleParameterCode.Name] = name;
            Send(to, EEventCode.RulesProperty, parameters);
        }

        void Broadcast(EEventCode code, int itemId, string data, object value, BattlePlayer except = null)
        {
            Broadcast(code, itemId, data, value, null, except);
        }

        void Broadcast(EEventCode code, int itemId, string data, object value, Hashtable table, BattlePlayer except = null)
        {
            foreach (BattlePlayer to in Clients())
            {
                if (to != except)
                    SendEvent(to, code, itemId, data, value, table);
            }
        }

        void SendEvent(BattlePlayer to, EEventCode code, int itemId, string data, object value, Hashtable table)
        {
            if (to.Connection != null)
                Send(to, code, Parameters(itemId, data, value, table));
        }

        static Dictionary<byte, object> Parameters(int itemId, string data, object value, Hashtable table)
        {
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[EBattleParameterCode.ItemId] = itemId;
            if (data != null)
                parameters[EParameterCode.Data] = data;
            if (value != null)
                parameters[EBattleParameterCode.Value] = value;
            if (table != null)
                parameters[EBattleParameterCode.Table] = table;
            return parameters;
        }

        static void Send(BattlePlayer to, EEventCode code, Dictionary<byte, object> parameters)
        {
            to.Connection.SendEvent(new EventData { Code = (byte)code, Parameters = parameters });
        }
    }
}
