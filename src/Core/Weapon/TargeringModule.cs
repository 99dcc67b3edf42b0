/*
 * Base targeting component for a weapon: Init stores the weapon controller, and the virtual
 * members give neutral defaults (no target, no progress, not ready to fire, no spawn point) for
 * subclasses to override.
 */
using LevelObjects;
using UnityEngine;

namespace Core.Weapon {
    public class TargeringModule : MonoBehaviour {
        public virtual bool UseTarget {
            get { return true; }
        }

        protected WeaponController m_weapon;

        /// <summary>
        /// Subclasses call this first, since their updates read m_weapon.
        /// </summary>
        public virtual void Init(WeaponController weapon)
        {
            m_weapon = weapon;
        }

        public virtual bool IsCanAutoAttack() {
            return false;
        }

        public virtual void OnUpdate() {
        }

        public virtual void OnShoot() {
            
        }

        public virtual float GetProgress() {
            return 0;
        }

        public virtual ForeignPlayer GetTarget() {
            return null;
        }

        public virtual bool IsInTargeting() {
            return false;
        }

        public virtual bool IsCanBeginFire() {
            return false;
        }

        public virtual Vector3? GetBulletSpawnPoint() {
            return null;
        }
    }
}
