namespace MMO.Common.Operations
{
    /// <summary>
    /// Equips an owned weapon item in a slot: the EWeaponSlotType named, or when empty the slot
    /// type of the weapon.
    /// </summary>
    public class Cl2Rc_TryChangeEquipSlot
    {
        public class Request
        {
            public string m_slot;
            public int m_itemId;
        }

        public class Response : AccountResponse
        {
            public bool m_success;
        }
    }
}
