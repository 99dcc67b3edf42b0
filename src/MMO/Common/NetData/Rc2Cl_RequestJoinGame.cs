namespace MMO.Common.NetData
{
    /// <summary>
    /// The answer to a GameRequest: the battle server to join ("host:port"), the level to load and
    /// the rules.
    /// </summary>
    public class Rc2Cl_RequestJoinGame
    {
        public string m_host;
        public string m_level;
        public World.Rules.EGameRules m_rules;
    }
}
