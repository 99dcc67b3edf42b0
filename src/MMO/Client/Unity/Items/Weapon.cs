/*
 * Client copy of a weapon item lying in the level; its static record is looked up on every read by
 * the database id it was replicated with.
 */
using System.Collections;
using MMO.Common.NetData;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A weapon lying in the level.
    /// </summary>
    public class Weapon : Item
    {
        public Weapon(NetGame game, ItemReplicationSnapshot snapshot, Hashtable properties)
            : base(game, snapshot, properties)
        {
        }

        public StaticData.weapon DbRecord { get { return StaticDb.Instance.weapon[Replication.m_dbId]; } }
    }
}
