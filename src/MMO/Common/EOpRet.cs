namespace MMO.Common
{
    /// <summary>
    /// Result of an operation as the server returns it.
    /// </summary>
    public enum EOpRet : short
    {
        Success = 0,
        RC_Ok = Success,
        Error = 1,
        NotAuthorized = 2,
    }
}
