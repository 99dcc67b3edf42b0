/*
 * A listener list wrapped around a multicast Action. It starts with an empty handler, so Invoke is
 * never null, even after every added listener is removed.
 */
using System;

namespace Utils
{
	public class Event<TProc>
	{
		private System.Action<TProc> m_action = a => { };
		public System.Action<TProc> Invoke
		{
			get
			{
				return m_action;
			}
		}
		public void AddListener(System.Action<TProc> proc)
		{
			m_action += proc;
		}
		public void RemoveListener(System.Action<TProc> proc)
		{
			m_action -= proc;
		}
	}
}
