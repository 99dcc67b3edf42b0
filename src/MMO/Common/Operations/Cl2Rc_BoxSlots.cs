namespace MMO.Common.Operations
{
    public enum EBoxSlotAction
    {
        Load = 0,
        /// <summary>Starts opening a slot's chest, free, when no other slot is opening.</summary>
        StartOpen = 1,
        /// <summary>
        /// Makes a slot's chest ready: free once its time is over, or for gems (m_byMoney) the
        /// price of its time left, or its whole open_cost when it has not started.
        /// </summary>
        BuyOpen = 2,
    }

    /// <summary>
    /// The chest slots' actions (Rc.BoxSlots); the response's account carries the slots.
    /// </summary>
    public class Cl2Rc_BoxSlots
    {
        public class Request
        {
            public EBoxSlotAction m_action;
            public int m_slot;
            public bool m_byMoney;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
        }
    }
}
