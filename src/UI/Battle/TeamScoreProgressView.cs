/*
 * Shows one team's score as a fill bar and a number, and picks that team by comparing the local
 * avatar's team with m_isFriend. Start subscribes to the player-connect and rules-property events,
 * and OnDestroy removes the same handlers. On connect it reads both score properties and passes
 * them through the handler used for live changes, so the view gets its first values and then stays
 * current. The max score is read from the rules once and then cached.
 */
using Core;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Objects;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle
{
  public class TeamScoreProgressView : MonoBehaviour
  {
    public bool m_isFriend = false;
    public Image m_progress;

    public Text m_cout;

    private object m_maxScore;

    public void UpdateProgress(int score, int maxScore)
    {
      if (m_progress != null)
      {
        // The fill is the score's share of the max, so 30 of 50 gives 0.6.
        m_progress.fillAmount = (float)score / (float)maxScore;
      }
      m_cout.text = score.ToString();
    }

    private void Start()
    {
      Game.Instance.OnConnectPlayer += OnConnectPlayer;
      Game.Instance.onGameRulesPropertyChanged += OnGameRulesPropertyChanged;
    }

    private void OnDestroy()
    {
      Game.Instance.OnConnectPlayer -= OnConnectPlayer;
      Game.Instance.onGameRulesPropertyChanged -= OnGameRulesPropertyChanged;
    }

    private void OnConnectPlayer(Item obj)
    {
      OnGameRulesPropertyChanged("score1", Game.Instance.NetGame.Scene.RulesImpl.GetProperty("score1"));
      OnGameRulesPropertyChanged("score2", Game.Instance.NetGame.Scene.RulesImpl.GetProperty("score2"));
    }

    private void OnGameRulesPropertyChanged(string name, object value)
    {
      int scoreTeam = 0;
      // Property names other than the two score keys leave scoreTeam at 0 and are skipped by the
      // check below.
      if (name == "score1") scoreTeam = MMO.Common.TEAM.Team1;
      if (name == "score2") scoreTeam = MMO.Common.TEAM.Team2;
      if (scoreTeam != 0 && NetGame.Instance.Avatar != null)
      {
        int maxScore = 0;
        // Fetched only once, and only when there is a progress image to fill; until then maxScore
        // stays 0.
        if (m_maxScore == null && m_progress != null) m_maxScore = NetGame.Instance.Scene.RulesImpl.GetProperty("maxscore");
        // A friend view shows the avatar's own team score and an enemy view shows any other team,
        // so with the avatar on Team1 the friend view takes score1 and the enemy view takes
        // score2.
        if ((NetGame.Instance.Avatar.Team == scoreTeam && m_isFriend) || (NetGame.Instance.Avatar.Team != scoreTeam && !m_isFriend))
        {
          int? scored = value as int?;
          if (m_maxScore != null) maxScore = (m_maxScore as int?).Value;
          UpdateProgress(scored.Value, maxScore);
        }
      }
    }

  }
}
