// Stand-in for the game's servers (not rebuilt): what the reception server answers to each
// operation, by the rules of the static data. Purchases and chests are in Shop.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using MMO.DbProxy;
using StaticData;
using StaticData.Player;
using StaticData.Upgrades;
using Ops = MMO.Client.Unity.Operations;

namespace GameServer
{
    static partial class Reception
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
            r.m_accountAgeSeconds = (int)(DateTime.UtcNow - account.Created).TotalSeconds;
            r.m_account = Info(account);
            r.m_sales = account.Sales;
            foreach (Question question in account.Questions)
                r.m_tasks.Add(question.ToTask());
            return r;
        }

        /// <summary>
        /// What the client hears right after its login: its group, or the group it completes
        /// when each GroupSize accounts that log in form one.
        /// </summary>
        public static void AfterLogin(Server server, Account account)
        {
            if (account.Group != null)
                server.SendEvent(account, ERcEventCode.ChangeGroupState, GroupState(account.Group, 1));
            else if (server.Options.GroupSize > 1 && !server.NextGroup.Contains(account))
            {
                server.NextGroup.Add(account);
                if (server.NextGroup.Count < server.Options.GroupSize)
                    return;
                server.MakeGroup(server.NextGroup.ToArray());
                server.NextGroup.Clear();
            }
        }

        public static object Handle(Server server, Account account, EOperationCode code, string data, out EOpRet ret)
        {
            ret = EOpRet.Success;
            object response = Answer(server, account, code, data);
            if (response == null)
            {
                ret = EOpRet.Error;
                return null;
            }
            AccountResponse changed = response as AccountResponse;
            if (changed != null)
                changed.m_account = Info(account);
            return response;
        }

        static object Answer(Server server, Account account, EOperationCode code, string data)
        {
            switch (code)
            {
                case EOperationCode.Cl2Rc_GetTopInfo:
                    return TopInfo(server, account);
                case EOperationCode.Cl2Rc_TryBuyWeapon:
                    return BuyWeapon(server, account, Read<Cl2Rc_TryBuyWeapon.Request>(data));
                case EOperationCode.Cl2Rc_TryChangeEquipSlot:
                    return ChangeEquipSlot(server, account, Read<Cl2Rc_TryChangeEquipSlot.Request>(data));
                case EOperationCode.Cl2Rc_ConsumeWeapon:
                    return ConsumeWeapon(account, Read<Cl2Rc_ConsumeWeapon.Request>(data));
                case EOperationCode.Cl2Rc_TryStartUpgrade:
                    return StartUpgrade(server, account, Read<Cl2Rc_TryStartUpgrade.Request>(data));
                case EOperationCode.Cl2Rc_TryEndUpgrade:
                    return EndUpgrade(account, Read<Cl2Rc_TryEndUpgrade.Request>(data));
                case EOperationCode.Cl2Rc_BoxSlots:
                    return BoxSlots(server, account, Read<Cl2Rc_BoxSlots.Request>(data));
                case EOperationCode.Cl2Rc_TryReleaseBox:
                    return ReleaseBox(server, account, Read<Cl2Rc_TryReleaseBox.Request>(data));
                case EOperationCode.Cl2Sv_BuyGolds:
                    return BuyGolds(server, account, Read<Ops.Cl2Sv_BuyGolds.Request>(data));
                case EOperationCode.Cl2Rc_BuyVip:
                    return BuyVip(account, Read<Ops.Cl2Rc_BuyVip.Request>(data));
                case EOperationCode.Cl2Rc_TryBuyBundle:
                    return BuyBundle(server, account, Read<Ops.Cl2Rc_TryBuyBundle.Request>(data));
                case EOperationCode.Cl2Rc_GetBundles:
                    return Bundles(server, account);
                case EOperationCode.Cl2Rc_GetSpecialOffers:
                    return SpecialOffers(server);
                case EOperationCode.Cl2Rc_TryExecAccountEvent:
                    return ExecAccountEvent(account, Read<Cl2Rc_TryExecAccountEvent.Request>(data));
                case EOperationCode.Cl2Rc_GetNextRewardInfo:
                    return NextRewardInfo(account);
                case EOperationCode.Cl2Rc_GetReward:
                    return GetReward(server, account, Read<Cl2Rc_GetReward.Request>(data));
                case EOperationCode.Cl2Rc_TryAddFriend:
                    return AddFriend(server, account, Read<Cl2Rc_TryAddFriend.Request>(data));
                case EOperationCode.Cl2Rc_TrySaveLoadAcc:
                    return SaveLoadAcc(server, account, Read<Ops.Cl2Rc_TrySaveLoadAcc.Request>(data));
                case EOperationCode.Cl2Rc_ServerQuestionResult:
                    return QuestionResult(account, Read<Cl2Rc_ServerQuestionResult.Request>(data));
                case EOperationCode.Cl2Rc_DeveloperHack:
                    return DeveloperHack(account, Read<Ops.Cl2Rc_DeveloperHack.Request>(data));
                case EOperationCode.Cl2Rc_GroupAction:
                    return GroupAction(server, account, Read<Ops.Cl2Rc_GroupAction.Request>(data));
                case EOperationCode.Cl2Rc_GetGameServersList:
                    return GameServersList(server);
                case EOperationCode.Cl2Rc_UpdateGameServersInfo:
                    return UpdateGameServersInfo(account, Read<Cl2Rc_UpdateGameServersInfo.Request>(data));
                case EOperationCode.GameRequest:
                    return GameRequest(server, account, Read<GameRequest.Request>(data));
            }
            return null;
        }

        static T Read<T>(string data)
        {
            return JSON.Deserialize<T>(data);
        }

        /// <summary>A chest whose opening time is over is ready.</summary>
        static void SettleBoxes(Account a)
        {
            if (a.OpeningSlot >= 0 && DateTime.UtcNow >= a.OpenEnd)
            {
                a.BoxReady[a.OpeningSlot] = true;
                a.OpeningSlot = -1;
            }
        }

        /// <summary>The account as the client keeps it.</summary>
        static AccountInfo Info(Account a)
        {
            SettleBoxes(a);
            AccountInfo info = new AccountInfo
            {
                m_xp = a.Xp,
                m_money = a.Money,
                m_golds = a.Golds,
                m_vipSeconds = Math.Max(0, (int)(a.VipEnd - DateTime.UtcNow).TotalSeconds),
                m_items = a.Items,
                m_equip = a.Equip,
                m_boxSlots = new BoxSlotsInfo
                {
                    m_boxes = a.Boxes,
                    m_ready = a.BoxReady,
                    m_openingSlot = a.OpeningSlot,
                    m_sec2Open = a.OpeningSlot < 0 ? 0 : (int)Math.Ceiling((a.OpenEnd - DateTime.UtcNow).TotalSeconds),
                },
            };
            if (a.UpgradeItemId >= 0)
                info.m_upgrade = new UpgradeInfo { m_itemId = a.UpgradeItemId, m_type = a.UpgradeType, m_passedSec = (int)(DateTime.UtcNow - a.UpgradeStart).TotalSeconds };
            return info;
        }

        /// <summary>Takes a price in gems (hard) or gold; false when the account has too little.</summary>
        static bool Pay(Account a, int price, bool hard)
        {
            if ((hard ? a.Money : a.Golds) < price)
                return false;
            if (hard)
                a.Money -= price;
            else
                a.Golds -= price;
            return true;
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

        /// <summary>
        /// buy_count of the weapon for its price; refused above the player's level, when too dear,
        /// or for a lasting weapon already owned (a consumable adds to its count).
        /// </summary>
        static Cl2Rc_TryBuyWeapon.Response BuyWeapon(Server server, Account a, Cl2Rc_TryBuyWeapon.Request request)
        {
            Cl2Rc_TryBuyWeapon.Response r = new Cl2Rc_TryBuyWeapon.Response { m_weaponId = request.m_weaponId };
            weapon w;
            if (!server.Db.weapon.TryGetValue(request.m_weaponId, out w) || PlayerUtils.Xp2Level(a.Xp) < w.level.Value)
                return r;
            if (a.FindWeapon(request.m_weaponId) != null && w.is_consumable.Value == 0)
                return r;
            if (!Pay(a, w.price.Value, w.is_hard_price.Value == 1))
                return r;
            server.Accounts.AddWeapon(a, request.m_weaponId);
            r.m_success = true;
            Console.WriteLine("Account " + a.Id + " bought weapon " + w.name.Value + " for " + w.price.Value);
            return r;
        }

        static Cl2Rc_TryChangeEquipSlot.Response ChangeEquipSlot(Server server, Account a, Cl2Rc_TryChangeEquipSlot.Request request)
        {
            Cl2Rc_TryChangeEquipSlot.Response r = new Cl2Rc_TryChangeEquipSlot.Response();
            item it = a.FindItem(request.m_itemId);
            if (it == null || it.weapon_id.IsNull)
                return r;
            int slot = string.IsNullOrEmpty(request.m_slot)
                ? server.Db.weapon[it.weapon_id.Value].weapon_slot_type_id.Value
                : (int)Enum.Parse(typeof(MMO.DbProxy.StaticData.EWeaponSlotType), request.m_slot);
            a.Equip[slot] = it.id.Value;
            r.m_success = true;
            return r;
        }

        /// <summary>One of a consumable is spent; the item and its slot go when none is left.</summary>
        static Cl2Rc_ConsumeWeapon.Response ConsumeWeapon(Account a, Cl2Rc_ConsumeWeapon.Request request)
        {
            Cl2Rc_ConsumeWeapon.Response r = new Cl2Rc_ConsumeWeapon.Response();
            item it = a.FindWeapon(request.m_weaponId);
            if (it == null || it.count.Value <= 0)
                return r;
            it.count = it.count.Value - 1;
            if (it.count.Value == 0)
            {
                a.Items.Remove(it);
                foreach (int slot in a.Equip.Where(e => e.Value == it.id.Value).Select(e => e.Key).ToList())
                    a.Equip.Remove(slot);
            }
            r.m_success = true;
            return r;
        }

        /// <summary>
        /// The next level of an upgrade of an upgradable weapon starts for its price in gold, when
        /// no other upgrade runs; a query only reports the running one.
        /// </summary>
        static Cl2Rc_TryStartUpgrade.Response StartUpgrade(Server server, Account a, Cl2Rc_TryStartUpgrade.Request request)
        {
            Cl2Rc_TryStartUpgrade.Response r = new Cl2Rc_TryStartUpgrade.Response();
            if (request.m_queryOnly)
            {
                r.m_success = true;
                return r;
            }
            item it = a.FindItem(request.m_itemId);
            if (a.UpgradeItemId >= 0 || it == null || it.weapon_id.IsNull || server.Db.weapon[it.weapon_id.Value].is_upgradable.Value == 0)
                return r;
            weapon_upgrade next = server.Db.weapon_upgrade.Values.FirstOrDefault(u => u.upgrade_type.Value == (int)request.m_type && u.level.Value == WeaponUpgradesInfo.Level(it, request.m_type) + 1);
            if (next == null || !Pay(a, next.price.Value, false))
                return r;
            a.UpgradeItemId = it.id.Value;
            a.UpgradeType = request.m_type;
            a.UpgradeStart = DateTime.UtcNow;
            r.m_success = true;
            return r;
        }

        /// <summary>The running upgrade ends free at its time, or earlier for its finish price in gems.</summary>
        static Cl2Rc_TryEndUpgrade.Response EndUpgrade(Account a, Cl2Rc_TryEndUpgrade.Request request)
        {
            Cl2Rc_TryEndUpgrade.Response r = new Cl2Rc_TryEndUpgrade.Response();
            if (a.UpgradeItemId < 0 || a.UpgradeItemId != request.m_itemId || a.UpgradeType != request.m_type)
                return r;
            item it = a.FindItem(a.UpgradeItemId);
            int passed = (int)(DateTime.UtcNow - a.UpgradeStart).TotalSeconds;
            int price = WeaponUpgradesInfo.CalcEndPrice(it, a.UpgradeType, passed);
            if (price > 0 && (!request.m_byMoney || !Pay(a, price, true)))
                return r;
            int level = WeaponUpgradesInfo.Level(it, a.UpgradeType) + 1;
            switch (a.UpgradeType)
            {
                case EUpgradeType.eTOWER: it.upgrade_tower = level; break;
                case EUpgradeType.eCANNON: it.upgrade_gun = level; break;
                case EUpgradeType.eARMOR: it.upgrade_armor = level; break;
                case EUpgradeType.eTRACK: it.upgrade_track = level; break;
                case EUpgradeType.eENGINE: it.upgrade_engine = level; break;
            }
            a.UpgradeItemId = -1;
            r.m_success = true;
            return r;
        }

        /// <summary>A battle reward: type 0 with its gold, xp and box (-1 when no slot is free).</summary>
        static Cl2Rc_GetNextRewardInfo.Response NextRewardInfo(Account a)
        {
            Cl2Rc_GetNextRewardInfo.Response r = new Cl2Rc_GetNextRewardInfo.Response();
            if (a.Rewards.Count == 0)
                return r;
            Reward reward = a.Rewards[0];
            r.m_type = 0;
            r.m_token = reward.Token;
            r.m_gold = reward.Gold;
            r.m_xp = reward.Xp;
            r.m_boxId = reward.BoxId > 0 && Array.IndexOf(a.Boxes, -1) < 0 ? -1 : reward.BoxId;
            return r;
        }

        /// <summary>
        /// Pays a reward once: gold and xp (twice for a VIP), the box into a free slot, and the
        /// levelup rewards of each level reached.
        /// </summary>
        static Cl2Rc_GetReward.Response GetReward(Server server, Account a, Cl2Rc_GetReward.Request request)
        {
            Cl2Rc_GetReward.Response r = new Cl2Rc_GetReward.Response();
            Reward reward = a.Rewards.Find(w => w.Token == request.m_token);
            if (reward == null)
                return r;
            a.Rewards.Remove(reward);
            int mult = a.IsVip ? 2 : 1;
            int oldLevel = PlayerUtils.Xp2Level(a.Xp);
            a.Golds += reward.Gold * mult;
            a.Xp += reward.Xp * mult;
            int slot = Array.IndexOf(a.Boxes, -1);
            if (reward.BoxId > 0 && slot >= 0)
            {
                a.Boxes[slot] = reward.BoxId;
                a.BoxReady[slot] = false;
            }
            for (int level = oldLevel + 1; level <= PlayerUtils.Xp2Level(a.Xp); level++)
            {
                levelup up = server.Db.levelup[level];
                a.Money += up.reward_money.Value;
                a.Golds += up.reward_gold.Value;
                a.AddVip(TimeSpan.FromHours(up.reward_vip_add.Value));
                AddLevelWeapon(server, a, up.reward_weapon_1, up.reward_weapon_1_count.Value);
                AddLevelWeapon(server, a, up.reward_weapon_2, up.reward_weapon_2_count.Value);
                AddLevelWeapon(server, a, up.reward_weapon_3, 1);
                AddLevelWeapon(server, a, up.reward_weapon_4, 1);
                r.m_levelUp = true;
            }
            r.m_success = true;
            Console.WriteLine("Account " + a.Id + " took a reward of " + reward.Gold * mult + " gold, " + reward.Xp * mult + " xp" + (r.m_levelUp ? ", level up" : ""));
            return r;
        }

        static void AddLevelWeapon(Server server, Account a, DbValue<int> weaponId, int count)
        {
            if (!weaponId.IsNull)
                server.Accounts.AddWeapon(a, weaponId.Value, count);
        }

        static Cl2Rc_TryAddFriend.Response AddFriend(Server server, Account a, Cl2Rc_TryAddFriend.Request request)
        {
            Cl2Rc_TryAddFriend.Response r = new Cl2Rc_TryAddFriend.Response();
            Account other = server.Accounts.FindById(request.m_accountId);
            if (other == null || other == a)
                return r;
            if (!other.FriendRequests.Contains(a.Id))
                other.FriendRequests.Add(a.Id);
            Console.WriteLine("Account " + a.Id + " asks account " + other.Id + " to be a friend");
            r.m_success = true;
            return r;
        }

        /// <summary>Saves the account under the sign-in id and lists the others saved under it.</summary>
        static Ops.Cl2Rc_TrySaveLoadAcc.Response SaveLoadAcc(Server server, Account a, Ops.Cl2Rc_TrySaveLoadAcc.Request request)
        {
            Ops.Cl2Rc_TrySaveLoadAcc.Response r = new Ops.Cl2Rc_TrySaveLoadAcc.Response();
            if (string.IsNullOrEmpty(request.m_id))
            {
                r.m_error = (int)ESaveLoadError.NoId;
                return r;
            }
            a.SignInId = request.m_id;
            foreach (Account other in server.Accounts.All)
            {
                if (other != a && other.SignInId == request.m_id)
                    r.m_otherAccounts[other.Token] = other.Name;
            }
            return r;
        }

        static Cl2Rc_ServerQuestionResult.Response QuestionResult(Account a, Cl2Rc_ServerQuestionResult.Request request)
        {
            Question question = a.Questions.Find(q => q.Guid == request.m_guid);
            if (question == null)
                return null;
            a.Questions.Remove(question);
            a.Answers[question.Guid] = request.m_result;
            Console.WriteLine("Account " + a.Id + " answered " + (request.m_result ? "yes" : "no") + " to \"" + question.Text + "\"");
            return new Cl2Rc_ServerQuestionResult.Response();
        }

        /// <summary>"golds N", "money N", "xp N" add to the account; "reward GOLD XP BOX" queues a reward.</summary>
        static Ops.Cl2Rc_DeveloperHack.Response DeveloperHack(Account a, Ops.Cl2Rc_DeveloperHack.Request request)
        {
            Ops.Cl2Rc_DeveloperHack.Response r = new Ops.Cl2Rc_DeveloperHack.Response { m_success = true };
            string[] words = (request.m_param ?? string.Empty).Split(' ');
            int[] n = words.Skip(1).Select(int.Parse).ToArray();
            switch (words[0])
            {
                case "golds": a.Golds += n[0]; break;
                case "money": a.Money += n[0]; break;
                case "xp": a.Xp += n[0]; break;
                case "reward": a.AddReward(n[0], n[1], n[2]); break;
                default: r.m_success = false; break;
            }
            return r;
        }

        /// <summary>
        /// Ready and not ready mark the member; the leader's start sends every member to the Lobby
        /// (state 6). Each member hears the new state.
        /// </summary>
        static Ops.Cl2Rc_GroupAction.Response GroupAction(Server server, Account a, Ops.Cl2Rc_GroupAction.Request request)
        {
            Group group = a.Group;
            if (group == null)
                return null;
            int state = 1;
            if (request.m_action == EGroupAction.READY)
                group.Ready.Add(a);
            else if (request.m_action == EGroupAction.NOT_READY)
                group.Ready.Remove(a);
            else if (group.Members[0] == a)
                state = 6;
            else
                return null;
            foreach (Account member in group.Members)
                server.SendEvent(member, ERcEventCode.ChangeGroupState, GroupState(group, state));
            return new Ops.Cl2Rc_GroupAction.Response();
        }

        public static Rc2Cl_ChangeGroupState GroupState(Group group, int state)
        {
            Rc2Cl_ChangeGroupState s = new Rc2Cl_ChangeGroupState { m_state = state };
            foreach (Account member in group.Members)
                s.m_members.Add(new Rc2Cl_ChangeGroupState.Member { m_accountId = member.Id, m_ready = group.Ready.Contains(member) });
            return s;
        }

        /// <summary>The battle room of this server, under one name or (Servers) more: "Battle", "Battle2", ...</summary>
        static Cl2Rc_GetGameServersList.Response GameServersList(Server server)
        {
            Cl2Rc_GetGameServersList.Response r = new Cl2Rc_GetGameServersList.Response();
            r.m_servers["Battle"] = server.BattleAddress;
            for (int i = 2; i <= server.Options.Servers; i++)
                r.m_servers["Battle" + i] = server.BattleAddress;
            return r;
        }

        static Cl2Rc_UpdateGameServersInfo.Response UpdateGameServersInfo(Account a, Cl2Rc_UpdateGameServersInfo.Request request)
        {
            a.Pings = request.m_pings;
            Console.WriteLine("Account " + a.Id + " pings: " + string.Join(", ", request.m_pings.Select(p => p.Key + " " + p.Value + " ms")));
            return new Cl2Rc_UpdateGameServersInfo.Response();
        }

        /// <summary>
        /// Matchmaking: keeps the account's mech and rules for the battle room and sends it to the
        /// room, with the room's level and rules.
        /// </summary>
        static GameRequest.Response GameRequest(Server server, Account a, GameRequest.Request request)
        {
            a.GameVehicleId = request.m_vehicleId;
            a.GameRules = request.m_rules;
            Console.WriteLine("Account " + a.Id + " asks for a battle with mech " + request.m_vehicleId + ", rules " + request.m_rules);
            server.SendEvent(a, ERcEventCode.RequestJoinGame, new Rc2Cl_RequestJoinGame
            {
                m_host = server.BattleAddress,
                m_level = server.Options.LevelName,
                m_rules = server.Options.GameRules,
            });
            return new GameRequest.Response();
        }
    }
}
