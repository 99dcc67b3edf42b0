namespace MMO.Common.Operations
{
    /// <summary>
    /// State of a weapon in a player's hands. Reloading is also named Reload.
    /// </summary>
    public enum EWeaponState : byte
    {
        Ready = 0,
        Shooting = 1,
        Reloading = 2,

        Reload = Reloading,
    }
}
