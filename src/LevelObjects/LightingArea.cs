using UnityEngine;
using System.Collections;
namespace LevelObjects
{
    /// <summary>
    ///  Объект изменения освещения в звданном радиусе
    /// </summary>
    public class LightingArea : MonoBehaviour
    {
        /// <summary>
        /// Активная зона
        /// </summary>
        public float m_fRadius;
        /// <summary>
        /// Цвет, в который перейдет освещение
        /// </summary>
        public Color m_color;
        /// <summary>
        /// Время перехода
        /// </summary>
        public float m_fChangeTime;

        private bool m_bActive;
        private Color m_startColor;
        private void OnEnable()
        {
            // The ground colour seen at enable outside the zone becomes the colour restored when
            // the camera leaves it, so any earlier change to it is kept as the baseline.
            if (!m_bActive)
                m_startColor = RenderSettings.ambientGroundColor;
            StartCoroutine(CheckDist());
        }
        private void OnDisable()
        {

        }
        /// <summary>
        /// Заполнение нового цвета
        /// </summary>
        /// <param name="c"></param>
        /// <param name="bActive"></param>
        /// <returns></returns>
        private IEnumerator FillNewColor(Color c, bool bActive)
        {
            yield return   null;
            float fStartTime = Time.time;
            Color start = RenderSettings.ambientGroundColor;
            while (true)
            {
                yield return new WaitForSeconds(0.05f);
                // The added 0.01 keeps a zero change time from dividing by zero; with a 2 s change
                // time the colour is halfway after about 1 s.
                float fProgress = (Time.time - fStartTime) / (m_fChangeTime + 0.01f);
                RenderSettings.ambientGroundColor = Color.Lerp(start, c, (fProgress > 1) ? 1 : fProgress);
                if (fProgress > 1)
                {
                    break;
                }
                // A newer fade has started in the other direction, so this one stops and leaves
                // the colour to it.
                if (m_bActive != bActive)
                {
                    break;
                }
            }
        }
        /// <summary>
        /// Проверка активности режима освещения
        /// </summary>
        /// <returns></returns>
        private IEnumerator CheckDist()
        {
            yield return null;
            while (true)
            {
                yield return new WaitForSeconds(1);
                
                // The test point lies 25 units ahead of the main camera, not at the camera itself,
                // and heights are dropped so only horizontal distance counts.
                Vector3 vCamPos = Camera.main.transform.position + Camera.main.transform.forward * 25;
                Vector3 vObjPos = transform.position;
                vCamPos.y = 0;
                vObjPos.y = 0;
                float fDist = Vector3.Distance(vCamPos, vObjPos);
                // The flag changes only on crossing the radius, so a fade starts once per crossing
                // and not on every one-second check.
                if (fDist < m_fRadius && (m_bActive == false))
                {
                    m_bActive = true;
                    StartCoroutine(FillNewColor(m_color, m_bActive));
                }// наш танк вошел в пределы фар клипа
                else if (fDist >= m_fRadius && (m_bActive == true))
                {
                    m_bActive = false;
                    StartCoroutine(FillNewColor(m_startColor, m_bActive));
                }// наш танк вышел за пределы фар кли
            }
        }
    }
}
