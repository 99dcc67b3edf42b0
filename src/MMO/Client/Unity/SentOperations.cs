using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Common;
using MMO.Common.Operations;
using MMO.DbProxy;

namespace MMO.Client.Unity
{
    /// <summary>
    /// The operations a client has sent and not yet heard back of, each paired with its response
    /// by a request id. One that could not be sent, or whose connection was lost, fails when the
    /// client next takes its failures.
    /// </summary>
    internal class SentOperations
    {
        private readonly Dictionary<int, OperationHandler> m_pending = new Dictionary<int, OperationHandler>();
        private readonly List<OperationHandler> m_failed = new List<OperationHandler>();
        private int m_lastRequestId;

        public void Send(Peer peer, OperationHandler handler, Action<IOperationHandler, EOpRet> callback)
        {
            handler.m_callback = callback;
            int id = ++m_lastRequestId;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[EParameterCode.Data] = JSON.Serialize(handler.RequestData);
            parameters[EParameterCode.RequestId] = id;
            if (peer != null && peer.Send((byte)handler.Code, parameters))
                m_pending[id] = handler;
            else
                m_failed.Add(handler);
        }

        /// <summary>
        /// The connection is lost: every operation waiting for its answer fails.
        /// </summary>
        public void Lose()
        {
            m_failed.AddRange(m_pending.Values);
            m_pending.Clear();
        }

        /// <summary>
        /// Completes each failed operation with EOpRet.Error, one failing meanwhile too.
        /// </summary>
        public void CompleteFailed(Action<OperationHandler, EOpRet> complete)
        {
            while (m_failed.Count > 0)
            {
                OperationHandler handler = m_failed[0];
                m_failed.RemoveAt(0);
                complete(handler, EOpRet.Error);
            }
        }

        /// <summary>
        /// The operation a response answers, with the response read into it; null if it answers
        /// none that is waiting.
        /// </summary>
        public OperationHandler Answer(OperationResponse response)
        {
            object id = response[EParameterCode.RequestId];
            OperationHandler handler;
            if (!(id is int) || !m_pending.TryGetValue((int)id, out handler))
                return null;
            m_pending.Remove((int)id);
            string data = response[EParameterCode.Data] as string;
            if (data != null)
                handler.ReadResponse(data);
            return handler;
        }
    }
}
