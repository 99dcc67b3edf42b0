namespace MMO.Common.NetData
{
    /// <summary>
    /// Damage a caster dealt, with the xp and gold it has earned in this battle so far.
    /// </summary>
    public class Sv2Cl_DamageInfo
    {
        public float damage;
        public float rewardXp;
        public float rewardGold;
    }
}
