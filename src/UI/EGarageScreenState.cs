namespace UI
{
    /// <summary>
    /// The hangar's page: main, garage or mech customizing.
    /// </summary>
    public enum EGarageScreenState
    {
        eMAIN,
        eGARAGE,
        eCASTOMIZE,
    }
}
