namespace MMO.Common.World.Rules
{
    /// <summary>
    /// Game modes; each has its rules view on the client (Rules.Deathmatch, TeamDeathmatch, CTFView,
    /// DestroyBase, Domination).
    /// </summary>
    public enum EGameRules
    {
        Deathmatch = 0,
        TeamDeathmatch = 1,
        CaptureTheFlag = 2,
        DestroyBase = 3,
        Domination = 4,
    }
}
