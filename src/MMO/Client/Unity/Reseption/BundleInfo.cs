using System;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// A bundle on offer to the player and when the offer ends, in local time; id -1 when none.
    /// </summary>
    public class BundleInfo
    {
        public int id = -1;
        public DateTime endtime;
    }
}
