/*
 * Targeting that uses no target, spawns the shot at the owner's own position and reports itself
 * always ready, so firing and auto-attack never wait.
 */
using UnityEngine;

namespace Core.Weapon {
    public class MinePlaceTargeting : TargeringModule {
        public override bool UseTarget {
            get { return false; }
        }

        public override void Init(WeaponController weapon) {
            base.Init(weapon);
        }

        /// <summary>
        /// The owner's current position, so the shot starts where the owner stands.
        /// </summary>
        public override Vector3? GetBulletSpawnPoint() {
            return m_weapon.Owner.transform.position;
        }
        
        public override void OnUpdate() {
        }

        public override bool IsCanAutoAttack() {
            return true;
        }

        public override float GetProgress() {
            return 1;
        }

        public override LevelObjects.ForeignPlayer GetTarget() {
            return null;
        }

        public override void OnShoot() {
        }

        public override bool IsInTargeting() {
            return true;
        }

        public override bool IsCanBeginFire() {
            return true;
        }
    }
}
