using System.Collections.Generic;
using MMO.Common.Operations;

namespace MMO.Common.NetData
{
    /// <summary>
    /// An item as a client first sees it.
    /// </summary>
    public class ItemReplicationSnapshot
    {
        public int m_id;
        public EItemType m_type;
        public byte m_state;
        public Mathv.Vec3 m_position;
        public float m_rotation;
        /// <summary>The receiving client's own avatar, or a bullet it fired.</summary>
        public bool m_isMine;
        /// <summary>Bullet record id of a bullet, weapon record id of a weapon.</summary>
        public int m_dbId;
        /// <summary>Of a bullet: who fired it, at whom (-1: none), with which weapon and slot.</summary>
        public int m_casterId = -1;
        public int m_targetId = -1;
        public int m_weaponDbId;
        public int m_slotId = -1;
        public Mathv.Vec3 m_forward;
        public int m_team;
        /// <summary>Of a player: its weapons and the one in hand.</summary>
        public List<WeaponReplicationSnapshot> m_weapons = new List<WeaponReplicationSnapshot>();
        public int m_activeWeaponId = -1;
    }

    /// <summary>
    /// One weapon of a player: its record id, slot, state and bullets. Cl2Sv_ChangeWeaponState and
    /// Cl2Sv_DropWeapon send it as their request, naming the weapon and slot (and the new state).
    /// </summary>
    public class WeaponReplicationSnapshot
    {
        public int m_id;
        public int m_slot;
        public EWeaponState m_state;
        /// <summary>In the magazine.</summary>
        public int m_bullets;
        /// <summary>Spare, to reload from.</summary>
        public int m_storage;
    }
}
