namespace MMO.Common.NetData
{
    /// <summary>
    /// An item's new position and the seconds the step took.
    /// </summary>
    public class ItemMoved
    {
        public Mathv.Vec3 m_position;
        public float m_dt;
    }

    /// <summary>
    /// Where the server puts an item: position and yaw in degrees.
    /// </summary>
    public class ItemSynchPos
    {
        public Mathv.Vec3 m_position;
        public float m_rotation;
    }
}
