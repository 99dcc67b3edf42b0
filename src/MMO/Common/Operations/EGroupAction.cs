namespace MMO.Common.Operations
{
    public enum EGroupAction
    {
        READY = 0,
        NOT_READY = 1,
        /// <summary>The leader starts: the members go to the Lobby.</summary>
        START = 2,
    }
}
