/*
 * Shows the xp and gold gained since the last shown damage info, as a text effect over a
 * background that fades out. ShowDamageInfo measures the gain against m_lastData and restarts the
 * fade coroutine. Only a fade that runs to the end stores its data as the new baseline, so updates
 * that come in during a fade are all measured against the same earlier baseline.
 */
using Core;
using MMO.Common.NetData;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle
{
  public class XpInfoView : MonoBehaviour
  {
    public Text m_text;

    public CanvasGroup m_bg;

    public Utils.UiAnim.TextEffectsPlayer m_effect;

    public float m_effectTime = 3f;

    private float m_startShowTime;
    private Sv2Cl_DamageInfo m_lastData;

    public void ShowDamageInfo(Sv2Cl_DamageInfo data)
    {
      // On the first call the baseline is all zeros, so the first gains are the full totals.
      if (m_lastData == null)
      {
        m_lastData = new Sv2Cl_DamageInfo();
        m_lastData.rewardXp = 0f;
        m_lastData.rewardGold = 0f;

        m_startShowTime = Time.time;
      }
      float newXp = data.rewardXp - m_lastData.rewardXp;
      float newGold = data.rewardGold - m_lastData.rewardGold;

      // Gains below one unit of both xp and gold show nothing and leave the baseline as it is.
      if (newXp < 1 && newGold < 1)
        return;

      m_text.gameObject.SetActive(true);

      string text = string.Empty;
      if (newXp >= 1)
      {
        // Fractions are truncated, so gains of 12.7 xp and 3 gold read "+12 xp, +3 gold".
        text += "+" + ((int)newXp).ToString() + " xp";
        if (newGold >= 1)
          text += ", ";
      }

      if (newGold >= 1)
      {
        text += "+" + ((int)newGold).ToString() + " gold";
      }
      m_effect.ChangeText(text);


      m_startShowTime = Time.time;

      // Stopping the running fade means it never reaches the line that stores its data as the
      // baseline.
      StopAllCoroutines();
      StartCoroutine(AnimationFade(data));
    }

    private void Start()
    {
      m_bg.alpha = 0;

      m_text.gameObject.SetActive(false);
    }

    private IEnumerator AnimationFade(Sv2Cl_DamageInfo data)
    {
      m_bg.alpha = 1;
      while (true)
      {
        yield return null;

        // Alpha falls linearly over m_effectTime; 1.5 s into a 3 s effect it is 0.5.
        m_bg.alpha = Mathf.Lerp(1, 0, (Time.time - m_startShowTime) / m_effectTime);

        if ((Time.time - m_startShowTime) > m_effectTime)
          break;
      }
      m_bg.alpha = 0;

      m_text.gameObject.SetActive(false);

      m_lastData = data;
    }
  }
}
