/*
 * Declares detailed tile shape states, coarser variant categories, and a serializable pairing of a
 * category with a Unity Transform.
 */
using UnityEngine;

namespace World {
    public enum ETileState
    {
        /// <summary>
        /// NONE is explicitly zero, so a default-initialized tile state reads as NONE.
        /// </summary>
        NONE = 0,
        HOLE,
        STRAIGHT_UP,
        STRAIGHT_LEFT,
        CROSS,

        CROSS_T_UP,
        CROSS_T_DOWN,
        CROSS_T_LEFT,
        CROSS_T_RIGHT,


        FILL,

        // END
        END_UP,
        END_LEFT,
        END_RIGHT,
        END_DOWN,

        // TURN
        TURN_UP,
        TURN_LEFT,
        TURN_RIGHT,
        TURN_DOWN,
    }

	public enum ETileVariantType {
		NONE,
		HOLE,
		STRAIGHT,
		CROSS,
		END,
		TURN,
		CROSS_T
	}

	[System.Serializable]
	public struct VariantTile {
		public ETileVariantType type;
		public Transform tile;
	}
}
