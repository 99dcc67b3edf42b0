/*
 * A button that moves its child RectTransforms 9 units down while pressed and back up on release
 * or when the pointer leaves. The shift happens only when the transition is SpriteSwap. m_bPressed
 * tracks whether the press is still held, and m_bInAnim tracks whether the children are currently
 * shifted. Together they make each downward shift undone exactly once: leaving while held raises
 * the children, and re-entering while held lowers them again.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
	public class ButtonContentAnimator : Button
	{
		private bool m_bPressed;
		private bool m_bInAnim;
		private UnityEngine.AudioSource m_audio;

		protected override void Awake()
		{
			base.Awake();
		}
		public override void OnPointerDown(PointerEventData eventData)
		{
			m_bPressed = true;

			m_bInAnim = true;
			for (int i = 0; i < transform.childCount; ++i)
			{
				var child = transform.GetChild(i);
				var rect = child as UnityEngine.RectTransform;
				if (rect != null && transition == Transition.SpriteSwap)
				{
						rect.localPosition += new UnityEngine.Vector3(0.0f, -9.0f, 0.0f);
				}
			}
			base.OnPointerDown(eventData);
		}

		public override void OnPointerEnter(PointerEventData eventData)
		{
			if (m_bPressed && !m_bInAnim)
			{
				m_bInAnim = true;
				for (int i = 0; i < transform.childCount; ++i)
				{
					var child = transform.GetChild(i);
					var rect = child as UnityEngine.RectTransform;
					if (rect != null && transition == Transition.SpriteSwap)
					{
						rect.localPosition += new UnityEngine.Vector3(0.0f, -9.0f, 0.0f);
					}
				}
			}
			base.OnPointerEnter(eventData);
		}

		public override void OnPointerExit(PointerEventData eventData)
		{
			if (m_bPressed && m_bInAnim)
			{
				m_bInAnim = false;
				for (int i = 0; i < transform.childCount; ++i)
				{
					var child = transform.GetChild(i);
					var rect = child as UnityEngine.RectTransform;
					if (rect != null && transition == Transition.SpriteSwap)
					{
						rect.localPosition += new UnityEngine.Vector3(0.0f, 9.0f, 0.0f);
					}
				}
			}
			base.OnPointerExit(eventData);
		}

		public override void OnPointerUp(PointerEventData eventData)
		{
			// Children are raised only if still shifted, since an exit while the button was held
			// may already have raised them.
			m_bPressed = false;
			if (m_bInAnim)
			{
				m_bInAnim = false;
				for (int i = 0; i < transform.childCount; ++i)
				{
					var child = transform.GetChild(i);
					var rect = child as UnityEngine.RectTransform;
					if (rect != null && transition == Transition.SpriteSwap)
					{
						rect.localPosition += new UnityEngine.Vector3(0.0f, 9.0f, 0.0f);
					}
				}
			}
			base.OnPointerUp(eventData);
		}
	}
}
