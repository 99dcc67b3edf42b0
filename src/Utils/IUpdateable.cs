/*
 * A per-frame update queue tracks head and current items, and each item links both ways through
 * next and prev and exposes DoUpdate.
 */
using UnityEngine;


namespace Utils {
	public interface IUpdateQueue {
		IUpdatable head {
			get;
			set;
		}
		IUpdatable current {
			get;
			set;
		}
	}
    public interface IUpdatable {
        IUpdatable next {
            get;
            set;
        }
        IUpdatable prev {
            get;
            set;
        }
        void DoUpdate();
    }
}
