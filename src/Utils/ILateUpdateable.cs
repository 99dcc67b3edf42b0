/*
 * A queue tracks head and current items, and each item chains both ways through next and prev and
 * exposes DoLateUpdate.
 */
using UnityEngine;

namespace Utils {
	public interface ILateUpdateQueue {
		ILateUpdatable head {
			get;
			set;
		}
		ILateUpdatable current {
			get;
			set;
		}
	}
	public interface ILateUpdatable {
		ILateUpdatable next {
			get;
			set;
		}
		ILateUpdatable prev {
			get;
			set;
		}
		void DoLateUpdate ();
	}
}
