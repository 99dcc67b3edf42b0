/*
 * Wraps one PhotonPeer and routes its callbacks to the owner it was built for. Which constructor
 * ran decides whether Rc or NetGame is set. OnOperationResponse, OnStatusChanged and OnEvent then
 * forward to that owner. Outgoing operations go through Send, with the reliability flag fixed when
 * the peer is built.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using MMO.Client.Unity.Reseption;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// The Photon peer of the reception server or of a battle server: sends the operations of Rc
    /// or NetGame and hands what arrives back to it when it services the peer.
    /// </summary>
    public class Peer : IPhotonPeerListener
    {
        private readonly Rc m_rc;
        private readonly NetGame m_game;
        private readonly PhotonPeer m_peer;
        /// <summary>
        /// The same flag applies to every operation this peer sends; it cannot change from one call
        /// to the next.
        /// </summary>
        private readonly bool m_reliable;

        public Peer(Rc rc, ConnectionProtocol protocol, bool reliable)
        {
            m_rc = rc;
            // PhotonPeer gets this object as its listener, so Photon calls the IPhotonPeerListener
            // methods of this class.
            m_peer = new PhotonPeer(this, protocol);
            m_reliable = reliable;
        }

        public Peer(NetGame game, ConnectionProtocol protocol, bool reliable)
        {
            m_game = game;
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
            // OpCustom's bool only says whether the operation was queued for sending, not whether
            // the server received it.
            return m_peer.OpCustom(code, parameters, m_reliable);
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            // The level is joined to the message by its enum name.
            Debug.Log("Photon " + level + ": " + message);
        }

        public void OnOperationResponse(OperationResponse operationResponse)
        {
            // A null m_rc means the NetGame constructor ran, so the else branch reaches m_game.
            if (m_rc != null)
                m_rc.OnOperationResponse(operationResponse);
            else
                m_game.OnOperationResponse(operationResponse);
        }

        public void OnStatusChanged(StatusCode statusCode)
        {
            if (m_rc != null)
                m_rc.OnStatusChanged(statusCode);
            else
                m_game.OnStatusChanged(statusCode);
        }

        public void OnEvent(EventData eventData)
        {
            if (m_rc != null)
                m_rc.OnEvent(eventData);
            else
                m_game.OnEvent(eventData);
        }
    }
}
