/*
 * Toggles the attached camera between game and tactics views by changing its orthographic size and
 * clip planes; game mode reapplies CameraQualityCheck's quality, while tactics mode hides its
 * projector.
 */
using UnityEngine;
using Utils;



namespace LevelObjects
{
	/// <summary>
	/// Переключатель между режимами тактики и игры.
	/// </summary>
	public class TacticsCameraSwitcher : MonoBehaviour
	{
		public bool m_gameMode = true;

		public void SwitchMode()
		{
			m_gameMode = !m_gameMode;
			Camera cam = GetComponent<Camera>();
			if (m_gameMode)
			{
				CameraQualityCheck qCheck = cam.GetComponent<CameraQualityCheck>();
				qCheck.UpdateQuality();
				cam.orthographicSize = 31;
				cam.nearClipPlane = -5;
				cam.farClipPlane = 75;

			}
			else
			{

				CameraQualityCheck qCheck = cam.GetComponent<CameraQualityCheck>();
				qCheck.m_projector.gameObject.SetActive(false);
				cam.orthographicSize = 38;
				cam.farClipPlane = 75;
			}
		}
	}
}
