namespace MMO.Common.Operations
{
    /// <summary>
    /// The player picks the mech it spawns with next.
    /// </summary>
    public class Cl2Sv_TryChangeVehicle
    {
        public class Request
        {
            public int m_vehicleId;
        }

        public class Response
        {
        }
    }
}
