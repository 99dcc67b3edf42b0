using System.Collections.Generic;
using System.IO;

namespace StaticData
{
    public partial class Data
    {
        /// <summary>
        /// Version of the static data this client holds; the server asks for a download when its
        /// own differs.
        /// </summary>
        public static int DATA_VERSION = 1;

        /// <summary>
        /// DATA_JSON is the shipped static data file, built into the game.
        /// </summary>
        static Data()
        {
            using (Stream stream = typeof(Data).Assembly.GetManifestResourceStream("static_data.json"))
            using (StreamReader reader = new StreamReader(stream))
                DATA_JSON = reader.ReadToEnd();
        }

        /// <summary>
        /// The tables a server sends to replace a client's, with their version.
        /// </summary>
        public class ReplicateTables
        {
            public int m_version;
            public Dictionary<long, StaticData.box> box;
            public Dictionary<long, StaticData.bullet> bullet;
            public Dictionary<long, StaticData.bundles> bundles;
            public Dictionary<long, StaticData.exp_info> exp_info;
            public Dictionary<long, StaticData.interactor> interactor;
            public Dictionary<long, StaticData.levelup> levelup;
            public Dictionary<long, StaticData.vehicle> vehicle;
            public Dictionary<long, StaticData.weapon> weapon;
            public Dictionary<long, StaticData.weapon_upgrade> weapon_upgrade;

            /// <summary>
            /// Puts each table sent into db in place of its own; a table not sent stays as it was.
            /// </summary>
            public void OwerrideDbTables(StaticDb db)
            {
                if (box != null) db.box = box;
                if (bullet != null) db.bullet = bullet;
                if (bundles != null) db.bundles = bundles;
                if (exp_info != null) db.exp_info = exp_info;
                if (interactor != null) db.interactor = interactor;
                if (levelup != null) db.levelup = levelup;
                if (vehicle != null) db.vehicle = vehicle;
                if (weapon != null) db.weapon = weapon;
                if (weapon_upgrade != null) db.weapon_upgrade = weapon_upgrade;
            }
        }
    }
}
