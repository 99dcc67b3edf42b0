namespace MMO.Common.Operations
{
    public enum EAccSynchType
    {
        GooglePlay = 0,
    }
}
