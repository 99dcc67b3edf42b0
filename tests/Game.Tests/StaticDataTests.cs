/*
 * Checks the static game tables, and the helpers computed from them, without a server. It covers
 * box contents and early-open prices, bonus tiers, a round trip of the replication tables, the
 * experience-to-level table, and weapon upgrade effects and costs. All reads go through
 * StaticDb.Instance except the round trip, which loads two separate databases so the shared
 * instance stays as shipped.
 */
using System.Linq;
using System.Text;
using Salar.Bois;
using StaticData;
using StaticData.Bonuses;
using StaticData.Boxes;
using StaticData.Player;
using StaticData.Upgrades;
using Xunit;

namespace Game.Tests
{
    public class StaticDataTests
    {
        [Fact]
        public void BoxContentsGoldRangeAndEarlyOpenPrice()
        {
            BoxesInfo box3 = BoxesInfo.GetByBoxId(3);
            Assert.Equal(10, box3.m_moneyMin);
            Assert.Equal(21, box3.m_vehicles.m_commonCount + box3.m_vehicles.m_rareCount + box3.m_vehicles.m_legendaryCount);
            Assert.Equal(new[] { 32, 64 }, box3.m_weapons.Select(w => w.m_weaponId));
            // There is no box 7, and the lookup returns null rather than throwing.
            Assert.Null(BoxesInfo.GetByBoxId(7));

            // Box 3 holds 120 to 200 gold; level 6 multiplies it by 1.5.
            Assert.Equal(180, box3.CalcGoldMin(6));
            Assert.Equal(300, box3.CalcGoldMax(6));

            // Box 2 opens in 10800 s for 18 gems: an hour left costs a third, a second left 1 gem,
            // and box 1, which opens at once, nothing.
            Assert.Equal(6, BoxesInfo.CaclPrice(3600, StaticDb.Instance.box[2]));
            Assert.Equal(1, BoxesInfo.CaclPrice(1, StaticDb.Instance.box[2]));
            Assert.Equal(0, BoxesInfo.CaclPrice(500, StaticDb.Instance.box[1]));
        }

        [Fact]
        public void BonusTiersListTheirPickups()
        {
            // Tiers hold indices into BonusDb.m_bonuses, so this maps a weapon id to its bonus
            // index, giving -1 when the weapon is no bonus.
            int Index(int weaponId) => BonusDb.m_bonuses.FindIndex(b => b.m_recordWeapon.id.Value == weaponId);

            // The bonus refers to the table's own weapon 14 record, the same object.
            Assert.Same(StaticDb.Instance.weapon[14], BonusDb.m_bonuses[0].m_recordWeapon);
            Assert.Equal(30, BonusDb.m_bonuses[0].m_bulletStorage);
            Assert.Equal(new[] { Index(17), Index(18) }, BonusDb.m_type2bouse[EBonusType.LOW].Take(2));
            Assert.Contains(Index(17), BonusDb.m_type2bouse[EBonusType.MEDIUM]);
            Assert.Equal(new[] { Index(44), Index(45), Index(46), Index(49) }, BonusDb.m_type2bouse[EBonusType.EPIC]);
            Assert.DoesNotContain(BonusDb.m_type2bouse.Values, tier => tier.Contains(Index(47)));
            Assert.Equal(-1, Index(16));
        }

        [Fact]
        public void ReplicationTablesGoToJsonAndBack()
        {
            // Two loads act as server and client, and the price is changed only on the server
            // copy.
            StaticDb server = StaticDb.Load();
            server.weapon[16].price = 777;
            string json = server.GetReplicationTables2Json();

            byte[] bytes = Encoding.UTF8.GetBytes(json);
            // The string's UTF-8 bytes are read back into ReplicateTables with BoisSerializer.
            Data.ReplicateTables tables = new BoisSerializer().Deserialize<Data.ReplicateTables>(bytes, 0, bytes.Length);
            StaticDb client = StaticDb.Load();
            tables.OwerrideDbTables(client);

            Assert.Equal(777, client.weapon[16].price.Value);
            Assert.Equal("Wooden chest", (string)client.box[1].name);
            // A null reward on level 1 and a set one on level 2 must both survive the trip.
            Assert.True(client.levelup[1].reward_weapon_1 == null);
            Assert.True(client.levelup[2].reward_weapon_1 != null);
            Assert.NotEmpty(client.custom_item);
            // Neither Load touched the shared instance, whose weapon 16 price is still 0.
            Assert.Equal(0, StaticDb.Instance.weapon[16].price.Value);
        }

        [Fact]
        public void LevelStartsAtItsXp()
        {
            // Level 2 starts at 100 xp and level 3 at 300, so any xp below 100 is level 1, and a
            // million gives 20.
            Assert.Equal(1, PlayerUtils.Xp2Level(0));
            Assert.Equal(1, PlayerUtils.Xp2Level(99));
            Assert.Equal(2, PlayerUtils.Xp2Level(100));
            Assert.Equal(3, PlayerUtils.Xp2Level(300));
            Assert.Equal(20, PlayerUtils.Xp2Level(1000000));
        }

        [Fact]
        public void UpgradesRaiseCopiesAndPriceTheTimeLeft()
        {
            item sniper = new item { weapon_id = 20, upgrade_tower = 2, upgrade_engine = 1 };
            weapon w = StaticDb.Instance.weapon[20];
            bullet b = StaticDb.Instance.bullet[20];

            // Tower 2 and engine 1 raise the bullet's power from 90 to 99 and set the cooldown to
            // 1.52.
            WeaponUpgradesInfo.ApplyUpgrades(sniper, ref w, ref b);
            Assert.Equal(99f, b.power.Value, 3);
            Assert.Equal(1.52f, w.cooldown.Value, 3);
            // The table's own bullet still has 90, so the raised values went only into the locals.
            Assert.Equal(90f, StaticDb.Instance.bullet[20].power.Value);

            // The next tower level is the third: 5400 s, 45 gems to finish at once.
            Assert.Equal(5400, WeaponUpgradesInfo.CalcTimeSeconds(sniper, EUpgradeType.eTOWER));
            // The last argument counts seconds already passed. 2700 of 5400 leaves half, so 22 of
            // 45 gems; 5399 leaves one second, still 1 gem; 5400 costs nothing.
            Assert.Equal(22, WeaponUpgradesInfo.CalcEndPrice(sniper, EUpgradeType.eTOWER, 2700));
            Assert.Equal(1, WeaponUpgradesInfo.CalcEndPrice(sniper, EUpgradeType.eTOWER, 5399));
            Assert.Equal(0, WeaponUpgradesInfo.CalcEndPrice(sniper, EUpgradeType.eTOWER, 5400));
        }
    }
}
