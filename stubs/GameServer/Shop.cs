// Stand-in for the game's servers (not rebuilt): the reception server's answers about money:
// chests, currency, store grants, bundles, sales and free rewards. Store grants (gem and gold
// packs, VIP, bundles) are given as the client asks, without verifying a receipt: the client's
// receipt check is the gate, and the stand-in has no store keys.
using System;
using System.Collections.Generic;
using System.Linq;
using MMO.Common.Operations;
using MMO.DbProxy.StaticData;
using StaticData;
using StaticData.Boxes;
using StaticData.Player;
using Ops = MMO.Client.Unity.Operations;

namespace GameServer
{
    /// <summary>A sale the server runs until End (see SSpecialOfferInfo).</summary>
    public class SpecialOffer
    {
        public int Type;
        public string Name;
        public DateTime End;
        public string Place;
        public string Value;
    }

    static partial class Reception
    {
        /// <summary>Gems for gold in the shop (BuyCoinsDlg's price table): gold, gems.</summary>
        static readonly Dictionary<int, int> s_goldPrices = new Dictionary<int, int>
        {
            { 2500, 250 }, { 7500, 650 }, { 25000, 2000 }, { 75000, 5400 }, { 250000, 16500 },
        };

        /// <summary>Store gold packs (IAP's SOFT_PACK codes 111 to 116): code, gold.</summary>
        static readonly Dictionary<int, int> s_goldPacks = new Dictionary<int, int>
        {
            { 111, 1000 }, { 112, 2500 }, { 113, 7500 }, { 114, 25000 }, { 115, 75000 }, { 116, 250000 },
        };

        static readonly int[] s_gemPacks = { 80, 500, 1200, 2500, 6500, 14000 };

        /// <summary>Store packs of a helmet and a heal item: the starter (777) and freedom (888) pack.</summary>
        const int STARTER_PACK = 777;
        const int FREEDOM_PACK = 888;
        const int PACK_HELMET_ID = 54;
        const int PACK_HEAL_ID = 55;

        /// <summary>Free rewards: event, gems, and seconds between uses (0: once only).</summary>
        static readonly Dictionary<EAccountEvents, int[]> s_accountEvents = new Dictionary<EAccountEvents, int[]>
        {
            { EAccountEvents.FB_LIKE, new[] { 5, 0 } },
            { EAccountEvents.TW_LIKE, new[] { 5, 0 } },
            { EAccountEvents.REWARDED_VIDEO, new[] { 2, 1800 } },
        };

        static readonly Random s_random = new Random();

        /// <summary>
        /// Start opening a chest (ready at once when it has no open time), or make it ready: free
        /// when its time is over, else for gems the price of the time left, or open_cost when it
        /// has not started.
        /// </summary>
        static Cl2Rc_BoxSlots.Response BoxSlots(Server server, Account a, Cl2Rc_BoxSlots.Request request)
        {
            Cl2Rc_BoxSlots.Response r = new Cl2Rc_BoxSlots.Response();
            SettleBoxes(a);
            if (request.m_action == EBoxSlotAction.Load)
            {
                r.m_success = true;
                return r;
            }
            int slot = request.m_slot;
            if (slot < 0 || slot >= a.Boxes.Length || a.Boxes[slot] < 0 || a.BoxReady[slot])
                return r;
            box b = server.Db.box[a.Boxes[slot]];
            if (request.m_action == EBoxSlotAction.StartOpen)
            {
                if (a.OpeningSlot >= 0)
                    return r;
                a.OpeningSlot = slot;
                a.OpenEnd = DateTime.UtcNow.AddSeconds(b.open_time.Value);
            }
            else
            {
                int price = slot == a.OpeningSlot
                    ? BoxesInfo.CaclPrice((int)Math.Ceiling((a.OpenEnd - DateTime.UtcNow).TotalSeconds), b)
                    : b.open_cost.Value;
                if (!request.m_byMoney || !Pay(a, price, true))
                    return r;
                a.BoxReady[slot] = true;
                if (slot == a.OpeningSlot)
                    a.OpeningSlot = -1;
            }
            r.m_success = true;
            return r;
        }

        /// <summary>
        /// Opens the ready chest of a slot, or (slot -1) a chest bought for its open_cost: gold by
        /// the box's range at the player's level, gems, parts by grade of the vehicles made of parts
        /// and of hats (its info dialog counts its custom items as hats), and a count of one of its
        /// consumables.
        /// </summary>
        static Cl2Rc_TryReleaseBox.Response ReleaseBox(Server server, Account a, Cl2Rc_TryReleaseBox.Request request)
        {
            Cl2Rc_TryReleaseBox.Response r = new Cl2Rc_TryReleaseBox.Response();
            SettleBoxes(a);
            int boxId = request.m_boxId;
            if (request.m_slot >= 0)
            {
                if (request.m_slot >= a.Boxes.Length || !a.BoxReady[request.m_slot])
                    return r;
                boxId = a.Boxes[request.m_slot];
                a.Boxes[request.m_slot] = -1;
                a.BoxReady[request.m_slot] = false;
            }
            else if (!server.Db.box.ContainsKey(boxId) || !Pay(a, server.Db.box[boxId].open_cost.Value, true))
            {
                return r;
            }
            BoxesInfo info = BoxesInfo.GetByBoxId(boxId);
            int level = PlayerUtils.Xp2Level(a.Xp);
            r.m_boxId = boxId;
            r.m_addGold = s_random.Next(info.CalcGoldMin(level), info.CalcGoldMax(level) + 1);
            r.m_addMoney = s_random.Next(info.m_moneyMin, info.m_moneyMax + 1);
            a.Golds += r.m_addGold;
            a.Money += r.m_addMoney;
            AddParts(server, a, r, Cl2Rc_TryReleaseBox.EItemType.E_VEHICLE, info.m_vehicles,
                server.Db.vehicle.Values.Where(v => v.show_in_game.Value == 1 && v.parts_to_craft.Value > 0).Select(v => new[] { v.id.Value, v.grade.Value }));
            AddParts(server, a, r, Cl2Rc_TryReleaseBox.EItemType.E_DECORATION_ITEM, info.m_customItems,
                server.Db.custom_item.Values.Where(c => c.type.Value > 0).Select(c => new[] { c.id.Value, c.grade.Value }));
            int weapons = s_random.Next(info.m_weaponsMin, info.m_weaponsMax + 1);
            if (weapons > 0)
            {
                int weaponId = info.m_weapons[s_random.Next(info.m_weapons.Length)].m_weaponId;
                server.Accounts.AddItem(a, weaponId, weapons);
                r.m_addItems.Add(new Cl2Rc_TryReleaseBox.AddItem { m_type = Cl2Rc_TryReleaseBox.EItemType.E_WEAPON, m_id = weaponId, m_addCount = weapons });
            }
            r.m_success = true;
            Console.WriteLine("Account " + a.Id + " opened box " + boxId + ": " + r.m_addGold + " gold, " + r.m_addMoney + " gems, " + r.m_addItems.Count + " items");
            return r;
        }

        /// <summary>The grade counts go to a random thing of each grade (id, grade pairs).</summary>
        static void AddParts(Server server, Account a, Cl2Rc_TryReleaseBox.Response r, Cl2Rc_TryReleaseBox.EItemType type, BoxesInfo.Grades grades, IEnumerable<int[]> things)
        {
            int[] counts = { grades.m_commonCount, grades.m_rareCount, grades.m_legendaryCount };
            for (int grade = 0; grade < counts.Length; grade++)
            {
                int[][] ofGrade = things.Where(t => t[1] == grade).ToArray();
                if (counts[grade] <= 0 || ofGrade.Length == 0)
                    continue;
                int id = ofGrade[s_random.Next(ofGrade.Length)][0];
                if (type == Cl2Rc_TryReleaseBox.EItemType.E_VEHICLE)
                    server.Accounts.AddVehicleParts(a, id, counts[grade]);
                else
                    server.Accounts.AddCustomItemParts(a, id, counts[grade]);
                r.m_addItems.Add(new Cl2Rc_TryReleaseBox.AddItem { m_type = type, m_id = id, m_addCount = counts[grade] });
            }
        }

        /// <summary>
        /// In game: gold for gems by the shop's price table. From the store (paid): a gem pack
        /// (doubled by its first purchase, half again by its second, or by a sale), a gold pack,
        /// or the starter or freedom pack.
        /// </summary>
        static Ops.Cl2Sv_BuyGolds.Response BuyGolds(Server server, Account a, Ops.Cl2Sv_BuyGolds.Request request)
        {
            Ops.Cl2Sv_BuyGolds.Response r = new Ops.Cl2Sv_BuyGolds.Response();
            int count = MMO.Common.Utils.Shop.GetMoneyFromHash(a.Token, request.m_strToken);
            int price;
            if (request.m_inGame)
            {
                if (!s_goldPrices.TryGetValue(count, out price) || !Pay(a, price, true))
                    return r;
                a.Golds += count;
            }
            else if (s_goldPacks.TryGetValue(count, out price))
            {
                a.Golds += (int)(price * OfferMult(server, request.m_productId, "@GOLD", 1));
            }
            else if (s_gemPacks.Contains(count))
            {
                a.Money += (int)(count * OfferMult(server, request.m_productId, "@GEMS", FirstPurchaseMult(a.Sales, count)));
            }
            else if (count == STARTER_PACK || count == FREEDOM_PACK)
            {
                r.m_helmetInstanceId = server.Accounts.AddWeapon(a, PACK_HELMET_ID).id.Value;
                r.m_healInstanceId = server.Accounts.AddWeapon(a, PACK_HEAL_ID).id.Value;
            }
            else
            {
                return r;
            }
            Console.WriteLine("Account " + a.Id + " bought " + (request.m_inGame ? count + " gold" : "pack " + count));
            r.m_bSuccess = true;
            return r;
        }

        /// <summary>The first purchase of a pack gives 2 times, the second 1.5; the flags are spent.</summary>
        static float FirstPurchaseMult(SalesInfo sales, int pack)
        {
            bool x20, x15;
            switch (pack)
            {
                case 500: x20 = sales.small_x20; x15 = sales.small_x15; sales.small_x15 |= x20; sales.small_x20 = true; break;
                case 1200: x20 = sales.medium_x20; x15 = sales.medium_x15; sales.medium_x15 |= x20; sales.medium_x20 = true; break;
                case 2500: x20 = sales.big_x20; x15 = sales.big_x15; sales.big_x15 |= x20; sales.big_x20 = true; break;
                case 6500: x20 = sales.big2_x20; x15 = sales.big2_x15; sales.big2_x15 |= x20; sales.big2_x20 = true; break;
                case 14000: x20 = sales.ultra_x20; x15 = sales.ultra_x15; sales.ultra_x15 |= x20; sales.ultra_x20 = true; break;
                default: return 1;
            }
            return !x20 ? 2 : !x15 ? 1.5f : 1;
        }

        /// <summary>The multiplier of a running sale of this product (or its group); else the given one.</summary>
        static float OfferMult(Server server, string productId, string group, float otherwise)
        {
            SpecialOffer offer = server.Options.Offers.FirstOrDefault(o => o.End > DateTime.UtcNow && (o.Place == productId || o.Place == group || o.Place == "@STORE"));
            if (offer == null)
                return otherwise;
            return offer.Value == "X2" ? 2 : offer.Value == "X1.5" ? 1.5f : 1;
        }

        /// <summary>VIP time of a paid store product: vip_N gives N days.</summary>
        static Ops.Cl2Rc_BuyVip.Response BuyVip(Account a, Ops.Cl2Rc_BuyVip.Request request)
        {
            Ops.Cl2Rc_BuyVip.Response r = new Ops.Cl2Rc_BuyVip.Response();
            int days;
            string[] name = (request.m_productId ?? string.Empty).Split('_');
            if (name.Length != 2 || name[0] != "vip" || !int.TryParse(name[1], out days))
                return r;
            a.AddVip(TimeSpan.FromDays(days));
            Console.WriteLine("Account " + a.Id + " bought " + days + " days of VIP");
            r.m_bSuccess = true;
            return r;
        }

        /// <summary>
        /// A paid bundle: its gems and gold, its weapons (weapon 4 by its count), and whole custom
        /// items and vehicles (all their parts).
        /// </summary>
        static Ops.Cl2Rc_TryBuyBundle.Response BuyBundle(Server server, Account a, Ops.Cl2Rc_TryBuyBundle.Request request)
        {
            Ops.Cl2Rc_TryBuyBundle.Response r = new Ops.Cl2Rc_TryBuyBundle.Response { m_bundleID = request.m_bundleId };
            bundles b;
            if (!server.Db.bundles.TryGetValue(request.m_bundleId, out b))
                return r;
            a.Money += b.hard_money.Value;
            a.Golds += b.soft_money.Value;
            foreach (var weapon in new[] { b.weapon_id1, b.weapon_id2, b.weapon_id3 })
            {
                if (!weapon.IsNull && (a.FindWeapon(weapon.Value) == null || server.Db.weapon[weapon.Value].is_consumable.Value == 1))
                    server.Accounts.AddWeapon(a, weapon.Value);
            }
            if (!b.weapon_id4.IsNull)
                server.Accounts.AddWeapon(a, b.weapon_id4.Value, b.weapon_id4_count.Value);
            foreach (var custom in new[] { b.customitem_id1, b.customitem_id2, b.customitem_id3 })
            {
                if (!custom.IsNull)
                    server.Accounts.AddCustomItemParts(a, custom.Value, server.Db.custom_item[custom.Value].parts_to_craft.Value);
            }
            foreach (var vehicle in new[] { b.vehicle_id1, b.vehicle_id2, b.vehicle_id3 })
            {
                if (!vehicle.IsNull)
                    server.Accounts.AddVehicleParts(a, vehicle.Value, server.Db.vehicle[vehicle.Value].parts_to_craft.Value);
            }
            a.BoughtBundles.Add(request.m_bundleId);
            Console.WriteLine("Account " + a.Id + " bought bundle " + request.m_bundleId);
            r.m_bSuccess = true;
            return r;
        }

        /// <summary>
        /// The starter bundle (the first) for three days after the account was made, until bought;
        /// the others take turns by the day, each until midnight UTC.
        /// </summary>
        static Ops.Cl2Rc_GetBundles.Response Bundles(Server server, Account a)
        {
            Ops.Cl2Rc_GetBundles.Response r = new Ops.Cl2Rc_GetBundles.Response();
            long[] ids = server.Db.bundles.Keys.OrderBy(id => id).ToArray();
            DateTime now = DateTime.UtcNow;
            DateTime starterEnd = a.Created.AddDays(3);
            if (ids.Length > 0 && now < starterEnd && !a.BoughtBundles.Contains((int)ids[0]))
            {
                r.m_starterId = (int)ids[0];
                r.m_starterSec2End = (int)(starterEnd - now).TotalSeconds;
            }
            if (ids.Length > 1)
            {
                r.m_rotateId = (int)ids[1 + (int)((now - DateTime.MinValue).TotalDays % (ids.Length - 1))];
                r.m_rotateSec2End = (int)(now.Date.AddDays(1) - now).TotalSeconds;
            }
            return r;
        }

        static Cl2Rc_GetSpecialOffers.Response SpecialOffers(Server server)
        {
            Cl2Rc_GetSpecialOffers.Response r = new Cl2Rc_GetSpecialOffers.Response();
            foreach (SpecialOffer offer in server.Options.Offers.Where(o => o.End > DateTime.UtcNow))
            {
                r.m_offers.Add(new SSpecialOfferInfo
                {
                    m_type = offer.Type,
                    m_name = offer.Name,
                    m_sec2End = (int)(offer.End - DateTime.UtcNow).TotalSeconds,
                    m_place = offer.Place,
                    m_value = offer.Value,
                });
            }
            return r;
        }

        /// <summary>
        /// A free reward: the check tells the seconds left of its wait (-1 when it can run); run,
        /// it gives its gems once per wait, or once only.
        /// </summary>
        static Cl2Rc_TryExecAccountEvent.Response ExecAccountEvent(Account a, Cl2Rc_TryExecAccountEvent.Request request)
        {
            int[] reward;
            if (!s_accountEvents.TryGetValue((EAccountEvents)request.m_event, out reward))
                return null;
            Cl2Rc_TryExecAccountEvent.Response r = new Cl2Rc_TryExecAccountEvent.Response();
            r.m_secPassed = WaitLeft(a, request.m_event, reward[1]);
            if (request.m_checkOnly)
            {
                r.m_success = true;
                return r;
            }
            if (r.m_secPassed >= 0)
                return r;
            a.Money += reward[0];
            a.EventTimes[request.m_event] = DateTime.UtcNow;
            r.m_secPassed = WaitLeft(a, request.m_event, reward[1]);
            r.m_success = true;
            Console.WriteLine("Account " + a.Id + " got " + reward[0] + " gems for " + (EAccountEvents)request.m_event);
            return r;
        }

        static int WaitLeft(Account a, int accountEvent, int wait)
        {
            DateTime last;
            if (!a.EventTimes.TryGetValue(accountEvent, out last))
                return -1;
            if (wait == 0)
                return 0;
            int left = wait - (int)(DateTime.UtcNow - last).TotalSeconds;
            return left > 0 ? left : -1;
        }
    }
}
