/*
 * Shows team scores and round time for team deathmatch by listening to BattleUi's onChangeScore
 * and onTimer events. Start draws the current scores before subscribing, and OnDestroy
 * unsubscribes so the owner keeps no handlers for a destroyed view.
 */
using UnityEngine;
using Utils.UiAnim;
using UnityEngine.UI;

namespace UI.Battle.TeamDM
{
    public class RulesInfoView : MonoBehaviour
    {
        public BattleUi m_owner;

        public TextEffectsPlayer m_myScore;
        public TextEffectsPlayer m_enamyScore;
        public Text              m_roundTime;

        void Start()
        {
            this.OnChangeScore(m_owner.MyTeamScore, m_owner.EnemyTeamScore);
            m_owner.onTimer += this.OnTimer;
            m_owner.onChangeScore += this.OnChangeScore;
        }

        void OnDestroy()
        {
            m_owner.onTimer -= this.OnTimer;
            m_owner.onChangeScore -= this.OnChangeScore;
        }

        void OnChangeScore(int myScore, int enamyScore)
        {
            m_myScore.ChangeText(myScore.ToString());
            m_enamyScore.ChangeText(enamyScore.ToString());
        }

        void OnTimer(int timeFromSv)
        {
            // In the last ten seconds the bare number goes through the TextEffectsPlayer on the
            // same object; above that the time is formatted by BattleUi.Time2Str.
            if (timeFromSv <= 10)
            {
                var text = m_roundTime.GetComponent<TextEffectsPlayer>();
                text.ChangeText(timeFromSv.ToString());
            }
            else
            {
                this.m_roundTime.text = BattleUi.Time2Str(timeFromSv);
            }

            this.m_roundTime.gameObject.SetActive(true);
        }
    }
}
