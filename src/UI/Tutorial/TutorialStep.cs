/*
 * Finds and activates the tutorial button whose m_id matches m_buttonId, retrying each frame until
 * one exists under the root.
 */
using UnityEngine;

namespace UI.Tutorial
{
    public class TutorialStep : MonoBehaviour
    {
        public string m_buttonId;

        private bool m_buttonNotFound;

        private UiTutorial m_tutorial;
        private Transform m_root;

        public void Init(UiTutorial tutorial, Transform root)
        {
            m_tutorial = tutorial;
            m_root = root;

            m_buttonNotFound = true;
            TryFound();
        }

        private void TryFound()
        {
            // Every matching button is activated, not just the first. Only active children are
            // returned, so a button under an inactive object is picked up by a later Update once
            // it becomes active.
            var tutorialButtons = m_root.gameObject.GetComponentsInChildren<TutorialButton>();
            foreach (var button in tutorialButtons)
            {
                if (button.m_id == m_buttonId)
                {
                    button.Activate(m_tutorial);
                    m_buttonNotFound = false;
                }
            }
        }

        private void Update()
        {
            if (m_buttonNotFound)
                TryFound();
        }
    }
}
