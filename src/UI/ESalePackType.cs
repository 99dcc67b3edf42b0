namespace UI
{
    /// <summary>
    /// The store pack a banner offers: the starter pack in the account's first day, the freedom
    /// pack in the two days after.
    /// </summary>
    public enum ESalePackType
    {
        StarterPack,
        FreedomPack,
    }
}
