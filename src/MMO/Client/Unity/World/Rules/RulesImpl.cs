using System;
using System.Collections;

namespace MMO.Client.Unity.World.Rules
{
    /// <summary>
    /// The game mode's properties as the server sends them (scores, time, flags, bases, points).
    /// </summary>
    public class RulesImpl
    {
        private readonly Hashtable m_properties = new Hashtable();

        /// <summary>Name, new value.</summary>
        public event Action<string, object> PropertyChanged;

        /// <summary>Null until the server has sent it.</summary>
        public object GetProperty(string name)
        {
            return m_properties[name];
        }

        internal void SetProperty(string name, object value)
        {
            m_properties[name] = value;
            if (PropertyChanged != null)
                PropertyChanged(name, value);
        }
    }
}
