namespace MMO.Common.NetData
{
    /// <summary>
    /// The client has loaded the level and enters it with its account and mech.
    /// </summary>
    public class Cl2Sv_EnterWorld
    {
        public string m_token;
        public int m_vehicleId;
        public int m_hatId;
    }

    /// <summary>
    /// One shot of the avatar's weapon: from where, which way (for a ray, the point it hit), and
    /// the target a ray hit or a homing bullet follows (-1: none).
    /// </summary>
    public class Cl2Sv_Attack
    {
        public int m_weaponId;
        public int m_slot;
        public Mathv.Vec3 m_position;
        public Mathv.Vec3 m_direction;
        public int m_targetId = -1;
        public int m_chunkId;
    }

    /// <summary>
    /// The avatar's bullet exploded there, on a target (-1: none).
    /// </summary>
    public class Cl2Sv_CreateExplosion
    {
        public Mathv.Vec3 m_position;
        public int m_bulletId;
        public int m_targetId = -1;
        public int m_weaponDbId;
    }
}
