/*
 * Fills one scoreboard row from a PlayerInfo: name, kills, deaths, gold and experience, plus a
 * highlight frame when the row is the local player's.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Client.Unity.World.Rules;

namespace UI
{
    namespace Battle
    {
        public class TeamListElement : MonoBehaviour
        {
            public Text m_name;
            public Text m_kills;
            public Text m_death;
            public Text m_golds;
            public Text m_xp;


            //当前玩家选中的框框
            public Transform m_selected;

            public void Init(PlayerInfo info, bool bSelected)
            {
                // The player name is passed through the game's localization lookup rather than
                // shown raw.
                m_name.text = Core.Game.Instance.LocalizeString(info.Name);
                m_kills.text = info.Kills.ToString();
                m_death.text = info.Deads.ToString();
                m_golds.text = info.Golds.ToString();
                m_xp.text = info.Xp.ToString();


                m_selected.gameObject.SetActive(bSelected);
            }
        }
    }
}
