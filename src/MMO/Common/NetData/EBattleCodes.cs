namespace MMO.Common.NetData
{
    /// <summary>
    /// What the battle server sends unasked (EventData.Code). The item is named by the parameter
    /// ItemId; see each code for the rest.
    /// </summary>
    public enum EEventCode : byte
    {
        /// <summary>Data: ItemReplicationSnapshot; Table: the item's properties.</summary>
        ItemCreated = 1,
        ItemDestroyed = 2,
        /// <summary>Name and Value of one property.</summary>
        ItemProperty = 3,
        /// <summary>Value: the EItemStates as a byte.</summary>
        ItemState = 4,
        /// <summary>Data: ItemMoved.</summary>
        ItemMoved = 5,
        /// <summary>Data: ItemSynchPos; the item is put there (a teleport, a spawn).</summary>
        ItemSynchPos = 6,
        ItemJump = 7,
        /// <summary>Data: Vec3, the point or direction the item looks to.</summary>
        ItemLook = 8,
        /// <summary>Data: the list of WeaponReplicationSnapshot; Value: the active weapon id.</summary>
        ItemInventory = 9,
        /// <summary>Value: the weapon id in hand.</summary>
        ItemActiveWeapon = 10,
        /// <summary>Data: WeaponReplicationSnapshot of one weapon.</summary>
        WeaponState = 11,
        /// <summary>Value: int[] { interactor id, instance id }.</summary>
        AddInteractor = 12,
        /// <summary>Value: the instance id.</summary>
        RemoveInteractor = 13,
        /// <summary>ItemId: the caster; Data: Sv2Cl_DamageInfo.</summary>
        DamageInfo = 14,
        /// <summary>Value: the emoji tag.</summary>
        Emoji = 15,
        /// <summary>Value: the EGameEvent as an int; Table: its values.</summary>
        RulesEvent = 16,
        /// <summary>Name and Value of one rules property.</summary>
        RulesProperty = 17,
        /// <summary>Value: the winner team; Data: the list of PlayerInfo.</summary>
        GameEnd = 18,
    }

    /// <summary>
    /// Item requests to the battle server, sent as operations beside the Cl2Sv_* ones (Data: the
    /// message named).
    /// </summary>
    public enum EItemRequestCode : byte
    {
        /// <summary>Cl2Sv_EnterWorld; the server answers once the avatar is made.</summary>
        EnterWorld = 110,
        /// <summary>ItemMoved of the avatar; each is answered.</summary>
        ItemMove = 111,
        /// <summary>Vec3 the avatar looks to.</summary>
        ItemLook = 112,
        ItemJump = 113,
        /// <summary>Cl2Sv_Attack.</summary>
        Attack = 114,
        /// <summary>Cl2Sv_CreateExplosion.</summary>
        CreateExplosion = 115,
    }

    /// <summary>
    /// Parameter keys of battle events, beside EParameterCode.Data.
    /// </summary>
    public static class EBattleParameterCode
    {
        public const byte ItemId = 2;
        public const byte Name = 3;
        public const byte Value = 4;
        public const byte Table = 5;
    }
}
