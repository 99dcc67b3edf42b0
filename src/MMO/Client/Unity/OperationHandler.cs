using System;
using MMO.Common;
using MMO.Common.Operations;
using MMO.DbProxy;

namespace MMO.Client.Unity
{
    /// <summary>
    /// One operation sent to a server: its code, its request and, once answered, its response.
    /// </summary>
    public abstract class OperationHandler : IOperationHandler
    {
        internal Action<IOperationHandler, EOpRet> m_callback;

        internal abstract EOperationCode Code { get; }
        internal abstract object RequestData { get; }
        internal abstract void ReadResponse(string json);
        public abstract object GetResponse();

        /// <summary>
        /// Applies the answer to the client's own state before the caller hears of it.
        /// </summary>
        protected internal virtual void OnResponse(Reseption.Rc rc, EOpRet ret)
        {
        }
    }

    public class OperationHandler<TRequest, TResponse> : OperationHandler
        where TRequest : new()
        where TResponse : new()
    {
        private readonly EOperationCode m_code;

        public TRequest Request = new TRequest();
        /// <summary>
        /// Stays a blank response when the server sends none, as on a lost connection.
        /// </summary>
        public TResponse Response = new TResponse();

        protected OperationHandler(EOperationCode code)
        {
            m_code = code;
        }

        internal override EOperationCode Code { get { return m_code; } }
        internal override object RequestData { get { return Request; } }

        internal override void ReadResponse(string json)
        {
            Response = JSON.Deserialize<TResponse>(json);
        }

        public override object GetResponse()
        {
            return Response;
        }
    }
}
