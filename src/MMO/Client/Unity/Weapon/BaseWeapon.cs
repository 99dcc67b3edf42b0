using System;
using MMO.Common.NetData;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity.Weapon
{
    /// <summary>
    /// One weapon of a player's mech as the server keeps it: its record, state and bullets. The
    /// owner's client shoots through TryAttack; the server answers with the weapon's new state.
    /// </summary>
    public class BaseWeapon
    {
        private readonly NetGame m_game;
        private float m_attackTime = float.MinValue;
        private float m_reloadStartTime;

        /// <summary>
        /// Told the old state when the state changes.
        /// </summary>
        public event Action<EWeaponState> onChangeState;

        public BaseWeapon(NetGame game, Item owner, WeaponReplicationSnapshot snapshot)
        {
            m_game = game;
            Owner = owner;
            Id = snapshot.m_id;
            State = snapshot.m_state;
            CurrBulletsCount = snapshot.m_bullets;
            StorageBulletsCount = snapshot.m_storage;
        }

        /// <summary>The weapon record's id.</summary>
        public int Id { get; private set; }
        public Item Owner { get; private set; }
        public EWeaponState State { get; private set; }
        /// <summary>In the magazine.</summary>
        public int CurrBulletsCount { get; private set; }
        /// <summary>Spare, to reload from.</summary>
        public int StorageBulletsCount { get; private set; }

        public StaticData.weapon Record { get { return StaticDb.Instance.weapon[Id]; } }
        public int BulletId { get { return Record.bullet_id.Value; } }
        public StaticData.bullet RecordBullet { get { return StaticDb.Instance.bullet[BulletId]; } }
        /// <summary>Seconds between two shots.</summary>
        public float Cooldown { get { return Record.cooldown.Value; } }

        /// <summary>0 right after a shot, 1 once the next one can go.</summary>
        public float CooldownProgress
        {
            get { return Cooldown > 0 ? Mathf.Clamp01((Time.time - m_attackTime) / Cooldown) : 1f; }
        }

        /// <summary>0 when a reload starts, 1 when it is done.</summary>
        public float ReloadProgress
        {
            get { return Mathf.Clamp01((Time.time - m_reloadStartTime) / Record.reload_time.Value); }
        }

        public bool IsCanAttack()
        {
            return State != EWeaponState.Reloading && CurrBulletsCount > 0 && Time.time - m_attackTime >= Cooldown;
        }

        /// <summary>
        /// One shot from a point in a direction (for a ray, the point hit), at a target (-1: none)
        /// and a hit part; false while the weapon cannot shoot. With bSend the shot goes to the
        /// server, which makes its bullet.
        /// </summary>
        public bool TryAttack(Vector3 position, Vector3 direction, int slot, bool bSend, int targetId, int chunkId)
        {
            if (!IsCanAttack())
                return false;
            m_attackTime = Time.time;
            CurrBulletsCount--;
            if (bSend)
            {
                m_game.SendItemRequest(EItemRequestCode.Attack, new Cl2Sv_Attack
                {
                    m_weaponId = Id,
                    m_slot = slot,
                    m_position = NetGame.ToVec3(position),
                    m_direction = NetGame.ToVec3(direction),
                    m_targetId = targetId,
                    m_chunkId = chunkId,
                });
            }
            return true;
        }

        internal void Change(WeaponReplicationSnapshot snapshot)
        {
            EWeaponState old = State;
            State = snapshot.m_state;
            CurrBulletsCount = snapshot.m_bullets;
            StorageBulletsCount = snapshot.m_storage;
            if (State == EWeaponState.Reloading && old != EWeaponState.Reloading)
                m_reloadStartTime = Time.time;
            if (State != old && onChangeState != null)
                onChangeState(old);
        }
    }
}
