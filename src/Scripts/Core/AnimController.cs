/*
 * Forwards a mech's state to the Animator of the view behind an ItemView, using fixed parameter
 * names. Init only stores the ItemView, and every call looks the Animator up again through it, so
 * a view built or swapped later is picked up. Each call does nothing while the item view, its view
 * or its animator is null.
 */
using UnityEngine;

namespace Scripts.Core
{
    /// <summary>
    /// Passes a mech's state to the Animator of its view: the weapon it holds, its speed, ground
    /// contact, firing, reloading, death and flight, and each shot.
    /// </summary>
    public class AnimController
    {
        private LevelObjects.ItemView m_itemView;

        private Animator Animator
        {
            get
            {
                LevelObjects.TankView view = m_itemView != null ? m_itemView.View : null;
                return view != null ? view.m_animator : null;
            }
        }

        public void Init(LevelObjects.ItemView itemView)
        {
            m_itemView = itemView;
        }

        /// <summary>
        /// The item id goes in unchanged as WeaponType_int, so the animator's conditions must be
        /// written in item ids.
        /// </summary>
        public void SetItemId(int iItemId)
        {
            if (Animator != null)
                Animator.SetInteger("WeaponType_int", iItemId);
        }

        public void UpdateSpeed(float fSpeed)
        {
            if (Animator != null)
                Animator.SetFloat("Speed_f", fSpeed);
        }

        public void SetGrounded(bool bGrounded)
        {
            SetBool("Grounded", bGrounded);
        }

        public void SetFire(bool bFire)
        {
            SetBool("Shoot_b", bFire);
        }

        public void SetReload(bool bReload)
        {
            SetBool("Reload_b", bReload);
        }

        public void SetDead(bool bDead)
        {
            SetBool("Death_b", bDead);
        }

        public void SetFly(bool bFly)
        {
            SetBool("Fly_b", bFly);
        }

        /// <summary>
        /// The trigger stays set until a transition uses it, while the bools keep their value until
        /// they are set again.
        /// </summary>
        public void OnBulletSpawn()
        {
            if (Animator != null)
                Animator.SetTrigger("Shot_t");
        }

        /// <summary>
        /// The five bool setters share this method so each keeps the same null check.
        /// </summary>
        private void SetBool(string name, bool value)
        {
            if (Animator != null)
                Animator.SetBool(name, value);
        }
    }
}
