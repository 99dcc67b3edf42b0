/*
 * Client-side copy of a player's mech, whose weapons live in an eight-slot inventory rebuilt from
 * server snapshots. NetGame calls the internal methods as inventory, active-weapon and
 * weapon-state events arrive, and each method raises its own event for views to follow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MMO.Client.Unity.Weapon;
using MMO.Common.NetData;
using MMO.Common.World.Rules;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A player's mech: its battle score and its weapons, one a slot (by EWeaponSlotType), one of
    /// them in hand.
    /// </summary>
    public class AvatarItem : Item
    {
        /// <summary>Slots of a mech: the values of EWeaponSlotType.</summary>
        public const int SLOTS_COUNT = 8;

        private readonly Core.Inventory m_inventory = new Core.Inventory();

        public event Action onChangeWeapon;
        public event Action<int> onChangeActiveWeapon;

        public AvatarItem(NetGame game, ItemReplicationSnapshot snapshot, Hashtable properties)
            : base(game, snapshot, properties)
        {
            // This runs before any handler can subscribe, so the first fill raises no event.
            ChangeInventory(snapshot.m_weapons, snapshot.m_activeWeaponId);
        }

        public Core.Inventory Inventory { get { return m_inventory; } }
        /// <summary>Weapon id of the weapon in hand, -1 for none.</summary>
        public int ActiveWeaponId { get; private set; }
        public int KillsStats { get { return (int)Property[Base.Property_ItemKills]; } }
        public int DeathStats { get { return (int)Property[Base.Property_ItemDeads]; } }

        internal void ChangeInventory(List<WeaponReplicationSnapshot> weapons, int activeWeaponId)
        {
            // The whole slot array is replaced each time: a slot no snapshot names becomes empty,
            // a later snapshot for the same slot wins, and a slot number outside 0 to 7 throws.
            BaseWeapon[] slots = new BaseWeapon[SLOTS_COUNT];
            foreach (WeaponReplicationSnapshot weapon in weapons)
                slots[weapon.m_slot] = new BaseWeapon(m_game, this, weapon);
            m_inventory.WeaponsBySlots = slots;
            ActiveWeaponId = activeWeaponId;
            // Raises onChangeWeapon only, not onChangeActiveWeapon, even though the weapon in hand
            // was also set.
            if (onChangeWeapon != null)
                onChangeWeapon();
        }

        internal void ChangeActiveWeapon(int weaponId)
        {
            ActiveWeaponId = weaponId;
            if (onChangeActiveWeapon != null)
                onChangeActiveWeapon(weaponId);
        }

        internal void ChangeWeaponState(WeaponReplicationSnapshot weapon)
        {
            BaseWeapon baseWeapon = m_inventory.WeaponsBySlots[weapon.m_slot];
            // A state for a slot that is empty or now holds another weapon id is ignored, so late
            // updates for a swapped-out weapon do nothing.
            if (baseWeapon != null && baseWeapon.Id == weapon.m_id)
                baseWeapon.Change(weapon);
        }
    }
}
