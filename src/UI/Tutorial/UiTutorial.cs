/*
 * Runs a sequence of TutorialStep objects, showing one at a time and reporting each step and the
 * completion to analytics.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Tutorial
{
    public class UiTutorial : MonoBehaviour
    {
        public TutorialStep[] m_steps;
        public string m_name;

        private int m_currStep;

        private Transform m_root;

        public void Init(Transform root)
        {
            m_root = root;
            foreach (var item in m_steps)
            {
                item.gameObject.SetActive(false);
            }

            // m_steps needs at least one entry.
            m_steps[0].Init(this, m_root);
            m_steps[0].gameObject.SetActive(true);
        }

        public void OnNextStep()
        {
            // Example with three steps: the first two calls show steps 1 and 2; the third makes
            // m_currStep 3, hides the whole tutorial and reports completion.
            m_currStep++;
            if(m_currStep >= m_steps.Length)
            {
                gameObject.SetActive(false);
                Utils.Analytics.AnalyticsManager.Instance.OnTutorialComplite(m_name);
                return;
            }

            Utils.Analytics.AnalyticsManager.Instance.OnTutorialStep(m_name, m_currStep);

            m_steps[m_currStep - 1].gameObject.SetActive(false);
            m_steps[m_currStep].Init(this, m_root);
            m_steps[m_currStep].gameObject.SetActive(true);
        }
    }
}
