namespace MMO.Common
{
    /// <summary>
    /// One sent operation: what the caller hears back in its callback.
    /// </summary>
    public interface IOperationHandler
    {
        object GetResponse();
    }
}
