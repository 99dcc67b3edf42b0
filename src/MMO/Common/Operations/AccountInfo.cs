using System.Collections.Generic;

namespace MMO.Common.Operations
{
    /// <summary>
    /// What the account holds, as the server sends it after login and after each operation that
    /// changed it; the client takes it over whole.
    /// </summary>
    public class AccountInfo
    {
        public int m_xp;
        /// <summary>Gems, the hard currency.</summary>
        public int m_money;
        /// <summary>Gold, the soft currency.</summary>
        public int m_golds;
        public int m_vipSeconds;
        public List<StaticData.item> m_items = new List<StaticData.item>();
        /// <summary>The item id in each equipped slot, by EWeaponSlotType.</summary>
        public Dictionary<int, int> m_equip = new Dictionary<int, int>();
        public BoxSlotsInfo m_boxSlots = new BoxSlotsInfo();
        /// <summary>The one running weapon upgrade; null when none runs.</summary>
        public UpgradeInfo m_upgrade;
    }

    /// <summary>
    /// The four chest slots: the box id in each (-1 empty), which are ready to collect, and the
    /// one opening with its seconds left.
    /// </summary>
    public class BoxSlotsInfo
    {
        public const int SLOTS_COUNT = 4;

        public int[] m_boxes = { -1, -1, -1, -1 };
        public bool[] m_ready = new bool[SLOTS_COUNT];
        public int m_openingSlot = -1;
        public int m_sec2Open;
    }

    public class UpgradeInfo
    {
        public int m_itemId;
        public StaticData.Upgrades.EUpgradeType m_type;
        /// <summary>Seconds the upgrade had run when the server answered.</summary>
        public int m_passedSec;
    }

    /// <summary>
    /// The first-purchase bonus of each gem pack: x20 is spent by the first purchase, x15 by the
    /// second.
    /// </summary>
    public class SalesInfo
    {
        public bool small_x20;
        public bool small_x15;
        public bool medium_x20;
        public bool medium_x15;
        public bool big_x20;
        public bool big_x15;
        public bool big2_x20;
        public bool big2_x15;
        public bool ultra_x20;
        public bool ultra_x15;
    }

    /// <summary>
    /// A response that carries the account as the operation left it; Rc takes it over before the
    /// caller hears of the response.
    /// </summary>
    public class AccountResponse
    {
        public AccountInfo m_account;
    }
}
