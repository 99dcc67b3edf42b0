namespace MMO.Common
{
    /// <summary>
    /// Team numbers of the team modes; Item.Team is an int. In deathmatch each player has a team of
    /// its own.
    /// </summary>
    public static class TEAM
    {
        public const int Team1 = 1;
        public const int Team2 = 2;
    }
}
