using System.Collections;
using MMO.Common.NetData;
using UnityEngine;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// The player's own mech.
    /// </summary>
    public class MyItem : AvatarItem
    {
        public MyItem(NetGame game, ItemReplicationSnapshot snapshot, Hashtable properties)
            : base(game, snapshot, properties)
        {
        }

        /// <summary>
        /// Reports that a bullet of this player exploded at a point, on a target item (-1: none).
        /// </summary>
        public void TryCreateExplosion(Vector3 position, int bulletItemId, int targetItemId, int weaponDbId)
        {
            m_game.SendItemRequest(EItemRequestCode.CreateExplosion, new Cl2Sv_CreateExplosion
            {
                m_position = NetGame.ToVec3(position),
                m_bulletId = bulletItemId,
                m_targetId = targetItemId,
                m_weaponDbId = weaponDbId,
            });
        }
    }
}
