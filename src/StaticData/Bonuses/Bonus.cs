namespace StaticData.Bonuses
{
    /// <summary>
    /// A weapon pickup: the weapon and the spare bullets it comes with.
    /// </summary>
    public class Bonus
    {
        public weapon m_recordWeapon;
        public int m_bulletStorage;
    }
}
