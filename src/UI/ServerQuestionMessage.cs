/*
 * Shows a server question's text and, on OK or Cancel, sends the stored guid back with true or
 * false. It then takes the next question from the front of the client's Tasks queue and shows it,
 * hiding the dialog only when the queue is null or empty.
 */
using Core;
using MMO.Client.Unity.Operations;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ServerQuestionMessage : MonoBehaviour
	{
		public Text m_message;
		/// <summary>
		/// Set by Show, so either button answers the question currently displayed.
		/// </summary>
		string m_guid;

		public void Show(string text, string guid)
		{
			m_message.text = text;
			m_guid = guid;
			gameObject.SetActive(true);
		}

		public void OnPressOk()
		{
			Cl2Rc_ServerQuestionResult.SendRequest(Reseption.RcClient.Instance.Rc, m_guid, true);
			if (Reseption.RcClient.Instance.Rc.Tasks != null && Reseption.RcClient.Instance.Rc.Tasks.Count > 0)
			{
				MMO.Common.NetData.Rc2Cl_QuestionTask qtask = Reseption.RcClient.Instance.Rc.Tasks[0];
				Reseption.RcClient.Instance.Rc.Tasks.Remove(qtask);
				Show(qtask.m_text, qtask.m_guid);
			}
			else
				gameObject.SetActive(false);
		}
		public void OnPressCancel()
		{
			Cl2Rc_ServerQuestionResult.SendRequest(Reseption.RcClient.Instance.Rc, m_guid, false);

			if (Reseption.RcClient.Instance.Rc.Tasks != null && Reseption.RcClient.Instance.Rc.Tasks.Count > 0)
			{
				MMO.Common.NetData.Rc2Cl_QuestionTask qtask = Reseption.RcClient.Instance.Rc.Tasks[0];
				Reseption.RcClient.Instance.Rc.Tasks.Remove(qtask);
				Show(qtask.m_text, qtask.m_guid);
			}
			else
				gameObject.SetActive(false);
		}
	}
}
