using UnityEngine;


namespace Utils {
	/// <summary>
	/// Holds a queue of IFixedUpdatable items by its head and the item being visited.
	/// </summary>
	public interface IFixedUpdateQueue {
		IFixedUpdatable head {
			get;
			set;
		}
		IFixedUpdatable current {
			get;
			set;
		}
	}
	/// <summary>
	/// Node of an intrusive doubly linked list of fixed-update items.
	/// </summary>
	public interface IFixedUpdatable {
		IFixedUpdatable next {
			get;
			set;
		}
		IFixedUpdatable prev {
			get;
			set;
		}
		void DoFixedUpdate ();
	}
}
