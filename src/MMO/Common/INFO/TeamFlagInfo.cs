namespace MMO.Common.INFO
{
    /// <summary>
    /// States of a capture-the-flag flag and the names of its rules properties, "flag1.state" and
    /// "flag1.carrier" (an item id, -1 for none) for team 1's flag.
    /// </summary>
    public static class TeamFlagInfo
    {
        public const int STATE_HOME = 0;
        public const int STATE_DROPPED = 1;
        public const int STATE_CARRIED = 2;

        public static string StateProperty(int teamId)
        {
            return "flag" + teamId + ".state";
        }

        public static string CarrierProperty(int teamId)
        {
            return "flag" + teamId + ".carrier";
        }
    }
}
