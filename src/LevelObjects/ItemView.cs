/*
 * Binds a networked item to a Unity object. AttachTo detaches the old item by unsubscribing
 * interactor events, running the OnDetachItem hook and invoking onDetachItem. It then attaches the
 * new item by assigning it, running the OnAttachItem hook, invoking onAttachItem and subscribing.
 * Interactor events add a child interactor object through the factory, or remove the children that
 * match. Unity's Start, collision and destroy messages forward to virtual hooks; OnDestroy runs
 * OnEnd and then detaches.
 */
using System;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Common.NetData;
using Core;
using Core.Weapon;
using MMO.Common;
using UnityEngine;
using Scripts.Core;

namespace LevelObjects
{
    public class ItemView : MMO.Client.Unity.Items.ItemView
    {
        /// <summary>
        /// Null until a subclass creates it; subclasses test it before touching visuals.
        /// </summary>
        protected TankView m_view;

        protected AnimController m_animController = new AnimController();

        public System.Action onAttachItem;
        public System.Action onDetachItem;

        /// <summary>
        /// The base defaults are no destroy delay, no movement controller and no weapon
        /// controllers; subclasses override them.
        /// </summary>
        public virtual float DestroyDelay { get { return 0.0f; } }
        public virtual AnimController AnimController { get { return m_animController; } }
        public virtual IMovementController MovementCtrl { get { return null; } }
        public virtual WeaponController[] WeaponControllers { get { return null; } }

        public float FlyHeigth { get; set; }
        /// <summary>
        /// Defaults to 0 until a subclass assigns it.
        /// </summary>
        public float DamageMult { get; set; }
        public float MoveSpeed { get; protected set; }

        public TankView View { get { return m_view; } }
        
        private void Start()
        {
            OnStart();
        }

        private void OnDestroy()
        {
            OnEnd();
            AttachTo(null);
        }

        private void OnCollisionEnter(Collision col)
        {
            OnCollision(col);
        }

        /// <summary>
        /// Passing null only detaches. The old item is always detached first, so its handlers never
        /// stay subscribed alongside the new ones.
        /// </summary>
        public void AttachTo(MMO.Client.Unity.Item item)
        {
            // detach current
            if (this.Item != null)
            {
                this.Item.AddInteractor -= OnAddInteractor;
                this.Item.RemoveInteractor -= OnRemoveInteractor;

                OnDetachItem();
                if (onDetachItem != null)
                {
                    onDetachItem();
                }
            }

            if (item != null)
            {
                // Assigned before OnAttachItem, so the hook and the callback can already read
                // Item.
                this.Item = item;

                OnAttachItem();
                if (onAttachItem != null)
                {
                    onAttachItem();
                }

                // add new
                this.Item.AddInteractor += OnAddInteractor;
                this.Item.RemoveInteractor += OnRemoveInteractor;
            }
            else
            {
                this.Item = null;
            }
        }

        //////////////////////////////

        public virtual void SetParachuteMode(bool enable)
        {
            // The base MovementCtrl is null, so this needs a subclass that supplies a controller.
            MovementCtrl.SetParachuteMode(enable);
        }

        public virtual void HideFromRadar(bool bHide)
        {

        }

        public virtual void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
        {

        }

        protected virtual void OnAddInteractor(Item item, int interactorId, int iInstanceId)
        {
            Factory.Instance.InstanceInteractor(interactorId, iInstanceId, transform);
        }

        protected virtual void OnRemoveInteractor(Item item, int iInstanceId)
        {
            // Checks every direct child and removes each match, not only the first.
            int children = transform.childCount;
            for (int i = 0; i < children; ++i)
            {
                InteractorView interactorView = transform.GetChild(i).GetComponent<InteractorView>();
                if(interactorView != null)
                {
                    if(interactorView.InstanceId == iInstanceId)
                    {
                        EntryPoint.AppEntry.DestroyGameObject(interactorView.gameObject, 0);
                    }
                }
            }
        }

        //////////////////////////////

        protected virtual void OnAttachItem()
        {
            // DoNothing
        }

        protected virtual void OnDetachItem()
        {
            // DoNothing
        }

        protected virtual void OnCollision(Collision col)
        {
            // DoNothing
        }

        protected virtual void OnStart()
        {
            // DoNothing
        }

        protected virtual void OnUpdate()
        {
            // DoNothing
        }

        protected virtual void OnEnd()
        {
            // DoNothing
        }

        //////////////////////////////
    }
}
