/*
 * Runs the emoji panel toggle: the button opens and closes the panel, and its colour shows open,
 * closed or locked. Lock blocks the button for four seconds until a delayed call to UnLock. Start
 * hides the panel and sets this dialog as Owner on every emoji item inside it.
 */
using Core;
using MMO.Client.Unity.Operations;
using UnityEngine;
using UnityEngine.Analytics;

namespace UI
{
	public class EmojiDlg : MonoBehaviour {

		public Transform m_content;
		public EmojiItemView m_emojiItemPref;
        public Transform m_dialogView;
        public UnityEngine.UI.Image m_btnImage;
        public Color m_openBtnColor;
        public Color m_closeBtnColor;
        public Color m_lockBtnColor;
	    private bool m_lock;

	    public void CloseDlg()
	    {
	        m_dialogView.gameObject.SetActive(false);
            m_btnImage.color = m_dialogView.gameObject.activeInHierarchy ? m_openBtnColor
                : m_closeBtnColor;
	    }

	    public void OnPressOpenDlg()
	    {
	        // While locked the press is ignored, so the panel cannot be toggled either way.
	        if (m_lock)
	        {
	            return;
	        }
	        m_dialogView.gameObject.SetActive(!m_dialogView.gameObject.activeInHierarchy);
	        m_btnImage.color = m_dialogView.gameObject.activeInHierarchy ? m_openBtnColor
	            : m_closeBtnColor;
	    }

	    public void Lock()
	    {
	        m_btnImage.color = m_lockBtnColor;
	        m_lock = true;
	        // Invoke looks the method up by name, so it must match UnLock. Calling Lock again
	        // before then schedules a second call, and the first call still unlocks four seconds
	        // after the first Lock.
	        Invoke("UnLock", 4f);
	    }

	    void UnLock()
	    {
	        m_lock = false;
	        m_btnImage.color = m_closeBtnColor;
	    }
        
	    void Start ()
		{
            m_dialogView.gameObject.SetActive(false);
			// Called while the view is inactive, so the inactive children are asked for too.
			EmojiItemView[] items = m_dialogView.GetComponentsInChildren<EmojiItemView>(true);
			foreach (var item in items)
			{
				item.Owner = this;
			}
		    m_btnImage.color = m_closeBtnColor;
		}
	}
}
