namespace UI
{
    /// <summary>
    /// Language of the texts; kept in PlayerPrefs as its number.
    /// </summary>
    public enum ELanguage
    {
        NOT_INITED = -1,
        EN = 0,
        RU = 1,
        PL = 2,
    }
}
