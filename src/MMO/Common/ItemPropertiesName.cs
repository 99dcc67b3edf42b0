namespace MMO.Common
{
    /// <summary>
    /// Keys of a world item's properties.
    /// </summary>
    public static class ItemPropertiesName
    {
        public const string Name = "name";
        public const string Xp = "xp";
        /// <summary>Set on a player the server itself drives.</summary>
        public const string ServerAi = "server_ai";
        /// <summary>Id of the player whose client drives this AI item.</summary>
        public const string AiOwnerId = "ai_owner";
        public const string VehicleId = "vehicleId";
        public const string HatId = "hatId";
        public const string Hp = "hp";
        public const string HpMax = "hp.max";
        /// <summary>Move speed, 1..8.</summary>
        public const string MoveSpeed = "move_speed";
        /// <summary>Damage multiplier in percent.</summary>
        public const string DamageMult = "damage_mult";
    }
}
