/*
 * Writes the VIP end time, formatted by Core.Game.Time2Str, into m_text once per second from the
 * moment the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class VipTimer : MonoBehaviour
    {
        public Text m_text;

        void OnEnable()
        {
            StartCoroutine(OnUpdateTimer());
        }

        private IEnumerator OnUpdateTimer()
        {
            while (true)
            {
                m_text.text = Core.Game.Time2Str(MMO.Client.Unity.Reseption.Rc.Instance.VipEndSecondsTime);
                yield return new WaitForSeconds(1f);
            }
        }
    }
}
