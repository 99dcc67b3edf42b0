using System;
using MMO.Common;
using MMO.Common.INFO;
using UnityEngine;

namespace MMO.Client.Unity.World.Objects
{
    /// <summary>
    /// A team's flag in a capture-the-flag level. It follows the rules properties of its team
    /// (TeamFlagInfo): at home its view sits on this object; carried, it is handed to the carrier.
    /// </summary>
    public class TeamFlag : MonoBehaviour
    {
        public int teamId;
        public Transform m_view;
        public Transform m_uiAnchore;

        /// <summary>A TeamFlagInfo state.</summary>
        public int state;

        /// <summary>The item that took the flag.</summary>
        public Action<Item> onAttachToItem;
        public Action onChangeState;

        private void Start()
        {
            NetGame.Instance.Scene.RulesImpl.PropertyChanged += OnRulesPropertyChanged;
            OnRulesPropertyChanged(TeamFlagInfo.StateProperty(teamId), NetGame.Instance.Scene.RulesImpl.GetProperty(TeamFlagInfo.StateProperty(teamId)));
        }

        private void OnDestroy()
        {
            NetGame.Instance.Scene.RulesImpl.PropertyChanged -= OnRulesPropertyChanged;
        }

        private void OnRulesPropertyChanged(string name, object value)
        {
            if (name != TeamFlagInfo.StateProperty(teamId) || value == null)
                return;
            state = (int)value;
            if (state == TeamFlagInfo.STATE_HOME)
            {
                m_view.parent = transform;
                m_view.localPosition = Vector3.zero;
                m_view.localRotation = Quaternion.identity;
            }
            if (onChangeState != null)
                onChangeState();
            Item carrier;
            object carrierId = NetGame.Instance.Scene.RulesImpl.GetProperty(TeamFlagInfo.CarrierProperty(teamId));
            if (state == TeamFlagInfo.STATE_CARRIED && onAttachToItem != null
                && NetGame.Instance.TryGetItem(EItemType.Player, (int)carrierId, out carrier))
                onAttachToItem(carrier);
        }
    }
}
