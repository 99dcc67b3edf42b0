/*
 * Opens a pre-filled support email when the attached button is clicked. The subject and body are
 * URL-escaped, and the body also carries the app log, device model and operating system.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Buttons
{
    [RequireComponent(typeof(Button))]
    public class Support : MonoBehaviour
    {
        public readonly string Mail = "support@mail.example";
        public string m_strSubject;
        public string m_strBody;

        private void Start()
        {
            Button btn = GetComponent<Button>();
            btn.onClick.AddListener(OnClick);
        }

        private void OnDestroy()
        {
            Button btn = GetComponent<Button>();
            btn.onClick.RemoveListener(OnClick);
        }

        private void OnClick()
        {

            string subject = MyEscapeURL(m_strSubject);
            string body = MyEscapeURL(m_strBody + "\n" + EntryPoint.AppEntry.Instance.Log + " FROM:" +
                                          SystemInfo.deviceModel + " " + SystemInfo.operatingSystem + "\n What happened?: ");

            Application.OpenURL("mailto:" + Mail + "?subject=" + subject + "&body=" + body);
        }

        /// <summary>
        /// EscapeURL encodes spaces as "+", which a mailto link would show literally, so each "+"
        /// is turned into %20.
        /// </summary>
        private string MyEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }
    }
}
