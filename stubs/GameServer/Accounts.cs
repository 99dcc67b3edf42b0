// Stand-in for the game's servers (not rebuilt): the account store, in memory, keyed by the
// device token a client logs in with.
using System;
using System.Collections.Generic;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.Common.World.Rules;
using StaticData;
using StaticData.Upgrades;

namespace GameServer
{
    /// <summary>A battle reward waiting to be taken once by its token.</summary>
    public class Reward
    {
        public string Token;
        public int Gold;
        public int Xp;
        /// <summary>0 for none.</summary>
        public int BoxId;
    }

    /// <summary>A question the server asks the player (Rc2Cl_QuestionTask).</summary>
    public class Question
    {
        public string Guid;
        public string Text;

        public Question(string text)
        {
            Guid = System.Guid.NewGuid().ToString("N");
            Text = text;
        }

        /// <summary>The question as its client hears it.</summary>
        public Rc2Cl_QuestionTask ToTask()
        {
            return new Rc2Cl_QuestionTask { m_text = Text, m_guid = Guid };
        }
    }

    /// <summary>Players who start battles together; the leader first.</summary>
    public class Group
    {
        public List<Account> Members = new List<Account>();
        public HashSet<Account> Ready = new HashSet<Account>();
    }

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
        /// <summary>The item id in each equipped slot, by EWeaponSlotType.</summary>
        public Dictionary<int, int> Equip = new Dictionary<int, int>();

        /// <summary>The box id in each chest slot, -1 for empty.</summary>
        public int[] Boxes = { -1, -1, -1, -1 };
        public bool[] BoxReady = new bool[BoxSlotsInfo.SLOTS_COUNT];
        /// <summary>The slot whose chest is opening, -1 for none, ready at OpenEnd.</summary>
        public int OpeningSlot = -1;
        public DateTime OpenEnd;

        /// <summary>The item of the running upgrade, -1 for none.</summary>
        public int UpgradeItemId = -1;
        public EUpgradeType UpgradeType;
        public DateTime UpgradeStart;

        public SalesInfo Sales = new SalesInfo();
        /// <summary>When each account event (EAccountEvents) last ran.</summary>
        public Dictionary<int, DateTime> EventTimes = new Dictionary<int, DateTime>();
        public List<Reward> Rewards = new List<Reward>();
        public List<Question> Questions = new List<Question>();
        /// <summary>The answers given, by question guid.</summary>
        public Dictionary<string, bool> Answers = new Dictionary<string, bool>();
        /// <summary>Ids of the accounts that asked this one to be a friend.</summary>
        public List<int> FriendRequests = new List<int>();
        /// <summary>The sign-in (Google Play) id the account is saved under.</summary>
        public string SignInId;
        public List<int> BoughtBundles = new List<int>();
        public Group Group;

        /// <summary>The mech and rules of the account's last GameRequest, for the battle room.</summary>
        public int GameVehicleId;
        public EGameRules GameRules;
        /// <summary>The pings the client last reported, by server name.</summary>
        public Dictionary<string, int> Pings = new Dictionary<string, int>();

        /// <summary>Queues a reward, as a finished battle does; the client takes it by its token.</summary>
        public Reward AddReward(int gold, int xp, int boxId)
        {
            Reward reward = new Reward { Token = System.Guid.NewGuid().ToString("N"), Gold = gold, Xp = xp, BoxId = boxId };
            Rewards.Add(reward);
            return reward;
        }

        public item FindWeapon(int weaponId)
        {
            return Items.Find(it => !it.weapon_id.IsNull && it.weapon_id.Value == weaponId);
        }

        public item FindItem(int id)
        {
            return Items.Find(it => it.id.Value == id);
        }

        /// <summary>Whether the account's VIP time runs now.</summary>
        public bool IsVip { get { return VipEnd > DateTime.UtcNow; } }

        /// <summary>Adds VIP time to the time running, or from now.</summary>
        public void AddVip(TimeSpan time)
        {
            VipEnd = (IsVip ? VipEnd : DateTime.UtcNow).Add(time);
        }
    }

    public class Accounts
    {
        readonly ServerOptions m_options;
        readonly StaticDb m_db;
        readonly Dictionary<string, Account> m_byToken = new Dictionary<string, Account>();
        readonly List<Account> m_all = new List<Account>();
        int m_lastItemId;

        public Accounts(ServerOptions options, StaticDb db)
        {
            m_options = options;
            m_db = db;
        }

        public IList<Account> All { get { return m_all; } }

        public Account Find(string token)
        {
            Account a;
            return token != null && m_byToken.TryGetValue(token, out a) ? a : null;
        }

        public Account FindById(int id)
        {
            return id > 0 && id <= m_all.Count ? m_all[id - 1] : null;
        }

        /// <summary>
        /// A new account with a name, the starting gems and gold, the default weapon equipped, and
        /// the questions, rewards and chests the options give every account.
        /// </summary>
        public Account Create(string token)
        {
            Account a = new Account
            {
                Id = m_all.Count + 1,
                Token = token,
                Name = "Pilot" + (m_all.Count + 1),
                Money = m_options.StartMoney,
                Golds = m_options.StartGolds,
                Created = DateTime.UtcNow,
            };
            item weapon = AddItem(a, (int)MMO.DbProxy.StaticData.EConst.DEFAULT_WEAPON_ID, 1);
            a.Equip[m_db.weapon[weapon.weapon_id.Value].weapon_slot_type_id.Value] = weapon.id.Value;
            foreach (int weaponId in m_options.Weapons)
            {
                weapon = AddWeapon(a, weaponId);
                a.Equip[m_db.weapon[weaponId].weapon_slot_type_id.Value] = weapon.id.Value;
            }
            foreach (string text in m_options.Questions)
                a.Questions.Add(new Question(text));
            foreach (Reward reward in m_options.Rewards)
                a.AddReward(reward.Gold, reward.Xp, reward.BoxId);
            for (int i = 0; i < m_options.Boxes.Count && i < a.Boxes.Length; i++)
                a.Boxes[i] = m_options.Boxes[i];
            m_byToken[token] = a;
            m_all.Add(a);
            return a;
        }

        /// <summary>Adds count of a weapon to the account's item of it, or to a new item.</summary>
        public item AddItem(Account a, int weaponId, int count)
        {
            return Add(a, a.FindWeapon(weaponId), new item { weapon_id = weaponId }, count);
        }

        /// <summary>Adds a weapon as bought: count of it (its buy_count when not given), one at least.</summary>
        public item AddWeapon(Account a, int weaponId, int? count = null)
        {
            return AddItem(a, weaponId, Math.Max(1, count ?? m_db.weapon[weaponId].buy_count.Value));
        }

        public item AddVehicleParts(Account a, int vehicleId, int count)
        {
            return Add(a, a.Items.Find(it => !it.vehicle_id.IsNull && it.vehicle_id.Value == vehicleId), new item { vehicle_id = vehicleId }, count);
        }

        public item AddCustomItemParts(Account a, int customItemId, int count)
        {
            return Add(a, a.Items.Find(it => !it.custom_item_id.IsNull && it.custom_item_id.Value == customItemId), new item { custom_item_id = customItemId }, count);
        }

        item Add(Account a, item it, item created, int count)
        {
            if (it == null)
            {
                it = created;
                it.id = ++m_lastItemId;
                it.count = 0;
                a.Items.Add(it);
            }
            it.count = it.count.Value + count;
            return it;
        }
    }
}
