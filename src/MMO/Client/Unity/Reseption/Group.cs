namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The player's group as the server last told it (Rc2Cl_ChangeGroupState).
    /// </summary>
    public class Group
    {
        public class MemberInfo
        {
            public int accountId;
            public bool ready;
        }

        /// <summary>The leader first.</summary>
        public MemberInfo[] Members { get; internal set; }
    }
}
