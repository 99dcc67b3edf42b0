/*
 * When started, attaches a foot effect under each non-null foot bone of the parent item's view. It
 * also turns on fly and parachute mode in the parent's movement and the fly animation. On destroy,
 * it turns all three off and removes the effects.
 */
using UnityEngine;
using System.Collections.Generic;
using MMO.Client.Unity;

namespace LevelObjects
{
    public class InteractorJump : InteractorView
    {
        public Transform m_footEffectPref;
        private List<Transform> m_effects = new List<Transform>();

        protected override void OnStart()
        {
            base.OnStart();

            // Requires a parent with an ItemView whose View already exists; OnDestroy looks the
            // ItemView up again instead of caching it.
            ItemView itemView = transform.parent.GetComponent<ItemView>();

            foreach (Transform effectBone in itemView.View.m_footBones)
            {
                if (effectBone == null)
                    continue;

                m_effects.Add(Instantiate(m_footEffectPref, effectBone, false));
            }

            itemView.MovementCtrl.FlyMode = true;
            itemView.MovementCtrl.SetParachuteMode(true);

            itemView.AnimController.SetFly(true);
        }

        private void OnDestroy()
        {
            ItemView itemView = transform.parent.GetComponent<ItemView>();

            itemView.MovementCtrl.FlyMode = false;
            itemView.MovementCtrl.SetParachuteMode(false);
            itemView.AnimController.SetFly(false);
            foreach (Transform effect in m_effects)
            {
                Destroy(effect.gameObject);
            }
        }
    }
}
