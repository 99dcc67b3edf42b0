/*
 * Marks a button that a tutorial step can highlight. Activate lifts it above other UI, makes it
 * pulse and routes its click to the tutorial; OnClick undoes all of that before advancing to the
 * next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Tutorial
{
    [RequireComponent(typeof(Button))]
    public class TutorialButton : MonoBehaviour
    {
        public string m_id;

        private Canvas m_layer;
        private GraphicRaycaster m_caster;
        private Button m_button;

        private UiTutorial m_tutorial;

        public void Activate(UiTutorial tutorial)
        {
            m_tutorial = tutorial;

            // An override-sorting Canvas at order 990 draws the button above other canvases, and
            // the added GraphicRaycaster lets it receive clicks on that canvas.
            m_layer = gameObject.AddComponent<Canvas>();
            m_layer.overrideSorting = true;
            m_layer.sortingOrder = 990;

            m_caster = gameObject.AddComponent<GraphicRaycaster>();

            m_button = GetComponent<Button>();
            m_button.onClick.AddListener(OnClick);

            StartCoroutine(AnimateButton());
        }

        /// <summary>
        /// Alternates scale between 1.2 and 1 every half second until OnClick stops it.
        /// </summary>
        private IEnumerator AnimateButton()
        {
            float scale = 1;
            while (true)
            {
                yield return new WaitForSeconds(0.5f);
                scale = 1.2f;
                transform.localScale = new Vector3(scale, scale, scale);

                yield return new WaitForSeconds(0.5f);
                scale = 1;
                transform.localScale = new Vector3(scale, scale, scale);
            }
        }

        public void OnClick()
        {
            StopAllCoroutines();
            transform.localScale = new Vector3(1, 1, 1);
            if (m_caster != null) Destroy(m_caster);
            if (m_layer != null) Destroy(m_layer);

            m_button.onClick.RemoveListener(OnClick);
            m_tutorial.OnNextStep();
        }
    }
}
