/*
 * Defines the row types of the static tables, each a DbRecord whose columns are DbValue fields
 * keyed in their tables by a long. ReplicateTables can replace the tables from box to
 * weapon_upgrade, and the upgrade math in WeaponUpgradesInfo reads bullet, weapon, weapon_upgrade
 * and item columns.
 */
using MMO.DbProxy;

namespace StaticData
{
    public class box : DbRecord
    {
        public DbValue<string> name;
        public DbValue<int> gold_min;
        public DbValue<int> gold_max;
        /// <summary>Seconds to open.</summary>
        public DbValue<int> open_time;
        /// <summary>Gems to open at once.</summary>
        public DbValue<int> open_cost;
    }

    public class bullet : DbRecord
    {
        public DbValue<int> trajectory_id;
        public DbValue<int> bullet_type_id;
        public DbValue<float> speed;
        /// <summary>
        /// ApplyUpgrades multiplies this by 1 plus the RANGE gain.
        /// </summary>
        public DbValue<float> life_time;
        /// <summary>
        /// ApplyUpgrades multiplies this and power2 by 1 plus the DAMAGE gain, so a DAMAGE row
        /// value of 20 turns a power of 50 into 60.
        /// </summary>
        public DbValue<float> power;
        public DbValue<float> power2;
        public DbValue<float> explosion_radius;
        public DbValue<int> interactor_id;
        public DbValue<float> interactor_time;
        public DbValue<int> interactor2_id;
        public DbValue<float> interactor2_time;
    }

    public class bundles : DbRecord
    {
        public DbValue<int> id;
        public DbValue<string> name;
        public DbValue<string> store_id;
        public DbValue<int> hard_money;
        public DbValue<int> soft_money;
        public DbValue<int> customitem_id1;
        public DbValue<int> customitem_id2;
        public DbValue<int> customitem_id3;
        public DbValue<int> weapon_id1;
        public DbValue<int> weapon_id2;
        public DbValue<int> weapon_id3;
        public DbValue<int> weapon_id4;
        public DbValue<int> weapon_id4_count;
        public DbValue<int> vehicle_id1;
        public DbValue<int> vehicle_id2;
        public DbValue<int> vehicle_id3;
    }

    /// <summary>
    /// The xp a level starts at; the row's key is the level.
    /// </summary>
    public class exp_info : DbRecord
    {
        /// <summary>
        /// Xp2Level takes the highest key whose exp is at most the xp. With rows 2 at 100 and 3 at
        /// 250, 180 xp gives level 2, and 50 xp stays at 1.
        /// </summary>
        public DbValue<int> exp;
    }

    public class interactor : DbRecord
    {
        public DbValue<int> is_damage;
    }

    /// <summary>
    /// What reaching a level gives; the row's key is the level.
    /// </summary>
    public class levelup : DbRecord
    {
        public DbValue<float> box_gold_mult;
        public DbValue<int> reward_money;
        public DbValue<int> reward_gold;
        public DbValue<int> reward_vip_add;
        public DbValue<int> reward_weapon_1;
        public DbValue<int> reward_weapon_1_count;
        public DbValue<int> reward_weapon_2;
        public DbValue<int> reward_weapon_2_count;
        public DbValue<int> reward_weapon_3;
        public DbValue<int> reward_weapon_4;
    }

    public class vehicle : DbRecord
    {
        public DbValue<int> id;
        public DbValue<string> name;
        public DbValue<int> view_id;
        public DbValue<int> show_in_game;
        public DbValue<int> grade;
        public DbValue<int> parts_to_craft;
        public DbValue<int> price;
        public DbValue<int> is_hard_price;
        public DbValue<int> hardness;
        public DbValue<int> damage;
        public DbValue<int> speed;
        public DbValue<int> attackspeed;
        public DbValue<float> gold_mult;
        public DbValue<int> armored_weapon_id;
    }

    public class weapon : DbRecord
    {
        public DbValue<int> id;
        public DbValue<string> name;
        public DbValue<string> description;
        public DbValue<int> level;
        public DbValue<int> show_in_game;
        public DbValue<int> weapon_slot_type_id;
        public DbValue<int> weapon_type_id;
        public DbValue<int> bullet_id;
        public DbValue<int> buy_count;
        public DbValue<int> price;
        public DbValue<int> is_hard_price;
        public DbValue<int> is_upgradable;
        public DbValue<int> is_consumable;
        public DbValue<int> can_move;
        /// <summary>
        /// This is multiplied by 1 minus the FIRE_RATE gain, so a value of 25 turns 0.8 into 0.6;
        /// reload_time does the same with the RELOAD gain.
        /// </summary>
        public DbValue<float> cooldown;
        public DbValue<float> reload_time;
        /// <summary>
        /// This is multiplied by 1 plus the AMMO gain and cut to an int, so 10 bullets with a value
        /// of 15 give 11 rather than 11.5.
        /// </summary>
        public DbValue<int> bullets_count;
        public DbValue<int> bullets_per_attack;
        public DbValue<float> shoot_delay;
        public DbValue<float> scatter;
        public DbValue<float> scatter_in_move;
        public DbValue<float> reticle_zoom;
    }

    /// <summary>
    /// One level of one kind of weapon upgrade: the time and prices to reach it, and the bonus in
    /// percent it gives in all.
    /// </summary>
    public class weapon_upgrade : DbRecord
    {
        /// <summary>
        /// Compared with the EUpgradeType number. Together with level it picks a row, and if two
        /// rows share both, the first one in table order wins.
        /// </summary>
        public DbValue<int> upgrade_type;
        /// <summary>
        /// Gain reads the row for the item's current level, while CalcTimeSeconds and CalcEndPrice
        /// read the row for the next level. With no such row, the gain, time and price are all 0.
        /// </summary>
        public DbValue<int> level;
        /// <summary>
        /// The total bonus in percent, which Gain divides by 100, so 20 gives 0.2.
        /// </summary>
        public DbValue<int> value;
        public DbValue<int> time;
        public DbValue<int> price;
        /// <summary>
        /// The finish price is scaled by the share of time left: with end_price 30, time 600 and
        /// 150 seconds passed, 30 × 450 / 600 = 22.5, cut to 22. A result of 0 while time remains
        /// becomes 1, and a time of 0 or below gives 0.
        /// </summary>
        public DbValue<int> end_price;
    }

    /// <summary>
    /// StaticDb holds this table and text itself rather than Data, so ReplicateTables cannot
    /// replace them.
    /// </summary>
    public class custom_item : DbRecord
    {
        public DbValue<int> id;
        public DbValue<string> name;
        /// <summary>Above 0 a hat, else a parachute.</summary>
        public DbValue<int> type;
        public DbValue<int> grade;
        public DbValue<int> parts_to_craft;
        public DbValue<int> price;
        public DbValue<int> is_hard_price;
    }

    public class text : DbRecord
    {
        public DbValue<string> key;
        /// <summary>
        /// The language columns are in the order of ELanguage's EN, RU and PL values.
        /// </summary>
        public DbValue<string> en;
        public DbValue<string> ru;
        public DbValue<string> pl;
    }

    /// <summary>
    /// A thing the account owns: a weapon (with a count and its upgrade levels), a vehicle or a
    /// custom item.
    /// </summary>
    public class item : DbRecord
    {
        /// <summary>
        /// WUElement compares this with the active upgrade's ItemId to tell whether this item is
        /// being upgraded.
        /// </summary>
        public DbValue<int> id;
        public DbValue<int> weapon_id;
        public DbValue<int> vehicle_id;
        public DbValue<int> custom_item_id;
        public DbValue<int> count;
        /// <summary>
        /// WeaponUpgradesInfo.Level reads these five levels: tower for eTOWER, gun for eCANNON, and
        /// armor, track and engine for their matching types.
        /// </summary>
        public DbValue<int> upgrade_tower;
        public DbValue<int> upgrade_gun;
        public DbValue<int> upgrade_armor;
        public DbValue<int> upgrade_track;
        public DbValue<int> upgrade_engine;
    }
}
