namespace UI
{
    /// <summary>
    /// What a promo banner does when pressed.
    /// </summary>
    public enum EBannerType
    {
        /// <summary>Opens the garage on the banner's tank.</summary>
        OpenTank,
    }
}
