namespace MMO.Common
{
    /// <summary>
    /// Rules events the battle server sends with a table of values: the scores ("score1",
    /// "score2") and the round time left in seconds ("timer").
    /// </summary>
    public enum EGameEvent
    {
        GAME_RULER_EVENT_SCORE_CHANGED = 1,
        GAME_RULER_EVENT_GLOBAL_TIME_CHANGED = 2,
    }
}
