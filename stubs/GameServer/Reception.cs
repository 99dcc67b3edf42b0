// Stand-in for the game's servers (not rebuilt): what the reception server answers to each
// operation.
using System;
using System.Linq;
using MMO.Common;
using MMO.Common.Operations;
using MMO.DbProxy;

namespace GameServer
{
    static class Reception
    {
        public static Login.Response Login(Server server, Login.Request request, ref Account account)
        {
            Login.Response r = new Login.Response();
            if (request.m_protocolId != server.Options.ProtocolId)
            {
                r.m_eLoginType = ELoginType.ErrorVersion;
                return r;
            }
            if (request.m_dataVersion != server.Options.DataVersion)
            {
                r.m_eLoginType = ELoginType.ErrorFixDb;
                return r;
            }
            account = server.Accounts.Find(request.m_token) ?? server.Accounts.Create(request.m_token);
            Console.WriteLine("Login of account " + account.Id + " (" + account.Name + ")");
            r.m_eLoginType = ELoginType.Normal;
            r.m_accountId = account.Id;
            r.m_userName = account.Name;
            r.m_xp = account.Xp;
            r.m_money = account.Money;
            r.m_golds = account.Golds;
            r.m_items = account.Items;
            r.m_vipSeconds = Math.Max(0, (int)(account.VipEnd - DateTime.UtcNow).TotalSeconds);
            r.m_accountAgeSeconds = (int)(DateTime.UtcNow - account.Created).TotalSeconds;
            return r;
        }

        public static object Handle(Server server, Account account, EOperationCode code, string data, out EOpRet ret)
        {
            ret = EOpRet.Success;
            switch (code)
            {
                case EOperationCode.Cl2Rc_GetTopInfo:
                    return TopInfo(server, account);
            }
            ret = EOpRet.Error;
            return null;
        }

        static Cl2Rc_GetTopInfo.Response TopInfo(Server server, Account account)
        {
            Account[] byXp = server.Accounts.All.OrderByDescending(a => a.Xp).ThenBy(a => a.Id).ToArray();
            Cl2Rc_GetTopInfo.Response r = new Cl2Rc_GetTopInfo.Response();
            for (int i = 0; i < byXp.Length && i < 5; i++)
                r.m_top5.Add(Place(byXp, i));
            int me = Array.IndexOf(byXp, account);
            r.m_me = Place(byXp, me);
            r.m_above = me > 0 ? Place(byXp, me - 1) : null;
            r.m_below = me + 1 < byXp.Length ? Place(byXp, me + 1) : null;
            return r;
        }

        static Cl2Rc_GetTopInfo.Place Place(Account[] byXp, int index)
        {
            return new Cl2Rc_GetTopInfo.Place { m_pos = index + 1, m_name = byXp[index].Name, m_xp = byXp[index].Xp };
        }
    }
}
