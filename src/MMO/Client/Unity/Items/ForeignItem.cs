using System.Collections;
using MMO.Common.NetData;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// Another player's mech, a person's or a bot's.
    /// </summary>
    public class ForeignItem : AvatarItem
    {
        public ForeignItem(NetGame game, ItemReplicationSnapshot snapshot, Hashtable properties)
            : base(game, snapshot, properties)
        {
        }
    }
}
