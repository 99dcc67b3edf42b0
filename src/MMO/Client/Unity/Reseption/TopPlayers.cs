/*
 * Holds a client-side leaderboard snapshot: five top slots plus the local player's entry and its
 * neighbours above and below, each a position, name and XP record. TryUpdateData stamps the time
 * and sends a top-info request through the given Rc, and the reply raises onUpdateData only on
 * success.
 */
using MMO.Client.Unity.Operations;
using System;
using UnityEngine;
using MMO.Common;
namespace MMO.Client.Unity.Reseption
{
    public class TopPlayersItem
    {
        public int pos = 0;
        public string name;
        public int xp = 0;
        public TopPlayersItem()
        {

        }
        public TopPlayersItem(string _name, int _pos, int _xp)
        {
            name = _name;
            pos = _pos;
            xp = _xp;
        }
    }
    public class TopPlayers
    {
        public TopPlayersItem[] Top5 { get { return m_top5PLayers; } }
        public TopPlayersItem RelativeTop { get { return m_relativeMyTop; } }
        public TopPlayersItem RelativeBottom { get { return m_relativeMyBottom; } }
        public TopPlayersItem MyPos { get { return m_myPos; } }
        public float DataTime { get { return m_oldUpdateTime; } }
        public bool Inited { get; set; }
        /// <summary>
        /// Slots start null, and the array only fixes the size at five.
        /// </summary>
        private TopPlayersItem[] m_top5PLayers = new TopPlayersItem[5];
        private TopPlayersItem m_relativeMyTop = new TopPlayersItem();
        private TopPlayersItem m_myPos = new TopPlayersItem();
        private TopPlayersItem m_relativeMyBottom = new TopPlayersItem();
        private float m_oldUpdateTime = 0;
        public Action onUpdateData = null;
        public void TryUpdateData(Rc rc)
        {
            // Stamped when the request goes out, so DataTime changes even if the reply later
            // fails.
            m_oldUpdateTime = Time.time;
            Cl2Rc_GetTopInfo.SendRequest(rc, OnReciveData);
        }
        void OnReciveData(IOperationHandler handler, EOpRet opRet)
        {
            // On any other result no event is raised, so subscribers are not notified of failures.
            if(opRet == EOpRet.RC_Ok)
            {
                if (onUpdateData != null) onUpdateData();
            }
        }
    }
}
