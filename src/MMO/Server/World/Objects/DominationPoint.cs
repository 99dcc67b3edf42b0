/*
 * Mirrors one capture point's state from the scene's rules properties into public fields and
 * callbacks. Start subscribes to PropertyChanged and then replays the current value of each of the
 * three point properties through the same handler, so the starting state and later changes take
 * one path. OnDestroy unsubscribes. Team and progress changes fire a callback, while the capture
 * team is only stored.
 */
using System;
using MMO.Client.Unity;
using MMO.Common.World.Rules;
using UnityEngine;

namespace MMO.Server.World.Objects
{
    /// <summary>
    /// A capture point of a domination level, named by m_name. It follows the point's rules
    /// properties (Base.Point*Property): the team holding it, the team capturing it and how far.
    /// </summary>
    public class DominationPoint : MonoBehaviour
    {
        public string m_name;
        /// <summary>Team holding the point, 0 for none.</summary>
        public int teamId;
        public int captureTeam;
        /// <summary>0..1.</summary>
        public float captureProgress;

        public Action<float> onChangeCaptureProgress;
        public Action<int> onChangeTeam;

        private void Start()
        {
            RulesImpl().PropertyChanged += OnRulesPropertyChanged;
            // Subscribing before reading means no change is lost between the two steps. The replay
            // fires onChangeTeam and onChangeCaptureProgress only for properties that already have
            // a value, and only for listeners attached before Start.
            OnRulesPropertyChanged(Base.PointCaptureTeamProperty(m_name), RulesImpl().GetProperty(Base.PointCaptureTeamProperty(m_name)));
            OnRulesPropertyChanged(Base.PointTeamProperty(m_name), RulesImpl().GetProperty(Base.PointTeamProperty(m_name)));
            OnRulesPropertyChanged(Base.PointProgressProperty(m_name), RulesImpl().GetProperty(Base.PointProgressProperty(m_name)));
        }

        private void OnDestroy()
        {
            // This must be the same method group added in Start, or the rules object keeps calling
            // into a destroyed component.
            RulesImpl().PropertyChanged -= OnRulesPropertyChanged;
        }

        private static MMO.Client.Unity.World.Rules.RulesImpl RulesImpl()
        {
            return NetGame.Instance.Scene.RulesImpl;
        }

        private void OnRulesPropertyChanged(string name, object value)
        {
            // An unset property is skipped and the field keeps its previous value, so replaying a
            // missing property in Start changes nothing.
            if (value == null)
                return;
            if (name == Base.PointCaptureTeamProperty(m_name))
            {
                // The value must be a boxed int here and a boxed float for progress, since
                // unboxing to any other type throws InvalidCastException.
                captureTeam = (int)value;
            }
            else if (name == Base.PointTeamProperty(m_name))
            {
                teamId = (int)value;
                if (onChangeTeam != null)
                    onChangeTeam(teamId);
            }
            else if (name == Base.PointProgressProperty(m_name))
            {
                captureProgress = (float)value;
                if (onChangeCaptureProgress != null)
                    onChangeCaptureProgress(captureProgress);
            }
        }
    }
}
