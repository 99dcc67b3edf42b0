using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Reseption;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// The Photon peer of the reception server: sends Rc's operations and hands what arrives back
    /// to Rc when Rc services it.
    /// </summary>
    public class Peer : IPhotonPeerListener
    {
        private readonly Rc m_rc;
        private readonly PhotonPeer m_peer;
        private readonly bool m_reliable;

        public Peer(Rc rc, ConnectionProtocol protocol, bool reliable)
        {
            m_rc = rc;
            m_peer = new PhotonPeer(this, protocol);
            m_reliable = reliable;
        }

        public virtual bool Connect(string serverAddress, string applicationName)
        {
            return m_peer.Connect(serverAddress, applicationName);
        }

        public void Disconnect()
        {
            m_peer.Disconnect();
        }

        public void Service()
        {
            m_peer.Service();
        }

        public bool Send(byte code, Dictionary<byte, object> parameters)
        {
            return m_peer.OpCustom(code, parameters, m_reliable);
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            Debug.Log("Photon " + level + ": " + message);
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            m_rc.OnOperationResponse(operationResponse);
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            m_rc.OnStatusChanged(statusCode);
        }

        public void OnEvent(EventData eventData)
        {
            m_rc.OnEvent(eventData);
        }
    }
}
