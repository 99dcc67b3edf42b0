/*
 * Pages through briefing slides in both directions, wrapping at either end, so that after each
 * press exactly one slide is active.
 */
using UnityEngine;

namespace UI
{
    public class BrifingScreen : MonoBehaviour
    {
        public Transform[] m_arSlides;
        private int m_iCurrSlide;


        public void OnPressNext()
        {
            m_iCurrSlide++;
            // Wraps from the last slide to the first: with 3 slides, index 2 followed by Next
            // gives 0.
            if (m_iCurrSlide >= m_arSlides.Length)
            {
                m_iCurrSlide = 0;
            }
            foreach (var slide in m_arSlides)
            {
                slide.gameObject.SetActive(false);
            }
            m_arSlides[m_iCurrSlide].gameObject.SetActive(true);
        }

        public void OnPressPrev()
        {
            m_iCurrSlide--;
            if (m_iCurrSlide < 0)
            {
                // Wraps from the first slide to the last: with 3 slides, index 0 followed by Prev
                // gives 2.
                m_iCurrSlide = m_arSlides.Length - 1;
            }
            foreach (var slide in m_arSlides)
            {
                slide.gameObject.SetActive(false);
            }
            m_arSlides[m_iCurrSlide].gameObject.SetActive(true);
        }
    }
}
