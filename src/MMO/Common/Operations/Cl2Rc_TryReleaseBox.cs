using System.Collections.Generic;

namespace MMO.Common.Operations
{
    /// <summary>
    /// Opens a chest and gives its contents: the ready chest of a slot, or (slot -1) a chest bought
    /// in the shop for its open_cost in gems.
    /// </summary>
    public class Cl2Rc_TryReleaseBox
    {
        public enum EItemType
        {
            E_VEHICLE = 0,
            E_DECORATION_ITEM = 1,
            E_WEAPON = 2,
        }

        /// <summary>Parts of a vehicle or a custom item, or a count of a weapon.</summary>
        public class AddItem
        {
            public EItemType m_type;
            public int m_id;
            public int m_addCount;
        }

        public class Request
        {
            public int m_slot;
            public int m_boxId;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
            public int m_boxId;
            public int m_addGold;
            public int m_addMoney;
            public List<AddItem> m_addItems = new List<AddItem>();
        }
    }
}
