/*
 * Owns the single client connection to the reseption server. It builds an Rc object from the
 * shared static Settings and a UDP peer, and relays Rc callbacks to OnChangeConnectState
 * listeners. The lazy Instance getter runs Init, so Connect, OnUpdate and Disconnect always see a
 * created Rc and peer. OnUpdate must be called regularly to advance the Rc. A disconnect reports
 * the new state and then loads the "Start" scene.
 */
using System;
using ExitGames.Client.Photon;
using MMO.Client.Unity.LocalGame;
using MMO.Client.Unity.Reseption;
using UnityEngine;

namespace Reseption
{
	public class RcClient : MMO.Client.Unity.IRcListener
	{
		public static Core.GameSettings Settings = new Core.GameSettings();
		private MMO.Client.Unity.Reseption.Rc m_rc = null;
		private MMO.Client.Unity.Peer m_peer = null;
		public Action<ERcConnectState> OnChangeConnectState;

		/// <summary>
		/// Created on first read; assigning any value, even a new client, only clears the instance,
		/// so the next read builds and initialises a fresh one.
		/// </summary>
		public static RcClient Instance
		{
			get
			{
				if (s_rc == null)
				{
					s_rc = new RcClient();
					s_rc.Init();
				}
				return s_rc;
			}
			set
			{
				s_rc = null;
			}
		}

		public ERcConnectState ConnectState
		{
			get {
			    return m_rc.ConnectState;
			}
		}

		public MMO.Client.Unity.Reseption.Rc Rc
		{
			get
			{
				return m_rc;
			}
		}

		public void Init()
		{
			m_rc = new MMO.Client.Unity.Reseption.Rc(this, Settings);

			bool bLocalServerTest = false;
			if(bLocalServerTest)
				m_peer = new PeerLocalServer(m_rc, ConnectionProtocol.Udp, true);
			else
				m_peer = new MMO.Client.Unity.Peer(m_rc, ConnectionProtocol.Udp, true);		
		}
		
		public void OnUpdate()
		{
			m_rc.Update();
		}

		public bool Connect()
		{
			Debug.Log(string.Format("Start connecting to <{0}>", Settings.ServerAddress));
			// The state is reported right after Rc.Init, before the server answers, so listeners
			// see the in-progress state first and the connected state later through OnConnect.
			bool bRes = m_rc.Init(m_peer);
			if (OnChangeConnectState != null)
			{
				OnChangeConnectState(ConnectState);
			}
			return bRes;
		}

		public void OnConnect()
		{
			Debug.Log("Connected to reseption.");
			if (OnChangeConnectState != null)
			{
				OnChangeConnectState(ConnectState);
			}
		} 

		public void Disconnect()
		{
			m_peer.Disconnect();

		}
		public void OnDisconnect(StatusCode returnCode)
		{
			Debug.Log("Disconnect from reseption. Code:"+ returnCode.ToString());
			if (OnChangeConnectState != null)
			{
				OnChangeConnectState(ConnectState);
			}

			// Any disconnect, whatever its status code, returns the application to the "Start"
			// scene after listeners are told.
			Application.LoadLevel("Start");
		}
		public void OnLogining(int iAccountId, string strToken)
		{
		}
		

		static private RcClient s_rc = null;
	}

}
