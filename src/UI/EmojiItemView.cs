/*
 * One emoji button in the emoji dialog; its Owner must be assigned before the first click.
 */
using UnityEngine;
using UnityEngine.UI;
using MMO.Common;
using MMO.Client.Unity.Operations;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class EmojiItemView : MonoBehaviour
    {
        /// <summary>
        /// Show window.
        /// </summary>
        public EmojiDlg Owner
        {
            get;
            set;
        }

        public string m_name;
        public Image m_emoji;

        public string Emoji
        {
            get { return m_name; } 
        }

        void Start()
        {
            var button = GetComponent<Button>();
            button.onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            // A click closes the owner dialog, sends the emoji name m_name to the server, locks
            // the dialog, then logs a custom analytics event named UseEmoji carrying that name.
            Owner.CloseDlg();

            Cl2Sv_SendEmojiMessage.SendRequest(Core.Game.Instance.NetGame, Emoji, null);
            Owner.Lock(); //! 锁定

			//answer
			string type = "UseEmoji";
			var jdata = new System.Collections.Generic.Dictionary<string, object> ();
			jdata.Add ("name",Emoji);
			Fabric.Answers.Answers.LogCustom (type, jdata);
        }
    }
}
