namespace MMO.Common.Operations
{
    /// <summary>
    /// Operation codes of the reception server. Values go over the wire, so new ones are added at
    /// the end.
    /// </summary>
    public enum EOperationCode : byte
    {
        Login = 1,
        Cl2Rc_GetTopInfo = 2,
    }

    /// <summary>
    /// Parameter keys of an operation message: the request or response as JSON, and the id that
    /// pairs a response with its request.
    /// </summary>
    public static class EParameterCode
    {
        public const byte Data = 0;
        public const byte RequestId = 1;
    }
}
