namespace MMO.Common.Operations
{
    /// <summary>
    /// What a client reports for an AI item: the point its turret turns to, or where an AI's bullet
    /// exploded.
    /// </summary>
    public class Cl2Sv_AiRequest
    {
        public enum EAiReqType
        {
            TurretRotate = 0,
            BulletEvent = 1,
        }

        public class Request
        {
            public int m_itemId;
            public EAiReqType m_type;
            public Mathv.Vec3 m_point1;
            public Mathv.Vec3 m_point2;
        }

        public class Response
        {
        }
    }
}
