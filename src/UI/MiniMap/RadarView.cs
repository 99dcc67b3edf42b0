/*
 * Shows nearby player bots as friend or enemy markers placed relative to the local player, keeping
 * one marker per bot id. OnEnable starts two endless loops. UpdateRadar runs every 0.3 s and
 * places or removes markers. ClearUpRadar runs every second and removes a marker whose bot no
 * longer exists.
 */
using System.Collections;
using System.Collections.Generic;
using MMO.Client.Unity;
using MMO.Common;
using UnityEngine;

namespace UI.MiniMap
{
    public class RadarView : MonoBehaviour
    {
        public RectTransform m_friendPref;
        public RectTransform m_enamyPref;
        public LayerMask m_layerMask;
        public RectTransform m_elementsRoot;
        public float m_size;

        /// <summary>
        /// Marker per bot id; GetElement creates one on first use, and both loops remove them.
        /// </summary>
        Dictionary<int, RectTransform> m_cash = new Dictionary<int, RectTransform>();

        private RectTransform GetElement(int itemId, RectTransform pref)
        {
            RectTransform trans = null;
            if (m_cash.TryGetValue(itemId, out trans) == false)
            {
                trans = Instantiate(pref);
                trans.SetParent(m_elementsRoot, false);
                m_cash.Add(itemId, trans);
            }
            return trans;
        }

        void OnEnable()
        {
            StartCoroutine(UpdateRadar());
            StartCoroutine(ClearUpRadar());
        }
        
        IEnumerator ClearUpRadar()
        {
            while (true)
            {
                yield return new WaitForSeconds(1);
                // At most one stale marker goes per second. The break ends enumeration right after
                // Remove, since stepping an enumerator after the dictionary changes throws.
                foreach (var it in m_cash)
                {
                    Item item = null;
                    if (NetGame.Instance.TryGetItem(EItemType.e_userBot, it.Key, out item) == false)
                    {
                        Destroy(it.Value.gameObject);
                        m_cash.Remove(it.Key);
                        break;
                    }
                }
            }
        }

        IEnumerator UpdateRadar()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.3f);

                if (Core.Game.Instance.NetGame.Items == null ||
                    Core.Game.Instance.NetGame.Items.ContainsKey(EItemType.e_userBot) == false)
                {
                    continue;
                }

                foreach (var it in Core.Game.Instance.NetGame.Items[EItemType.e_userBot])
                {
                    bool found = false;
                    // Server AI bots and bots with team 0 or below are skipped before the removal
                    // step, so any marker they already have stays in place here.
                    if (it.Value.IsServerAiUser)
                    {
                        continue;
                    }
                    if (it.Value.Team <= 0)
                    {
                        continue;
                    }
                    if (it.Value.State == EItemStates.e_life)
                    {
                        Vector3 dir = it.Value.Position - Core.Game.Instance.LocalPlayerPos;
                        float dirSqrLen = dir.sqrMagnitude;
                        // Radius of 200 world units, compared squared to avoid a square root.
                        if (dirSqrLen < (200 * 200))
                        {
                            RectTransform trans = null;
                            if (it.Value.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
                            {
                                trans = GetElement(it.Value.Id, m_friendPref);
                            }
                            else
                            {
                                trans = GetElement(it.Value.Id, m_enamyPref);
                            }
                            // Scales distance so 200 units maps to m_size: a bot 100 units away
                            // with m_size 80 lands 40 units out. The next line moves world z into
                            // the marker's y.
                            trans.localPosition = dir.normalized * m_size * dir.magnitude / 200;
                            trans.localPosition = new Vector3(trans.localPosition.x, trans.localPosition.z, 0);
                            found = true;
                        }
                    }
                    // Dead or out-of-range bots lose their marker.
                    if (found == false)
                    {
                        if (m_cash.ContainsKey(it.Value.Id))
                        {
                            Destroy(m_cash[it.Value.Id].gameObject);
                            m_cash.Remove(it.Value.Id);
                        }
                    }
                }
            }
        }

    }
}
