/*
 * Fetches the leaderboard through Rc and writes it into the TopPlayers object already held in
 * rc.Top5Info. The top places fill its fixed Top5 array, and the places above, at and below the
 * player are copied into its existing items. Inited is set only after a successful response.
 */
using System;
using MMO.Common;
using MMO.Common.Operations;
using MMO.Client.Unity.Reseption;

namespace MMO.Client.Unity.Operations
{
    public static class Cl2Rc_GetTopInfo
    {
        public class Handler : OperationHandler<MMO.Common.Operations.Cl2Rc_GetTopInfo.Request, MMO.Common.Operations.Cl2Rc_GetTopInfo.Response>
        {
            public Handler() : base(EOperationCode.Cl2Rc_GetTopInfo)
            {
            }

            /// <summary>
            /// Fills the board kept in rc.Top5Info; an empty place stays null or "-".
            /// </summary>
            protected internal override void OnResponse(Rc rc, EOpRet ret)
            {
                if (ret != EOpRet.Success)
                    return;
                TopPlayers top = rc.Top5Info;
                // The length of Top5, not the number of places sent, bounds the loop: with five
                // places and two sent, indexes 2 to 4 become null, and any extra places sent are
                // ignored.
                for (int i = 0; i < top.Top5.Length; i++)
                    top.Top5[i] = i < Response.m_top5.Count ? ToItem(Response.m_top5[i]) : null;
                Copy(Response.m_above, top.RelativeTop);
                Copy(Response.m_me, top.MyPos);
                Copy(Response.m_below, top.RelativeBottom);
                top.Inited = true;
            }

            private static TopPlayersItem ToItem(MMO.Common.Operations.Cl2Rc_GetTopInfo.Place place)
            {
                return new TopPlayersItem(place.m_name, place.m_pos, place.m_xp);
            }

            private static void Copy(MMO.Common.Operations.Cl2Rc_GetTopInfo.Place place, TopPlayersItem item)
            {
                // A missing place clears the item to a null name, position 0 and 0 experience.
                item.name = place != null ? place.m_name : null;
                item.pos = place != null ? place.m_pos : 0;
                item.xp = place != null ? place.m_xp : 0;
            }
        }

        public static void SendRequest(Rc rc, Action<IOperationHandler, EOpRet> callback)
        {
            rc.Send(new Handler(), callback);
        }
    }
}
