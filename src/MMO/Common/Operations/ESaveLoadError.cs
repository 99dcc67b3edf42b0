namespace MMO.Common.Operations
{
    public enum ESaveLoadError
    {
        Ok = 0,
        NoId = 1,
    }
}
