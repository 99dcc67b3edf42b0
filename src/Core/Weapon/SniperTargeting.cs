/*
 * Targeting that builds up aim time while the weapon can attack, and allows auto-attack once that
 * time passes a delay. For the local owner it can also leave first-person view during cooldown and
 * return to it when the weapon is ready again.
 */
using UnityEngine;

namespace Core.Weapon {
    public class SniperTargeting : TargeringModule {
        public bool m_changeViewModeOnCooldown = false;
        public float m_delayTime = 2.0f;

        private float m_oldCheckWeaponTime;
        private float m_timeAccum;
        private bool m_inFpsModeOnFire = false;

        public override void Init(WeaponController weapon) {
            base.Init(weapon);
            m_oldCheckWeaponTime = Time.time;
            m_timeAccum = 0;
        }

        public override void OnUpdate() {
            if (!m_weapon.IsEquipped) {
                return;
            }

            // Samples every 0.1 s and adds a flat 0.1 per sample; any sample where CheckAttack
            // fails resets the build-up.
            if (Time.time - m_oldCheckWeaponTime > 0.1f) {
                m_oldCheckWeaponTime = Time.time;

                if (m_weapon.CheckAttack()) {
                    m_timeAccum += 0.1f;
                } else {
                    m_timeAccum = 0;
                }
            }

            // The flag records that this code left first-person, so it only restores a view it
            // changed itself.
            if (m_changeViewModeOnCooldown && m_weapon.Owner.Item.IsMine) {
                var player = m_weapon.Owner as LevelObjects.Player;

                if (!m_weapon.BaseWeapon.IsCanAttack() && !m_inFpsModeOnFire) {
                    if (player.Camera3d.FirstPersonMode) {
                        player.SetViewMode(false);
                        m_inFpsModeOnFire = true;
                    }
                } else if (m_weapon.BaseWeapon.IsCanAttack() && m_inFpsModeOnFire) {
                    player.SetViewMode(true);
                    m_inFpsModeOnFire = false;
                }
            }
        }

        /// <summary>
        /// With the default 2 s delay, about 20 passing samples are needed.
        /// </summary>
        public override bool IsCanAutoAttack() {
            return m_timeAccum > m_delayTime;
        }

        /// <summary>
        /// Can exceed 1 while waiting to shoot; OnShoot resets it.
        /// </summary>
        public override float GetProgress() {
            return m_timeAccum / m_delayTime;
        }

        public override LevelObjects.ForeignPlayer GetTarget() {
            return null;
        }

        public override void OnShoot() {
            m_timeAccum = 0;
        }

        public override bool IsInTargeting() {
            return true;
        }

        public override bool IsCanBeginFire() {
            return true;
        }
    }
}
