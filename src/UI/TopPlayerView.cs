/*
 * Shows the top five players and the local player's neighbourhood in the ranking from the shared
 * Top5Info data, fading the panel in after each fill. Start hides the panel and subscribes
 * UpdateStats to data updates. OnEnable requests fresh data when none exists or the cache is older
 * than 180 seconds, and draws whatever is cached. UpdateStats clears every row to dashes before
 * filling the rows that have data.
 */
using MMO.Client.Unity.Operations;
using MMO.Common;
using MMO.Common.Operations;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;
using System.Collections.Generic;
using MMO.Client.Unity;

namespace UI
{
    public class TopPlayerView : MonoBehaviour
    {
        public CanvasGroup m_content;
        public TopPlayerViewItem[] m_itemsTop5;
        public TopPlayerViewItem[] m_itemsMyPos;

        void Start()
        {
            m_content.alpha = 0;
            Reseption.RcClient.Instance.Rc.Top5Info.onUpdateData += UpdateStats;
        }

        private void OnDestroy()
        {
            Reseption.RcClient.Instance.Rc.Top5Info.onUpdateData -= UpdateStats;
        }

        private void OnEnable()
        {
            // On first use nothing is drawn here; the panel is filled when onUpdateData fires
            // UpdateStats.
            if(!Reseption.RcClient.Instance.Rc.Top5Info.Inited)
                Reseption.RcClient.Instance.Rc.Top5Info.TryUpdateData(Reseption.RcClient.Instance.Rc);
            else
            {
                // Age of the cached data in seconds of game time. Past 180 a refresh is requested,
                // but the stale data is still drawn at once and redrawn when the update arrives.
                var dtime = Time.time - Reseption.RcClient.Instance.Rc.Top5Info.DataTime;
                if (dtime > 180)
                    Reseption.RcClient.Instance.Rc.Top5Info.TryUpdateData(Reseption.RcClient.Instance.Rc);
                UpdateStats();
            }
        }

        private void UpdateStats()
        {
            if (!Reseption.RcClient.Instance.Rc.Top5Info.Inited)
                return;

            // Resetting to dashes first means rows with no data never keep names from an earlier
            // fill.
            foreach (var item in m_itemsMyPos)
            {
                item.m_name.text = "-";
                item.m_position.text = "-";
                item.m_xp.text = "-";
            }

            foreach (var item in m_itemsTop5)
            {
                item.m_name.text = "-";
                item.m_position.text = "-";
                item.m_xp.text = "-";
            }

            // A player entry with zero xp counts as absent. The neighbour and own-position rows
            // are only filled when the player's own entry has xp.
            if(Reseption.RcClient.Instance.Rc.Top5Info.MyPos.xp > 0)
            {
                // m_itemsMyPos holds three rows: the player ranked just above, the local player,
                // and the player just below.
                if (Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.xp > 0)
                {
                    m_itemsMyPos[0].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.pos.ToString();
                    m_itemsMyPos[0].m_name.text = Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.name);
                    m_itemsMyPos[0].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeTop.xp.ToString();
                }

                m_itemsMyPos[1].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.MyPos.pos.ToString();
                m_itemsMyPos[1].m_name.text = Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.MyPos.name);
                m_itemsMyPos[1].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.MyPos.xp.ToString();

                if (Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.xp > 0)
                {
                    m_itemsMyPos[2].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.pos.ToString();
                    m_itemsMyPos[2].m_name.text = Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.name);
                    m_itemsMyPos[2].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.RelativeBottom.xp.ToString();
                }
            }

            // Indexes m_itemsTop5 by the same position as Top5, so the view needs at least as many
            // rows as Top5 has entries. Null or zero-xp entries keep their dashes.
            for (int nn = 0; nn < Reseption.RcClient.Instance.Rc.Top5Info.Top5.Length; ++nn)
            {
                if (Reseption.RcClient.Instance.Rc.Top5Info.Top5[nn] != null && Reseption.RcClient.Instance.Rc.Top5Info.Top5[nn].xp > 0)
                {
                    m_itemsTop5[nn].m_name.text = Game.Instance.LocalizeString(Reseption.RcClient.Instance.Rc.Top5Info.Top5[nn].name);
                    m_itemsTop5[nn].m_position.text = Reseption.RcClient.Instance.Rc.Top5Info.Top5[nn].pos.ToString();
                    m_itemsTop5[nn].m_xp.text = Reseption.RcClient.Instance.Rc.Top5Info.Top5[nn].xp.ToString();
                }
            }

            // Coroutines cannot start on an inactive object, so an update that arrives while
            // hidden sets full alpha directly.
            if (gameObject.activeInHierarchy)
                StartCoroutine(AnimateShow());
            else
                m_content.alpha = 1;
        }

        /// <summary>
        /// Adds 0.02 alpha every 0.02 seconds, starting from the current alpha. From 0 this takes
        /// about 50 steps, roughly one second, and stops once alpha exceeds 1.
        /// </summary>
        IEnumerator AnimateShow()
        {
            var alpha = m_content.alpha;
            while (true)
            {
                yield return new WaitForSeconds(0.02f);
                alpha += 0.02f;
                m_content.alpha = alpha;
                if (alpha > 1)
                    break;
            }
        }
    }
}
