/*
 * When started, attaches a foot effect under each non-null foot bone of the parent item's view,
 * and destroys those effects when this object is destroyed. Movement settings are left untouched.
 */
using UnityEngine;
using System.Collections.Generic;
using MMO.Client.Unity;

namespace LevelObjects
{
    public class InteractorModuleMoveSpeed : InteractorView
    {
        public Transform m_footEffectPref;
        private List<Transform> m_effects = new List<Transform>();

        protected override void OnStart()
        {
            base.OnStart();

            ItemView itemView = transform.parent.GetComponent<ItemView>();

            foreach (Transform effectBone in itemView.View.m_footBones)
            {
                if (effectBone == null)
                    continue;

                // Passing false keeps the prefab's local offset relative to the bone.
                m_effects.Add(Instantiate(m_footEffectPref, effectBone, false));
            }
        }

        private void OnDestroy()
        {
            foreach (Transform effect in m_effects)
            {
                Destroy(effect.gameObject);
            }
        }
    }
}
