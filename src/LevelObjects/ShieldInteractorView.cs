/*
 * Spawns the base effect, then moves a second transform onto the parent view's effect bone at zero
 * local offset. That transform is then no longer a child of this interactor, so OnDestroy destroys
 * it explicitly.
 */
using UnityEngine;

namespace LevelObjects
{
    public class ShieldInteractorView : InteractorView
    {
        public Transform m_effect2Bone;

        protected override void OnStart()
        {
            base.OnStart();
            
            if (m_effect2Bone != null)
            {
                ItemView itemView = transform.parent.GetComponent<ItemView>();
                m_effect2Bone.parent = itemView.View.m_effectBone;
                m_effect2Bone.localPosition = Vector3.zero;
            }
        }

        protected void OnDestroy()
        {
            if (m_effect2Bone != null)
            {
                Destroy(m_effect2Bone.gameObject);
            }
        }
    }
}
