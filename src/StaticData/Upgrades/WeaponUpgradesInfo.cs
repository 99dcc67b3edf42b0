using MMO.DbProxy;

namespace StaticData.Upgrades
{
    /// <summary>
    /// A weapon's upgrades. Each upgrade type (its level kept in one of the item's upgrade
    /// columns) raises the EWeaponUpgradeType of the same number by the weapon_upgrade row of
    /// that level.
    /// </summary>
    public static class WeaponUpgradesInfo
    {
        /// <summary>
        /// Replaces the weapon and bullet records with copies whose stats carry the item's
        /// upgrades; the static tables stay as they are.
        /// </summary>
        public static void ApplyUpgrades(item weaponItem, ref weapon weaponRecord, ref bullet bulletRecord)
        {
            weapon w = (weapon)weaponRecord.Clone();
            bullet b = (bullet)bulletRecord.Clone();
            float damage = 1 + Gain(weaponItem, EWeaponUpgradeType.DAMAGE);
            b.power = b.power.Value * damage;
            b.power2 = b.power2.Value * damage;
            b.life_time = b.life_time.Value * (1 + Gain(weaponItem, EWeaponUpgradeType.RANGE));
            w.reload_time = w.reload_time.Value * (1 - Gain(weaponItem, EWeaponUpgradeType.RELOAD));
            w.bullets_count = (int)(w.bullets_count.Value * (1 + Gain(weaponItem, EWeaponUpgradeType.AMMO)));
            w.cooldown = w.cooldown.Value * (1 - Gain(weaponItem, EWeaponUpgradeType.FIRE_RATE));
            weaponRecord = w;
            bulletRecord = b;
        }

        /// <summary>
        /// Seconds the next level of this upgrade takes; 0 when there is none.
        /// </summary>
        public static int CalcTimeSeconds(item weaponItem, EUpgradeType type)
        {
            weapon_upgrade next = Row(type, Level(weaponItem, type) + 1);
            return next == null ? 0 : next.time.Value;
        }

        /// <summary>
        /// Gems to finish the next level now, passedSec into it: its end price scaled by the share
        /// of time left, at least 1 while time is left.
        /// </summary>
        public static int CalcEndPrice(item weaponItem, EUpgradeType type, int passedSec)
        {
            weapon_upgrade next = Row(type, Level(weaponItem, type) + 1);
            if (next == null || next.time.Value <= 0 || passedSec >= next.time.Value)
                return 0;
            int price = (int)(next.end_price.Value * (float)(next.time.Value - passedSec) / next.time.Value);
            return price > 0 ? price : 1;
        }

        /// <summary>
        /// The upgrade level of the item for a type.
        /// </summary>
        public static int Level(item weaponItem, EUpgradeType type)
        {
            switch (type)
            {
                case EUpgradeType.eTOWER: return weaponItem.upgrade_tower.Value;
                case EUpgradeType.eCANNON: return weaponItem.upgrade_gun.Value;
                case EUpgradeType.eARMOR: return weaponItem.upgrade_armor.Value;
                case EUpgradeType.eTRACK: return weaponItem.upgrade_track.Value;
                case EUpgradeType.eENGINE: return weaponItem.upgrade_engine.Value;
            }
            return 0;
        }

        private static float Gain(item weaponItem, EWeaponUpgradeType stat)
        {
            EUpgradeType type = (EUpgradeType)stat;
            weapon_upgrade row = Row(type, Level(weaponItem, type));
            return row == null ? 0 : row.value.Value / 100f;
        }

        private static weapon_upgrade Row(EUpgradeType type, int level)
        {
            foreach (weapon_upgrade row in StaticDb.Instance.weapon_upgrade.Values)
            {
                if (row.upgrade_type.Value == (int)type && row.level.Value == level)
                    return row;
            }
            return null;
        }
    }
}
