using System;
using MMO.Common;
using MMO.Common.Operations;
using UnityEngine;

namespace MMO.Client.Unity.Reseption
{
    /// <summary>
    /// The four chest slots of the account and their actions at the server.
    /// </summary>
    public class BoxSlots
    {
        private readonly Rc m_rc;
        private BoxSlotsInfo m_info = new BoxSlotsInfo();
        private float m_receiveTime;

        /// <summary>Raised when a slot's chest or state changed.</summary>
        public Action onUpdateData;

        public BoxSlots(Rc rc)
        {
            m_rc = rc;
        }

        /// <summary>The box id in the slot; -1 when empty.</summary>
        public int GetBoxBySlot(int slot)
        {
            return m_info.m_boxes[slot];
        }

        /// <summary>The slot whose chest is opening; -1 when none.</summary>
        public int OpeningSlotIndex
        {
            get { return m_info.m_openingSlot; }
        }

        /// <summary>Seconds left until the opening chest is ready.</summary>
        public int Sec2Open
        {
            get { return Math.Max(0, m_info.m_sec2Open - (int)(Time.time - m_receiveTime)); }
        }

        public bool IsBoxReady(int slot)
        {
            return m_info.m_ready[slot];
        }

        public void TryStartOpenBox(int slot)
        {
            Send(EBoxSlotAction.StartOpen, slot, false, null);
        }

        /// <summary>
        /// Makes the chest ready: free once its time is over, else for gems when byMoney.
        /// </summary>
        public void TryBuyOpenBox(int slot, bool byMoney = false)
        {
            Send(EBoxSlotAction.BuyOpen, slot, byMoney, null);
        }

        /// <summary>
        /// Asks the server for the slots; onLoaded runs when they have come, whatever the result.
        /// </summary>
        public void LoadAsynch(Action onLoaded)
        {
            Send(EBoxSlotAction.Load, -1, false, (handler, ret) => onLoaded());
        }

        private void Send(EBoxSlotAction action, int slot, bool byMoney, Action<IOperationHandler, EOpRet> callback)
        {
            Operations.Cl2Rc_BoxSlots.Handler handler = new Operations.Cl2Rc_BoxSlots.Handler();
            handler.Request.m_action = action;
            handler.Request.m_slot = slot;
            handler.Request.m_byMoney = byMoney;
            m_rc.Send(handler, callback);
        }

        internal void Set(BoxSlotsInfo info)
        {
            bool changed = info.m_openingSlot != m_info.m_openingSlot;
            for (int i = 0; i < BoxSlotsInfo.SLOTS_COUNT; i++)
                changed |= info.m_boxes[i] != m_info.m_boxes[i] || info.m_ready[i] != m_info.m_ready[i];
            m_info = info;
            m_receiveTime = Time.time;
            if (changed && onUpdateData != null)
                onUpdateData();
        }
    }
}
