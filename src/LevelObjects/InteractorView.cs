/*
 * Base for interactor visuals placed under an item: Start spawns the optional m_effect at this
 * object's position and rotation, then calls the virtual OnStart that subclasses extend.
 */
using UnityEngine;

namespace LevelObjects
{
    public class InteractorView : MonoBehaviour
    {
        public Transform m_effect;

        public int InteractorId { get; set; }
        /// <summary>
        /// ItemView.OnRemoveInteractor destroys each child whose InstanceId matches the removed
        /// instance.
        /// </summary>
        public int InstanceId { get; set; }

        private void Start()
        {
            if (m_effect != null)
            {
                Factory.Instance.SpawnEffect(m_effect, transform.position, transform.rotation, 3);
            }

            OnStart();
        }

        protected virtual void OnStart()
        {

        }
    }
}
