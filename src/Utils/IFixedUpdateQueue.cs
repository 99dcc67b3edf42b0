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
	/// An item of a fixed-update queue.
	/// </summary>
	public interface IFixedUpdatable {
	}
}
