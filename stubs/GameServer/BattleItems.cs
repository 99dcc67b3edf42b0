// Stand-in for the game's servers (not rebuilt): the battle room's interactors and AI turrets.
// An interactor is an effect a bullet puts on a player for a while (shield, speed, root, jump) or
// at once (repair, heal); a turret is an AI item a player places, driven by that player's client.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.NetData;
using MMO.DbProxy;
using MMO.DbProxy.StaticData;
using UnityEngine;

namespace GameServer
{
    /// <summary>An interactor on a player until its end.</summary>
    public class ActiveInteractor
    {
        public int PlayerId;
        public EInteractorType Type;
        public float End;
    }

    public partial class BattleRoom
    {
        /// <summary>The item property with a turret's first look direction.</summary>
        public const string InitLook = "initlook";

        static BattleRoom()
        {
            PhotonPeer.RegisterType(typeof(Mathv.Vec3), Mathv.Vec3.PHOTON_CODE, Mathv.Vec3.Serialize, Mathv.Vec3.Deserialize);
        }

        /// <summary>
        /// Puts an interactor on the player, its view shown for its time (1 s at least): a repair or
        /// heal gives back the full hp, speed doubles the move speed and root stops it until the
        /// end, and a shield keeps all damage off.
        /// </summary>
        void Interact(BattlePlayer target, int interactorId, float seconds)
        {
            EInteractorType type = (EInteractorType)interactorId;
            int instanceId = ++m_lastInteractorId;
            m_interactors[instanceId] = new ActiveInteractor { PlayerId = target.Id, Type = type, End = Now + Math.Max(seconds, 1f) };
            Broadcast(EEventCode.AddInteractor, target.Id, null, new[] { interactorId, instanceId });
            if (type == EInteractorType.ADD_HP || type == EInteractorType.MASS_HEAL || type == EInteractorType.MODULE_REPAIR)
            {
                target.Hp = target.HpMax;
                BroadcastProperty(target, ItemPropertiesName.Hp, target.Hp);
                Console.WriteLine("Battle: " + target.Name + " repaired, hp " + target.Hp + "/" + target.HpMax);
            }
            if (type == EInteractorType.SPEED || type == EInteractorType.ROOT)
                BroadcastProperty(target, ItemPropertiesName.MoveSpeed, MoveSpeed(target));
        }

        void EndInteractor(int instanceId, ActiveInteractor interactor)
        {
            m_interactors.Remove(instanceId);
            Broadcast(EEventCode.RemoveInteractor, interactor.PlayerId, null, instanceId);
            BattlePlayer player;
            if ((interactor.Type == EInteractorType.SPEED || interactor.Type == EInteractorType.ROOT) && m_players.TryGetValue(interactor.PlayerId, out player))
                BroadcastProperty(player, ItemPropertiesName.MoveSpeed, MoveSpeed(player));
        }

        bool Has(BattlePlayer player, EInteractorType type)
        {
            return m_interactors.Values.Any(i => i.PlayerId == player.Id && i.Type == type);
        }

        /// <summary>The vehicle's speed (0..100 as 1..8), doubled by a speed interactor, 0 when rooted.</summary>
        int MoveSpeed(BattlePlayer player)
        {
            if (Has(player, EInteractorType.ROOT))
                return 0;
            int speed = (int)(1 + 7 * Db.vehicle[player.VehicleId].speed.Value / 100f);
            return Has(player, EInteractorType.SPEED) ? speed * 2 : speed;
        }

        /// <summary>
        /// A turret of the player's team where its bullet fell: the vehicle the bullet names, with
        /// that vehicle's armored weapon; the player's client aims and fires it. It does not walk,
        /// and leaves the world when destroyed.
        /// </summary>
        void AddTurret(BattlePlayer owner, Vector3 position, int vehicleId)
        {
            BattlePlayer turret = new BattlePlayer { Id = ++m_lastItemId, IsBot = true, Owner = owner, Name = "Turret", Team = owner.Team, VehicleId = vehicleId };
            Spawn(turret, new Vector3(position.x, 0, position.z));
            turret.Weapons.Add(NewWeapon(Db.vehicle[vehicleId].armored_weapon_id.Value, 0, 1));
            turret.ActiveWeaponId = turret.Weapons[0].Id;
            m_players[turret.Id] = turret;
            BroadcastCreate(turret);
            Console.WriteLine("Battle: " + owner.Name + " placed a turret at " + position.x.ToString("0.0") + ", " + position.z.ToString("0.0"));
        }

        /// <summary>
        /// Who of the player's mech and turrets shot with that weapon: the one with it nearest the
        /// point the shot came from.
        /// </summary>
        BattlePlayer Shooter(BattlePlayer player, int weaponId, int slot, Vector3 from)
        {
            return m_players.Values.Where(p => (p == player || p.Owner == player) && FindWeapon(p, weaponId, slot) != null)
                .OrderBy(p => Vector3.Distance(p.Position, from)).FirstOrDefault() ?? player;
        }

        /// <summary>The turret's client tells where it turns to (relayed as its look), or where its bullet fell.</summary>
        EOpRet AiRequest(BattlePlayer player, MMO.Common.Operations.Cl2Sv_AiRequest.Request request)
        {
            BattlePlayer turret;
            if (!m_players.TryGetValue(request.m_itemId, out turret) || turret.Owner != player)
                return request.m_type == MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType.BulletEvent ? EOpRet.Success : EOpRet.Error;
            if (request.m_type == MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType.TurretRotate)
                Broadcast(EEventCode.ItemLook, turret.Id, JSON.Serialize(request.m_point1), null, player);
            return EOpRet.Success;
        }
    }
}
