using System.Collections;
using MMO.Common.NetData;
using UnityEngine;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A bullet in flight: its record, who fired it with which weapon, and at whom.
    /// </summary>
    public class Bullet : Item
    {
        public Bullet(NetGame game, ItemReplicationSnapshot snapshot, Hashtable properties, Item caster, Item target)
            : base(game, snapshot, properties)
        {
            Caster = caster;
            Target = target;
        }

        public StaticData.bullet DbRecord { get { return StaticDb.Instance.bullet[Replication.m_dbId]; } }
        public Item Caster { get; private set; }
        /// <summary>Null when it flies straight.</summary>
        public Item Target { get; private set; }
        public Vector3 StartForward { get { return NetGame.ToVector(Replication.m_forward); } }
        public int WeaponDbId { get { return Replication.m_weaponDbId; } }
        /// <summary>Slot of the weapon it came from, -1 for none.</summary>
        public int SlotId { get { return Replication.m_slotId; } }
    }
}
