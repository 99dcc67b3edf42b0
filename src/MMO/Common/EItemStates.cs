namespace MMO.Common
{
    /// <summary>
    /// Life state of a world item. The parts of the code name the same state in different ways:
    /// a spawned, living item is Normal (also Alive, Live, e_life, InGame, Activated); a dying one
    /// is Death (also Dead); one out of the world, waiting to respawn, is Delete (also Freezed).
    /// </summary>
    public enum EItemStates : byte
    {
        Normal = 0,
        Death = 1,
        Delete = 2,

        Alive = Normal,
        Live = Normal,
        e_life = Normal,
        InGame = Normal,
        Activated = Normal,
        Dead = Death,
        Freezed = Delete,
    }
}
