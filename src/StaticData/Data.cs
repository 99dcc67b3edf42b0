/*
 * Holds game tables as dictionaries keyed by a long id, collects all nine into one ReplicateTables
 * object, and turns that object into a JSON string.
 */
using System.Net.Cache;
using System.Collections.Generic;
using MMO.DbProxy;

namespace StaticData
{
    public partial class Data
    {
        /// <summary>
        /// Static, so a single value is shared by every Data instance.
        /// </summary>
        static           public string DATA_JSON;
        public  Dictionary<long, StaticData.box> box;
        public  Dictionary<long, StaticData.bullet> bullet;
        public  Dictionary<long, StaticData.bundles> bundles;
        public  Dictionary<long, StaticData.exp_info> exp_info;
        public  Dictionary<long, StaticData.interactor> interactor;
        public  Dictionary<long, StaticData.levelup> levelup;
        public  Dictionary<long, StaticData.vehicle> vehicle;
        public  Dictionary<long, StaticData.weapon> weapon;
        public  Dictionary<long, StaticData.weapon_upgrade> weapon_upgrade;
        /// <summary>
        /// Assigns the dictionary references themselves, so later changes to these tables show
        /// through the returned object.
        /// </summary>
        public ReplicateTables GetReplicationTables()
        {
            return new ReplicateTables
            {
                bullet = bullet,
                interactor = interactor,
                vehicle = vehicle,
                weapon = weapon,
                exp_info = exp_info,
                levelup = levelup,
                weapon_upgrade = weapon_upgrade,

                box = box,
                bundles = bundles
            };
        }
        /// <summary>
        /// Builds a new ReplicateTables on each call, so the JSON reflects the tables' current
        /// contents.
        /// </summary>
        public string GetReplicationTables2Json()
        {
            return JSON.Serialize(GetReplicationTables());
        }
    }
}
