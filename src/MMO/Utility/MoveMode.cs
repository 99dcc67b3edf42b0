namespace MMO.Utility
{
    /// <summary>
    /// How a piece of destructible scenery moves and breaks; 0 stands still.
    /// </summary>
    public enum MoveMode
    {
        NONE = 0,
        RANDOM_WALK = 1,
        TREE = 2,
        WATER_TOWER = 3,
        TRASH = 4,
    }
}
