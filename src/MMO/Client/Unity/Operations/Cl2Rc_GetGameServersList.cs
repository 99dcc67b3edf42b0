/*
 * Asks through Rc for the list of game servers. On success, the handler replaces rc.GameServers
 * with one entry for each name and connection string in the response.
 */
using System;
using System.Collections.Generic;
using MMO.Client.Unity.Reseption;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_GetGameServersList
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_GetGameServersList.Request, MMO.Common.Operations.Cl2Rc_GetGameServersList.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GetGameServersList)
            {
            }

            protected internal override void OnResponse(Rc rc, EOpRet ret)
            {
                // On failure, rc.GameServers keeps its previous list.
                if (ret != EOpRet.Success)
                    return;
                List<GameServerInfo> servers = new List<GameServerInfo>();
                foreach (KeyValuePair<string, string> server in Response.m_servers)
                    servers.Add(new GameServerInfo { name = server.Key, connectionString = server.Value });
                rc.GameServers = servers;
            }
        }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }
}
