// Stand-in for the game's servers (not rebuilt): the account store, in memory, keyed by the
// device token a client logs in with.
using System;
using System.Collections.Generic;
using StaticData;

namespace GameServer
{
    public class Account
    {
        public int Id;
        public string Token;
        public string Name;
        public int Xp;
        public int Money;
        public int Golds;
        public DateTime Created;
        public DateTime VipEnd;
        public List<item> Items = new List<item>();
    }

    public class Accounts
    {
        public const int START_MONEY = 30;
        public const int START_GOLDS = 1000;

        readonly Dictionary<string, Account> m_byToken = new Dictionary<string, Account>();
        readonly List<Account> m_all = new List<Account>();
        int m_lastItemId;

        public IList<Account> All { get { return m_all; } }

        public Account Find(string token)
        {
            Account a;
            return token != null && m_byToken.TryGetValue(token, out a) ? a : null;
        }

        /// <summary>A new account with a name, starting gems and gold, and the default weapon.</summary>
        public Account Create(string token)
        {
            Account a = new Account
            {
                Id = m_all.Count + 1,
                Token = token,
                Name = "Pilot" + (m_all.Count + 1),
                Money = START_MONEY,
                Golds = START_GOLDS,
                Created = DateTime.UtcNow,
            };
            AddItem(a, (int)MMO.DbProxy.StaticData.EConst.DEFAULT_WEAPON_ID, 1);
            m_byToken[token] = a;
            m_all.Add(a);
            return a;
        }

        public item AddItem(Account a, int weaponId, int count)
        {
            item it = new item { id = ++m_lastItemId, weapon_id = weaponId, count = count };
            a.Items.Add(it);
            return it;
        }
    }
}
