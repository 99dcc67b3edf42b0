namespace MMO.Common.Operations
{
    public enum EChatMessageType
    {
        /// <summary>A message to a chat channel, such as the global or a clan channel.</summary>
        Channel = 0,
    }
}
