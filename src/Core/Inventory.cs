using System;
using MMO.Client.Unity;
using MMO.Common;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Core {
    /// <summary>
    /// A mech's weapons, indexed by slot (EWeaponSlotType); an empty slot is null.
    /// </summary>
    public class Inventory {
        public MMO.Client.Unity.Weapon.BaseWeapon[] WeaponsBySlots { get; set; }
    }
}
