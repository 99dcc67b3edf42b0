namespace Core
{
    /// <summary>
    /// The game as a whole.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// The player's level for an amount of xp.
        /// </summary>
        public static int Xp2LevelId(int xp)
        {
            return StaticData.Player.PlayerUtils.Xp2Level(xp);
        }
    }
}
