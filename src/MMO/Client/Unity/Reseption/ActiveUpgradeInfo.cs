namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The running weapon upgrade: its time passed is TimeDiff at ResponceTime (Time.time) plus
    /// the time since.
    /// </summary>
    public class ActiveUpgradeInfo
    {
        public int ItemId { get; internal set; }
        public StaticData.Upgrades.EUpgradeType UpgradeType { get; internal set; }
        public float ResponceTime { get; internal set; }
        public int TimeDiff { get; internal set; }
    }
}
