/*
 * Drives the on-screen copy of another player's avatar from the events of its replicated item.
 * Attaching the item subscribes handlers. The SetProperty event then builds the name label,
 * creates the vehicle view, initializes movement and marks the object ready, and after that
 * applies state, weapons, hat, speed and damage multiplier. Each frame, Update feeds speed,
 * grounding, reload and fire into the animation controller, toggles footstep audio, equips or
 * unequips the active weapon from the requested move, and flags the label as enemy by comparing
 * teams with the local player. Weapon controllers sit in a fixed array indexed by inventory slot,
 * and they are rebuilt when the weapon set or the state changes.
 */
using MMO.Client.Unity;
using MMO.Common;
using MMO.Common.NetData;
using UI;
using UnityEngine;

namespace LevelObjects
{
    public class ForeignPlayer : ItemView
    {
        /// <summary>
        /// Footstep loop: it plays only while grounded with a speed magnitude above 1, and its
        /// pitch is 1.2 during a fast move and 1.0 otherwise.
        /// </summary>
        public Utils.SoundLooper m_moveSounds;
        /// <summary>
        /// Its integer value is passed to every Equipped call made from this class.
        /// </summary>
        public LayerMask m_weaponsRayMode;
        public Transform m_lableAnchore;
        /// <summary>
        /// Cloned in Item_SetProperty; the clone follows m_lableAnchore but is parented under the
        /// rules' label root, not under this object.
        /// </summary>
        public ObjectLable m_lablePref;
        /// <summary>
        /// Set at the end of the view setup in Item_SetProperty; UpdateHpView and Item_LookingTo do
        /// nothing until it is true.
        /// </summary>
        private bool m_bInited = false;

        private ObjectLable m_lable;
        /// <summary>
        /// Ticked by Update, FixedUpdate and LateUpdate, and fed by the moved, jump and looking-to
        /// handlers; MovementCtrl always returns this instance.
        /// </summary>
        private Core.ForeignMovement m_movement = new Core.ForeignMovement();
        /// <summary>
        /// Indexed by the same slot number as Inventory.WeaponsBySlots and Bullet.SlotId; a null
        /// entry means no controller exists for that slot.
        /// </summary>
        private Core.Weapon.WeaponController[] m_weaponControllers = new Core.Weapon.WeaponController[16];

        public AI.AiControll AiControll { get; private set; }

        public override Core.IMovementController MovementCtrl { get { return m_movement; } }
        public EItemStates State { get { return Item.State; } }

        /// <summary>
        /// Normally changed through SetActiveWeapon, which unequips the previous weapon before it
        /// equips the new one.
        /// </summary>
        public Core.Weapon.WeaponController ActiveWeapon { get; set; }

        public override Core.Weapon.WeaponController[] WeaponControllers { get { return m_weaponControllers; } }

        public void AnimateShoot(Bullet bullet)
        {
        }

        protected override void OnStart()
        {
            m_animController.Init(this);
        }

        protected override void OnEnd()
        {
            base.OnEnd();
        }

        private void LateUpdate()
        {
            // The vehicle view is created only in Item_SetProperty, so movement is not ticked
            // before the avatar has a body.
            if (m_view == null)
            {
                return;
            }

            m_movement.LateUpdate();
        }

        public void FixedUpdate()
        {
            if (MovementCtrl != null)
            {
                MovementCtrl.FixedUpdate();
            }
        }

        public void SetAiControll(AI.AiControll controll)
        {
            AiControll = controll;
        }

        public void Update()
        {
            // The three early returns skip movement, animation, sound and label work for an
            // inactive object, for one with no view yet, and for a frozen one.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }
  
            if (m_view == null)
            {
                return;
            }
            if (State == EItemStates.Freezed)
            {
                return;
            }
        

            m_movement.Update();

            if (ActiveWeapon != null)
            {
                m_animController.SetItemId(ActiveWeapon.AnimationItemId);
                // The reload animation plays only while reserve bullets remain; with
                // StorageBulletsCount at 0 it stays off even during a reload.
                m_animController.SetReload(ActiveWeapon.IsInReload && ActiveWeapon.BaseWeapon.StorageBulletsCount > 0);
                m_animController.SetFire(ActiveWeapon.IsInFire);
            }
         
            m_animController.UpdateSpeed(m_movement.CurrSpeed.magnitude);

            if (m_movement.IsGrounded)
            {
                if (m_movement.CurrSpeed.magnitude > 1.0f)
                {
                    m_moveSounds.StartLoop();
                }
                else
                {
                    m_moveSounds.StopLoop();
                }
            }
            else
            {
                m_moveSounds.StopLoop();
            }

            if (m_movement.IsGrounded)
            {
                m_animController.SetGrounded(true);
            }
            else
            {
                m_animController.SetGrounded(false);
            }

            {
				// An OldRequestMove above 0.7 counts as a fast move. For example, 0.8 sets item id
				// 0, unequips the weapon and raises the pitch, and this overrides the SetItemId
				// made earlier in the same frame.
				bool bIsFastMOve = false;
				if (MovementCtrl != null && MovementCtrl.OldRequestMove > 0.7f)
				{
					bIsFastMOve = true;
				}
                if (bIsFastMOve)
                {
                    m_animController.SetItemId(0);
                    if (ActiveWeapon != null && ActiveWeapon.IsEquipped)
                    {
                        ActiveWeapon.UnEquipped();
                    }
                    m_moveSounds.Audio.pitch = 1.2f;
                }
                else
                {
                    m_moveSounds.Audio.pitch = 1.0f;
                    if (ActiveWeapon != null)
                    {
                        m_animController.SetItemId(ActiveWeapon.AnimationItemId);
                    }

                    // Re-equips the weapon onto View.m_activeWeapon once the fast move ends,
                    // because the fast-move branch unequipped it.
                    if (ActiveWeapon != null && !ActiveWeapon.IsEquipped)
                    {
                        ActiveWeapon.Equipped(View.m_activeWeapon.transform, m_weaponsRayMode.value);
                    }
                }
            }

            if (null != m_lable)
            {
                // IsEnemy is true only when the local player's item exists and its team differs;
                // with no local player the label is treated as friendly.
                if (null != Core.Game.Instance.Rules.LocalPlayer && Core.Game.Instance.Rules.LocalPlayer.Item != null)
                {
                    if (Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
                    {
                        m_lable.IsEnemy = true;
                    }
                    else
                    {
                        m_lable.IsEnemy = false;
                    }
                }
                else
                {
                    m_lable.IsEnemy = false;
                }
            }
        }

        // client callbacks/////////////////////////////////////////////////////////////////

        protected override void OnAttachItem()
        {
            Item.Moved += Item_Moved;
            Item.LookingTo += Item_LookingTo;
            Item.StateChanged += Item_StateChanged;
            Item.Teleported += Item_Teleported;
            Item.SetProperty += Item_SetProperty;
            Item.VisibilityChanged += Item_VisibilityChanged;
            Item.PropertyChanged += Item_PropertyChanged;
            Item.OnShowEmoji += Item_OnShowEmoji;
            Item.onJump += Item_OnJump;
            ((MMO.Client.Unity.Items.AvatarItem)Item).onChangeWeapon += Item_ChangeWepon;
            ((MMO.Client.Unity.Items.AvatarItem)Item).onChangeActiveWeapon += Item_ChangeActiveWeapon;
            // Replays the state that was already replicated, passing it as the new state and the
            // current State as the old one. This path assumes Item is both an AvatarItem and a
            // ForeignItem.
            ItemReplicationSnapshot currState = (this.Item as MMO.Client.Unity.Items.ForeignItem).Replication;
            this.Item_StateChanged((EItemStates)currState.m_state, this.State);
        }

        /// <summary>
        /// The two weapon events hooked on the avatar item are removed here too.
        /// </summary>
        protected override void OnDetachItem()
        {
            // Undoes OnAttachItem one for one; ItemView.AttachTo calls it before the item
            // reference changes, including from OnDestroy.
            Item.Moved -= Item_Moved;
            Item.LookingTo -= Item_LookingTo;
            Item.StateChanged -= Item_StateChanged;
            Item.Teleported -= Item_Teleported;
            Item.SetProperty -= Item_SetProperty;
            Item.VisibilityChanged -= Item_VisibilityChanged;
            Item.PropertyChanged -= Item_PropertyChanged;
            Item.OnShowEmoji -= Item_OnShowEmoji;
            Item.onJump -= Item_OnJump;
            ((MMO.Client.Unity.Items.AvatarItem)Item).onChangeWeapon -= Item_ChangeWepon;
            ((MMO.Client.Unity.Items.AvatarItem)Item).onChangeActiveWeapon -= Item_ChangeActiveWeapon;
        }

        /// <summary>
        /// Only three names are handled and other properties are ignored. damage_mult is an integer
        /// percentage, so 150 becomes a DamageMult of 1.5; move_speed is copied as is.
        /// </summary>
        void Item_PropertyChanged(Item item, string strName, object value)
        {
            if (strName == "hp")
            {
                UpdateHpView();
            }
            else if (strName == "move_speed")
            {
                int? move = Item.Property["move_speed"] as int?;
                MoveSpeed = move.Value;
            }
            else if (strName == "damage_mult")
            {
                int? mult = Item.Property["damage_mult"] as int?;
                DamageMult = (float)mult.Value / 100.0f;
            }
        }

        //========================================================================================
        public override void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
        {
            // A negative slot is ignored. For any other slot, the slot's controller is notified if
            // one exists, and the bullet-spawn animation runs either way.
            if (bullet.SlotId < 0)
                return;
        
            if (m_weaponControllers[bullet.SlotId] != null)
            {
                m_weaponControllers[bullet.SlotId].OnCastBullet();
            }

            m_animController.OnBulletSpawn();
        }

        //========================================================================================

        void Item_ChangeWepon()
        {
            // Reconciles controllers with inventory slots: it creates a controller for a new
            // weapon, destroys it when the slot empties, refreshes it in place when the record id
            // matches, and replaces it when the id differs. ActiveWeapon is cleared first, so
            // SetActiveWeapon here does not unequip the old controller, and a negative
            // ActiveWeaponId leaves no active weapon.
            if (View == null)
                return;

            int activeWeaponId = (Item as MMO.Client.Unity.Items.AvatarItem).ActiveWeaponId;
            ActiveWeapon = null;
            MMO.Client.Unity.Items.ForeignItem item = Item as MMO.Client.Unity.Items.ForeignItem;
            MMO.Client.Unity.Weapon.BaseWeapon[] wps = item.Inventory.WeaponsBySlots;
            for (int i = 0; i < wps.Length; ++i)
            {
                if (m_weaponControllers[i] == null && wps[i] != null)
                {
                    // The prefab is picked by weapon Id from the factory, then parented to that
                    // slot's transform with zero local position and rotation.
                    m_weaponControllers[i] = GameObject.Instantiate(Factory.Instance.m_weapons[wps[i].Id]);
                    m_weaponControllers[i].Init(wps[i], View.GetWeaponSlot(i), this);
                    m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                    m_weaponControllers[i].transform.localPosition = Vector3.zero;
                    m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                    if (activeWeaponId >= 0 && m_weaponControllers[i].Id == activeWeaponId)
                    {
                        SetActiveWeapon(m_weaponControllers[i]);
                    }
                }
                else if (m_weaponControllers[i] != null)
                {
                    if (wps[i] == null)
                    {
                        GameObject.Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;
                    }
                    else if (m_weaponControllers[i].WeaponRecord.id.Value == wps[i].Record.id.Value)
                    {
                        m_weaponControllers[i].RefrashInstance(wps[i], View.GetWeaponSlot(i), this);
                        if (activeWeaponId >= 0 && m_weaponControllers[i].Id == activeWeaponId)
                        {
                            SetActiveWeapon(m_weaponControllers[i]);
                        }
                    }
                    else if (m_weaponControllers[i].WeaponRecord.id.Value != wps[i].Record.id.Value)
                    {
                        GameObject.Destroy(m_weaponControllers[i].gameObject);
                        m_weaponControllers[i] = null;

                        m_weaponControllers[i] = GameObject.Instantiate(Factory.Instance.m_weapons[wps[i].Id]);
                        m_weaponControllers[i].Init(wps[i], View.GetWeaponSlot(i), this);
                        m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                        m_weaponControllers[i].transform.localPosition = Vector3.zero;
                        m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                        if (activeWeaponId >= 0 && m_weaponControllers[i].Id == activeWeaponId)
                        {
                            SetActiveWeapon(m_weaponControllers[i]);
                        }
                    }
                }
            }
        }

        //========================================================================================
        void Item_OnShowEmoji(string emoji)
        {
            // Dropped when there is no local avatar or item, or before the label exists.
            if (NetGame.Instance.Avatar == null)
                return;

            if (Item == null)
            {
                return;
            }

            if (m_lable != null)
            {
                m_lable.OnShowEmoji(emoji);
            }
        }
        //========================================================================================

        void Item_VisibilityChanged(Item item, bool bIsVisible)
        {
            // Deactivating the whole GameObject stops its Update and other Unity callbacks until
            // it is shown again.
            this.gameObject.SetActive(bIsVisible);
        }

        //========================================================================================

        void Item_SetProperty(Item item)
        {
            // This setup runs in a fixed order. The label comes first, then the view, movement and
            // the ready flag. Item_ChangeWepon needs View, and UpdateHpView needs both the flag
            // and the label, so both run afterwards.
            m_lable = GameObject.Instantiate(m_lablePref);
            m_lable.Anchore = m_lableAnchore;
            m_lable.transform.SetParent(Core.Game.Instance.Rules.m_lablesRoot.transform, false);
            if (null != m_lable)
            {
                if (!item.IsServerAiUser)
                {
                    // Server AI users get an empty name on both label texts; everyone else gets
                    // the localized Name property.
                    m_lable.m_name.text = Core.Game.Instance.LocalizeString(item.Property[ItemPropertiesName.Name] as string);
                    m_lable.m_higthDistViewEnamyName.text = m_lable.m_name.text;
                }
                else
                {
                    m_lable.m_name.text = string.Empty;
                    m_lable.m_higthDistViewEnamyName.text = string.Empty;
                }
                m_lable.Level = StaticData.Player.PlayerUtils.Xp2Level(item.Xp);
            }
            int? vehicleId = Item.Property["vehicleId"] as int?;
            // vehicleId selects which vehicle view the factory builds under this transform; the
            // property must be present or Value throws.
            m_view = Factory.Instance.InstanceTankView(vehicleId.Value, transform);
            m_movement.Init(this, GetComponent<CharacterController>());
            m_bInited = true;

            MMO.Common.Mathv.Vec4 c0 = Item.Property["c0"] as MMO.Common.Mathv.Vec4;
            MMO.Common.Mathv.Vec4 c1 = Item.Property["c1"] as MMO.Common.Mathv.Vec4;
            // Re-applies the current state now that the view and label exist. Because the old
            // state passed equals the new one, the Death-to-Freezed weapon cleanup cannot run from
            // here.
            Item_StateChanged(State, State);
            Item_ChangeWepon();
            if (item.Property.ContainsKey("hatId"))
            {
                int? hatId = Item.Property["hatId"] as int?;
                m_view.SetHat(hatId.Value);
            }
            if (item.Property.ContainsKey("move_speed"))
            {
                int? move = Item.Property["move_speed"] as int?;
                MoveSpeed = move.Value;
            }
            if (item.Property.ContainsKey("damage_mult"))
            {
                int? mult = Item.Property["damage_mult"] as int?;
                DamageMult = (float)mult.Value / 100.0f;
            }
            UpdateHpView();
        }

        //========================================================================================

        void Item_Teleported(Item item)
        {
            // Lifts the avatar by 0.25 plus FlyHeigth; with FlyHeigth 2 it sits 2.25 above
            // item.Position. Only the yaw is taken from item.Rotation.
            transform.position = item.Position + new Vector3(0.0f, 0.25f + FlyHeigth, 0.0f);
            transform.rotation = Quaternion.Euler(0.0f, item.Rotation, 0.0f);
        }

        //========================================================================================

        void Item_Moved(Item item, ItemMoved moved)
        {
            // Moves that arrive before the vehicle view exists are dropped, not queued.
            if (m_view != null)
            {
                m_movement.OnItemMoved(moved);
            }
        }

        private void Item_OnJump()
        {
            m_movement.OnItemJump();
        }

        //========================================================================================

        private void Item_LookingTo(Item item, Vector3 point)
        {
            // Looks are ignored until setup has finished.
            if (!m_bInited)
            {
                return;
            }

            if (ActiveWeapon != null)
            {
                float lifeTime = StaticDb.Instance.bullet[ActiveWeapon.BaseWeapon.BulletId].life_time.Value;
                float speed = StaticDb.Instance.bullet[ActiveWeapon.BaseWeapon.BulletId].speed.Value;
           
                // The point is scaled by the bullet's life_time times its speed; for example, a
                // life of 2 and a speed of 50 multiply it by 100.
                ActiveWeapon.SetRayTargetPoint(point * (lifeTime * speed));
            }

            // AI control gets the first claim, and when RequestLoock returns true the movement
            // controller never sees the point.
            if ((AiControll != null) && AiControll.RequestLoock(point))
            {
                return;
            }

            m_movement.RequestLoock(point);
        }

        private void OnControllerColliderHit(ControllerColliderHit hit)
        {
            m_movement.OnControllerColliderHit(hit);
        }

        private void Item_ChangeActiveWeapon(int newWeaponId)
        {
            // Activates the first controller whose Id matches; with no match the current weapon
            // stays as it is.
            for(int i = 0; i < m_weaponControllers.Length; ++i)
            {
                if (m_weaponControllers[i] != null && m_weaponControllers[i].Id == newWeaponId)
                {
                    SetActiveWeapon(m_weaponControllers[i]);
                    break;
                }
            }
        }

        private void SetActiveWeapon(Core.Weapon.WeaponController newWeapon)
        {
            // Requires a non-null newWeapon and an existing View, because the weapon is equipped
            // onto View.m_activeWeapon.
            if (ActiveWeapon != null)
            {
                ActiveWeapon.UnEquipped();
            }
            ActiveWeapon = newWeapon;
            ActiveWeapon.Equipped(View.m_activeWeapon.transform, m_weaponsRayMode.value);
        }

        //========================================================================================

        private void Item_StateChanged(EItemStates newState, EItemStates oldState)
        {
            // A frozen avatar hides its label and view, disables every collider and stops
            // footsteps. When it was frozen straight after death, all weapon controllers are
            // destroyed so that activation rebuilds them.
            if (newState == EItemStates.Freezed)
            {
                if (m_lable != null)
                {
                    m_lable.gameObject.SetActive(false);
                    // The level is refreshed while the label is hidden, so it is current when the
                    // label is shown again.
                    m_lable.Level = StaticData.Player.PlayerUtils.Xp2Level(Item.Xp);
                }
                if (m_view != null)
                {
                    m_view.gameObject.SetActive(false);
                }

                Collider[] cols = GetComponents<Collider>();
                foreach (Collider col in cols)
                {
                    col.enabled = false;
                }

                if (oldState == EItemStates.Death)
                {
                    for (int i = 0; i < m_weaponControllers.Length; ++i)
                    {
                        if (m_weaponControllers[i] != null)
                        {
                            Destroy(m_weaponControllers[i].gameObject);
                        }
                        m_weaponControllers[i] = null;
                    }
                }
                m_moveSounds.StopLoop();
            }
            
            // Death effects apply only once a view exists: the label's death display, the dead
            // animation and OnDeath on each weapon.
            if (newState == EItemStates.Death)
            {
                if (m_view != null)
                {
                    if (m_lable != null)
                    {
                        m_lable.OnDeath();
                    }
                    m_animController.SetDead(true);
                    for (int i = 0; i < m_weaponControllers.Length; ++i)
                    {
                        if (m_weaponControllers[i] != null)
                        {
                            m_weaponControllers[i].OnDeath();
                        }
                    }
                }
            }

            // Activation reverses freeze and death: it shows the view, refreshes HP and weapons,
            // and re-enables colliders.
            if(newState == EItemStates.Activated)
            {
                if (m_view != null)
                {
                    if (m_lable != null)
                    {
                        m_lable.OnIdle();
                    }
                    m_animController.SetDead(false);
                    m_view.gameObject.SetActive(true);
                    UpdateHpView();
                    Item_ChangeWepon();

                    Collider[] cols = GetComponents<Collider>();
                    foreach (Collider col in cols)
                    {
                        col.enabled = true;
                    }

                    // The respawn shield effect is parented to the avatar so it follows it, and it
                    // is destroyed after 5 seconds.
                    Transform eff = Instantiate(Factory.Instance.m_respShieldEffect, transform.position, transform.rotation);
                    eff.parent = transform;
                    EntryPoint.AppEntry.DestroyGameObject(eff.gameObject, 5.0f);
                }
            }
        }

        //========================================================================================

        private void UpdateHpView()
        {
            if (!m_bInited)
            {
                return;
            }

            if (m_lable == null)
            {
                return;
            }

            // Shows hp as a fraction of hp.max; for example, 30 of 120 gives 0.25.
            int? hpMax = Item.Property["hp.max"] as int?;
            int? hp = Item.Property["hp"] as int?;

            m_lable.SetHpProgress((float)hp.Value / (float)hpMax.Value);
        }
    }
}
