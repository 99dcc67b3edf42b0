using MMO.Common.World.Rules;
using UnityEngine;

namespace MMO.Client.Unity.World.Objects
{
    /// <summary>
    /// A team's base in a destroy-the-base level; its hp follow the rules properties
    /// "base1.hp" and "base1.hpmax" of its team.
    /// </summary>
    public class Destroyable : MonoBehaviour
    {
        public int teamId;
        public int hp = 1;
        public int hpMax = 1;

        private void Start()
        {
            NetGame.Instance.Scene.RulesImpl.PropertyChanged += OnRulesPropertyChanged;
            OnRulesPropertyChanged(Base.BaseHpProperty(teamId), NetGame.Instance.Scene.RulesImpl.GetProperty(Base.BaseHpProperty(teamId)));
            OnRulesPropertyChanged(Base.BaseHpMaxProperty(teamId), NetGame.Instance.Scene.RulesImpl.GetProperty(Base.BaseHpMaxProperty(teamId)));
        }

        private void OnDestroy()
        {
            NetGame.Instance.Scene.RulesImpl.PropertyChanged -= OnRulesPropertyChanged;
        }

        private void OnRulesPropertyChanged(string name, object value)
        {
            if (value == null)
                return;
            if (name == Base.BaseHpProperty(teamId))
                hp = (int)value;
            else if (name == Base.BaseHpMaxProperty(teamId))
                hpMax = (int)value;
        }
    }
}
