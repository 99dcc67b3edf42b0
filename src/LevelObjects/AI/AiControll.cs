/*
 * Base component for an AI unit. It takes the ForeignPlayer on its parent, registers itself there,
 * and marks the unit as locally controlled and owned when the local player's id equals the
 * AiOwnerId property. Subclasses hook OnStart and OnUpdate, which are called from Unity's Start
 * and Update.
 */
using UnityEngine;
using MMO.Common.Operations;
using MMO.Common;
using Core;

namespace LevelObjects.AI
{
    public class AiControll : MonoBehaviour
    {
        protected ForeignPlayer m_owner;
        public bool LocalControlled { get; private set; }
        /// <summary>
        /// The base returns false, meaning a look request is not taken.
        /// </summary>
        public virtual bool RequestLoock(Vector3 point)
        {
            return false;
        }
        void Start()
        {
            m_owner = transform.parent.GetComponent<ForeignPlayer>();
            m_owner.SetAiControll(this);
            int? ownerId = m_owner.Item.Property[MMO.Common.ItemPropertiesName.AiOwnerId] as int?;
            // The property must hold an int, since .Value on a null int? throws.
            if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item.Id == ownerId.Value)
            {
                LocalControlled = true;
                m_owner.Item.IsMine = true;
            }
            OnStart();

        }
        void Update()
        {
            OnUpdate();
        }

        protected virtual void OnStart()
        {

        }
        protected virtual void OnUpdate()
        {

        }

    }
}
