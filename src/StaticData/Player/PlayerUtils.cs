using System.Collections.Generic;

namespace StaticData.Player
{
    public static class PlayerUtils
    {
        /// <summary>
        /// The level for an amount of xp: the highest level whose exp_info start it has reached,
        /// and 1 below every start.
        /// </summary>
        public static int Xp2Level(int xp)
        {
            int level = 1;
            foreach (KeyValuePair<long, exp_info> row in StaticDb.Instance.exp_info)
            {
                if (row.Value.exp.Value <= xp && row.Key > level)
                    level = (int)row.Key;
            }
            return level;
        }
    }
}
