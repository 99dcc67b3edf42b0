namespace UI
{
    /// <summary>
    /// Which start button the hangar shows: start alone or as the group's leader, ready / not ready
    /// as a member, or the leader waiting for members.
    /// </summary>
    public enum StartButtonsState
    {
        START,
        READY,
        NOT_READY,
        MEMBERS_NOT_READY,
    }
}
