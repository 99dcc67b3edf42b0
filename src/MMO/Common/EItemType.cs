namespace MMO.Common
{
    /// <summary>
    /// Kind of a world item. A player's mech, whether a person or a bot drives it, is Player (also
    /// ITEM_TYPE_PLAYER, e_userBot).
    /// </summary>
    public enum EItemType : byte
    {
        Player = 0,
        Bullet = 1,
        /// <summary>A weapon lying in the level, to be picked up.</summary>
        Weapon = 2,

        ITEM_TYPE_PLAYER = Player,
        e_userBot = Player,
    }
}
