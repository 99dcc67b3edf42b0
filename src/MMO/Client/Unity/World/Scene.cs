using MMO.Client.Unity.World.Rules;

namespace MMO.Client.Unity.World
{
    /// <summary>
    /// The battle level on the server side: its rules.
    /// </summary>
    public class Scene
    {
        private readonly RulesImpl m_rules = new RulesImpl();

        public RulesImpl RulesImpl { get { return m_rules; } }
    }
}
