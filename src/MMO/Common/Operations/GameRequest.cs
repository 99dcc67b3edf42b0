namespace MMO.Common.Operations
{
    /// <summary>
    /// Asks for a battle with a mech and rules; the server answers with Rc2Cl_RequestJoinGame.
    /// </summary>
    public class GameRequest
    {
        public class Request
        {
            public int m_vehicleId;
            public World.Rules.EGameRules m_rules;
        }

        public class Response
        {
        }
    }
}
