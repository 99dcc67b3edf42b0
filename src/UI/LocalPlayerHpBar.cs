/*
 * Shows the local player's health every frame. The bar fill follows HpProgress, while the text,
 * "hp / max" with max in a smaller size, is rebuilt only when hp or max differs from the cached
 * values, and negative hp is shown as 0.
 */
using UnityEngine;
using UnityEngine.UI;

using Core;


namespace UI
{
	public class LocalPlayerHpBar : MonoBehaviour
	{
		public Image m_progress;
		public Text m_hpValue;


		int oldHpVal = -1;
		int oldHpMaxVal = -1;

		void Start()
		{
			m_progress.fillAmount = 1.0f;
		}
		void Update()
		{
			if (Game.Instance.Rules.LocalPlayer != null) 
			{
				m_progress.fillAmount = Game.Instance.Rules.LocalPlayer.HpProgress;
				int? hpMax = Game.Instance.Rules.LocalPlayer.Item.Property["hp.max"] as int?;
				int? hp = Game.Instance.Rules.LocalPlayer.Item.Property["hp"] as int?;
				if(oldHpVal != hp || oldHpMaxVal != hpMax)
				{
					oldHpVal = hp.Value;
					oldHpMaxVal = hpMax.Value;
					if(oldHpVal < 0)
						oldHpVal = 0;
					m_hpValue.text = oldHpVal.ToString() + "<size=14> / " + hpMax.Value.ToString() + "</size>";
				}
			}
		}
	}
}
