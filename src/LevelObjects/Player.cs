/*
 * Drives the local player's avatar from its network item. OnAttachItem subscribes to the item's
 * events, and property updates rebuild the tank view, the speed, the damage multiplier, the hat
 * and the weapon controllers. m_weaponControllers holds one controller per inventory slot, and
 * ActiveWeapon is the one among them that aims and fires. Each frame Update reads the joystick
 * channels and keyboard axes, then feeds PlayerMovement and the camera, and UpdateSprint and
 * UpdateFire then handle the weapon. Nothing runs in Update until a "vehicleId" property has made
 * ChangeView create the view, the movement controller and the camera.
 */
using Core;
using Core.Weapon;
using MMO.Client.Unity;
using MMO.Client.Unity.Items;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Weapon;
using MMO.Common;
using MMO.Common.NetData;
using StaticData;
using System;
using System.Collections.Generic;
using UnityEngine;
namespace LevelObjects
{
/// <summary>
/// Кастуемый объект игрока.
/// </summary>
public class Player : ItemView {
	/// <summary>
	/// Local position of the tank view just created, captured in ChangeView.
	/// </summary>
	private Vector3 m_viewOffset;
	/// <summary>
	/// Ray указателя выбора оружий.
	/// </summary>
	public LayerMask m_cameraCullMode;
	/// <summary>
	/// Ray прицела оружий.
	/// </summary>
	public LayerMask m_weaponsRayMode;
	/// <summary>
	/// Copied from GameSettings in OnStart and refreshed through onChangeAutoAttack; when false,
	/// UpdateFire fires only while the attack channel is pressed.
	/// </summary>
	private bool m_autoAttackEnable = true;
	/// <summary>
	/// Контроллеры каждого оружия.
	/// </summary>
	private WeaponController[] m_weaponControllers = new WeaponController[16];
	/// <summary>
	/// Контроллер движения.
	/// </summary>
	private PlayerMovement m_movement = new PlayerMovement();
	/// <summary>
	/// Контроллер движения.
	/// </summary>
	public override Core.IMovementController MovementCtrl { get { return m_movement; } }
	/// <summary>
	/// Камера для игрока.
	/// </summary>
	private Build3D.Camera3d m_camera;
	/// <summary>
	/// Установка камеры.
	/// </summary>
	public Build3D.Camera3d Camera3d { get { return m_camera; } }

	/// <summary>
	/// Pickup weapons whose area the player is inside; null until OnStart, so enter and exit calls
	/// before that are ignored.
	/// </summary>
	public List<Weapon> ActivePickUpBonuses { get; set; }
	/// <summary>
	/// Активное оружие.
	/// </summary>
	public WeaponController ActiveWeapon { get; set; }

	/// <summary>
	/// Set by SetActiveWeapon to the weapon it replaced.
	/// </summary>
	public WeaponController PrewActiveWeapon { get; set; }

	/// <summary>
	/// Static, so it is shared by every Player; ChangeView sets it to the first entry of
	/// Camera.allCameras, and all aiming uses it.
	/// </summary>
	public  static  Camera ActiveCamera { get; set; }

	/// <summary>
	/// Current hp divided by hp.max, for example 30 of 120 gives 0.25.
	/// </summary>
	public float HpProgress { get; private set; }

	private Vector3 m_vOldRequestView;

	private Vector3 m_vCannonStartLocalPos;

    public Utils.SoundLooper m_moveSounds;
    public  Utils.SoundLooper m_painSounds;
    public Utils.SoundLooper m_jumpSounds;
    public Utils.SoundLooper m_reloadSounds;
    /// <summary>
    /// Time of the last pain sound, used to allow at most one every 1.5 seconds.
    /// </summary>
    private float m_oldPainSountTime;
    /// <summary>
    /// Time of the last failed CheckAttack, used to throttle rechecks to one every 0.1 seconds.
    /// </summary>
    private float m_oldCheckWeaponTime;
    /// <summary>
    /// Reads the Camera3d component on this object rather than m_camera, and returns false when
    /// none is attached.
    /// </summary>
    public bool FPSCamMode
    {
        get
        {

            Build3D.Camera3d cam = GetComponent<Build3D.Camera3d>();
            if(cam == null)
            {
                return false;
            }
            return cam.FirstPersonMode;
        }
    }

    public override WeaponController[] WeaponControllers
    {
        get { return m_weaponControllers; }
    }

  
    public EItemStates State { get { return Item.State; } }

    /// <summary>
    /// The animation controller is initialised before base.OnStart runs.
    /// </summary>
    protected override void OnStart()
	{
        m_autoAttackEnable = GameSettings.AutoAttackEnable;
		ActivePickUpBonuses = new List<Weapon>();
		m_animController.Init(this);
		base.OnStart();
	}

	/// <summary>
	/// Item is cast to AvatarItem, so the attached item must be one; OnDetachItem removes exactly
	/// this set of handlers.
	/// </summary>
	protected override void   OnAttachItem()
	{
		Item.Moved += Item_Moved;
		Item.StateChanged += Item_StateChanged;
		Item.Teleported += Item_Teleported;
		Item.PropertyChanged += Item_PropertyChanged;
		Item.SetProperty += Item_SetProperty;
        Item.OnShowEmoji += Item_OnShowEmoji;
		Item.onItemSynchPos += Item_OnItemSynchPos;
		((AvatarItem)Item).onChangeWeapon += Item_ChangeWepon;
        GameSettings.onChangeAutoAttack += OnChangeAutoAttack;
        // The rules are told about the player only after every handler is in place.
        Game.Instance.Rules.OnCreatePlayer(this);
	}


    private void OnChangeAutoAttack()
    {
        m_autoAttackEnable = GameSettings.AutoAttackEnable;
    }

	void Item_OnItemSynchPos(ItemSynchPos obj)
	{
		
	}

	protected override void OnDetachItem()
	{
		Item.Moved -= Item_Moved;
		Item.StateChanged -= Item_StateChanged;
		Item.Teleported -= Item_Teleported;
		Item.PropertyChanged -= Item_PropertyChanged;
		Item.SetProperty -= Item_SetProperty;
        Item.OnShowEmoji -= Item_OnShowEmoji;
        GameSettings.onChangeAutoAttack -= OnChangeAutoAttack;
		Item.onItemSynchPos -= Item_OnItemSynchPos;

		((AvatarItem)Item).onChangeWeapon -= Item_ChangeWepon;
	}

    void Item_OnShowEmoji(string emoji)
    {

    }

	/// <summary>
	/// Dispatches on the property name. Values are unboxed with "as int?" and then cast, so a value
	/// of another type makes the cast throw, except for "team", which logs instead.
	/// </summary>
	void Item_PropertyChanged(MMO.Client.Unity.Item item, string name, object value)
	{
        if (name == "vehicleId")
        {

            // A new vehicle replaces the whole tank view and its weapons.
            int iVihicleId = (int)(value as int?);
            ChangeView(iVihicleId);

            var rVihicle = StaticDb.Instance.vehicle[iVihicleId];
            // Vehicle speed 0–100 maps linearly to 1–8 and is then truncated; speed 50 gives 1 + 7
            // × 0.5 = 4.5, which becomes 4.
            MoveSpeed = (int)Lerp(1, 8, rVihicle.speed.Value / 100f);
            // The hat is reapplied because ChangeView has just replaced the view that wore it.
            if (Item.Property.ContainsKey("hatId"))
            {
                if (m_view != null)
                {
                    int iHatId = (int)(Item.Property["hatId"] as int?);
                    m_view.SetHat(iHatId);
                }
            }
        }
        else if (name == "team")
        {
            var team = value as Int32?;

            if (team.HasValue)
                OnChangeTeam(team.Value);
            else
                Debug.LogError("Invalid type");
        }
        else if (name == "hp")
        {
            UpdateHpView();
        }
        else if (name == "move_speed")
        {
            // Overrides the speed derived from the vehicle.
            MoveSpeed = (int)(Item.Property["move_speed"] as int?);
        }
        else if (name == "damage_mult")
        {
            int iDamageMult = (int)(Item.Property["damage_mult"] as int?);
            // Given in percent: 150 becomes 1.5.
            DamageMult = ((float)(iDamageMult)) / 100;
        }
        else if (name == "hatId")
        {
            if (m_view != null)
            {
                int iHatId = (int)(Item.Property["hatId"] as int?);
                m_view.SetHat(iHatId);
            }
        }
	}

    /// <summary>
    /// Not clamped, so a progress above 1 gives a value beyond fMax.
    /// </summary>
    static float Lerp(float fMin,float fMax,float fProgress)
    {
        return fMin + (fMax - fMin)* fProgress;
    }

	/// <summary>
	/// Applies a full property set at once. The vehicle goes first, so a "move_speed" present in
	/// the same set wins over the vehicle-derived speed.
	/// </summary>
	void Item_SetProperty(MMO.Client.Unity.Item item)
	{
		if (item.Property.ContainsKey("vehicleId"))
		{
			int iVihicleId = (int)(Item.Property["vehicleId"] as int?);
			ChangeView(iVihicleId);

            var rVihicle = StaticDb.Instance.vehicle[iVihicleId];
            MoveSpeed =(int)Lerp(1,8,rVihicle.speed.Value/100f);


            if (Item.Property.ContainsKey("hatId"))
            {
                if (m_view != null)
                {
                    int iHatId = (int)(Item.Property["hatId"] as int?);
                    m_view.SetHat(iHatId);
                }
            }
		}
		if (item.Property.ContainsKey("team"))
		{
			// Reuses the change handler so that team changes take a single path.
			Item_PropertyChanged(item, "team", item.Property["team"]);
		}
        if (item.Property.ContainsKey("move_speed"))
        {
            MoveSpeed = (int)(Item.Property["move_speed"] as int?);
        }
        if (item.Property.ContainsKey("damage_mult"))
        {
            int iDamageMult = (int)(Item.Property["damage_mult"] as int?);
            DamageMult = ((float)(iDamageMult )) / 100;
        }
        // Returns quietly unless both "hp" and "hp.max" are present.
        UpdateHpView();
	}

	/// <summary>
	/// Old weapon controllers are destroyed together with the old view because they are parented to
	/// its weapon slots.
	/// </summary>
	private void ChangeView(int iId)
	{
        if( m_view!=null)
        {
            GameObject.Destroy(m_view.gameObject);
            for (int f = 0; f < m_weaponControllers.Length; f++)
            {
                if (m_weaponControllers[f] != null)
                {
                    GameObject.Destroy(m_weaponControllers[f].gameObject);
                }
                // Every entry is cleared so that the rebuild below creates fresh controllers on
                // the new view's slots.
                m_weaponControllers[f] = null;
            }
        }
        m_view = Factory.Instance.InstanceTankView(iId, transform);
        
		m_view.gameObject.layer = 11;
        
		foreach (Collider col in m_view.GetComponentsInChildren<Collider>())
		{
			col.enabled = false;
		}// прячем коллайдеры танка.
        
		// Later calls to ChangeView run the same sequence again, rebuilding weapons and
		// reinitialising movement.
		m_viewOffset = m_view.transform.localPosition;
		// With every entry null, each occupied inventory slot gets a new controller.
		Item_ChangeWepon();
		// задание состояния айтема
		Item_StateChanged(State, State);
        
        // Movement is reinitialised against this object's CharacterController for every new view.
        m_movement.Init(this, GetComponent<CharacterController>());

		ActiveCamera = Camera.allCameras[0];
		// The camera component is added only once; later vehicle changes keep the existing one.
		if (gameObject.GetComponent<Build3D.Camera3d>() == null)
		{
			m_camera = gameObject.AddComponent<Build3D.Camera3d>();
			m_camera.Player = this;
			m_camera.Init();
		}

	}
    /// <summary>
    /// Телепорт.
    /// </summary>
	void Item_Teleported(MMO.Client.Unity.Item item)
	{
        // Snaps position and yaw to the item; RequestLoock aligns the movement's view direction
        // with the new facing, and the camera is notified of the jump.
        Debug.Log(item.Rotation);
		transform.position = item.Position;
		transform.rotation = Quaternion.Euler(0, item.Rotation, 0);
		m_movement.RequestLoock(transform.forward);
		if (Camera3d != null)
		{
			Camera3d.OnPlayerTeleport();
		}
	}

    /// <summary>
    /// Добавляет объект оружия.
    /// </summary>
	void Item_ChangeWepon()
	{
		// Brings the controllers in line with the inventory slots; it does nothing until a view
		// exists.
		if (View == null)
		{
			return;
		}
		// The id of the active weapon is remembered so it can be reselected after the rebuild; -1
		// means there was none.
		int iId = -1;
		if (ActiveWeapon != null)
		{
			iId = ActiveWeapon.Id;
		}
		// Cleared so that the reselection below neither unequips the old controller nor records it
		// as the previous weapon.
		ActiveWeapon = null;

		BaseWeapon[] weapons = (Item as MyItem).Inventory.WeaponsBySlots;
		for (int i = 0; i < weapons.Length; i++)
		{
			// A weapon in a slot without a controller: instantiate its prefab by weapon Id, attach
			// it to the view's slot and play the pickup effect.
			if (m_weaponControllers[i] == null && weapons[i] != null)
			{
				m_weaponControllers[i] = Instantiate(Factory.Instance.m_weapons[weapons[i].Id]);
				m_weaponControllers[i].Init(weapons[i], View.GetWeaponSlot(i), this);
				m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
				m_weaponControllers[i].transform.localPosition = Vector3.zero;
				m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                m_weaponControllers[i].PlayPickupEffect();
			}
			else if (m_weaponControllers[i] != null)
			{
				// The slot was emptied, so its controller is destroyed.
				if (weapons[i] == null)
				{
					Destroy(m_weaponControllers[i].gameObject);
					m_weaponControllers[i] = null;
					continue;
				}
				// Same weapon record: refreshed in place instead of being recreated.
				if (m_weaponControllers[i].WeaponRecord.id.Value == weapons[i].Record.id.Value)
				{
					m_weaponControllers[i].RefrashInstance(weapons[i], View.GetWeaponSlot(i), this);
					if (iId >= 0 && m_weaponControllers[i].Id == iId)
					{
						SetActiveWeapon(m_weaponControllers[i]);
					}
				}
				else if(m_weaponControllers[i].WeaponRecord.id.Value!=weapons[i].Record.id.Value)
                {
                    // A different record: the old controller is replaced by one built from the new
                    // weapon.
                    int iOldWeaponId = m_weaponControllers[i].WeaponRecord.id.Value;
                    Destroy(m_weaponControllers[i].gameObject);
                    m_weaponControllers[i] = null;
                    m_weaponControllers[i] = Instantiate(Factory.Instance.m_weapons[weapons[i].Id]);
                    m_weaponControllers[i].Init(weapons[i], View.GetWeaponSlot(i), this);
                    m_weaponControllers[i].transform.parent = View.GetWeaponSlot(i).transform;
                    m_weaponControllers[i].transform.localPosition = Vector3.zero;
                    m_weaponControllers[i].transform.localRotation = Quaternion.identity;
                    if (m_weaponControllers[i].WeaponRecord.id.Value!= iOldWeaponId)
                    {
                        m_weaponControllers[i].PlayPickupEffect();
                    }
                    // A kept or replaced controller becomes active again only if it keeps the id
                    // the old active weapon had.
                    if (iId >= 0 &&m_weaponControllers[i].Id== iId)
                    {
                        SetActiveWeapon(m_weaponControllers[i]);
                    }
                        
                }
			}
		}
		// Falls back to slot 0; if that slot is empty, SetActiveWeapon ignores the null and no
		// weapon is active.
		if (ActiveWeapon == null)
		{
			SetActiveWeapon(m_weaponControllers[0]);
		}
	}
    /// <summary>
    ///  Эвент выстрела пушки.
    /// </summary>
    /// <param name="bullet"></param>
    public override void OnCastBullet(MMO.Client.Unity.Items.Bullet bullet)
    {
        // A negative slot id skips both the weapon and the animation.
        if(bullet.SlotId<0)
        {
            return;
        }
        if (m_weaponControllers[bullet.SlotId] != null)
        {
            m_weaponControllers[bullet.SlotId].OnCastBullet();
        }
        // Plays for any non-negative slot, even one without a controller.
        m_animController.OnBulletSpawn();
    }
	void Item_Moved(MMO.Client.Unity.Item item, ItemMoved moved)
	{
	}
	private void OnChangeTeam(int iTeam)
	{
        Game.Instance.Rules.OnCangePlayerTeam(this, iTeam);
	}

	/// <summary>
	/// Also called by ChangeView with equal states to reapply the current state to a new view.
	/// Delete hides and disables; Death destroys weapons; Normal respawns.
	/// </summary>
	void Item_StateChanged(EItemStates newState, EItemStates oldState)
	{
		if (newState == EItemStates.Delete)
		{
			m_animController.SetDead(false);
			m_view.gameObject.SetActive(false);
			Collider[] colliders = GetComponents<Collider>();
			foreach (Collider col in colliders)
			{
				col.enabled = false;
			}
			// On Death the weapons are already destroyed, so this loop only clears entries there.
			if (oldState == EItemStates.Death)
			{
				for (int f = 0; f < m_weaponControllers.Length; f++)
				{
					if (m_weaponControllers[f] != null)
					{
						GameObject.Destroy(m_weaponControllers[f].gameObject);
					}
					m_weaponControllers[f] = null;
				}
			}
            m_moveSounds.StopLoop();

		}
		if (newState == EItemStates.Death)
		{
			m_animController.SetDead(true);
            Game.Instance.OnDeathLocalPlayer();
			for (int f = 0; f < m_weaponControllers.Length; f++)
			{
				if (m_weaponControllers[f] != null)
				{
                    // Each controller gets OnDeath before it is destroyed.
                    m_weaponControllers[f].OnDeath();
                    GameObject.Destroy(m_weaponControllers[f].gameObject);
				}
				m_weaponControllers[f] = null;
			}
			// A fresh empty array, so the next rebuild starts from nothing.
			m_weaponControllers = new WeaponController[16];
            
            m_moveSounds.StopLoop();
		}
		if (newState == EItemStates.Normal)
		{
			m_animController.SetDead(false);
			m_view.gameObject.SetActive(true);
			transform.position = Item.Position;
			Collider[] colliders = GetComponents<Collider>();
			foreach (Collider col in colliders)
			{
				col.enabled = true;
			}
		
			// Respawn shield effect, attached to the player and destroyed after 5 seconds.
			var shield = GameObject.Instantiate(Factory.Instance.m_respShieldEffect, transform.position, transform.rotation);
			shield.parent = transform;
			EntryPoint.AppEntry.DestroyGameObject(shield.gameObject, 5);
			// Rebuilds the weapons from the inventory after respawn.
			Item_ChangeWepon();
		}
	}
    /// <summary>
    /// Обновляет отметку HP на экране.
    /// </summary>
	private void UpdateHpView()
	{
		if (!Item.Property.ContainsKey("hp.max") ||
			!Item.Property.ContainsKey("hp"))
		{
			return;
		}
		float fOldValue = HpProgress;
		int? iMax = Item.Property["hp.max"] as int?;
		int? iCur = Item.Property["hp"] as int?;
        // With hp 45 and hp.max 60, the result is 0.75.
        HpProgress = iCur.Value / (float)iMax.Value;
        // The pain sound plays only when hp drops and at least 1.5 seconds have passed: drops at
        // t=10 and t=11.6 play, a drop at t=11 does not.
        if (Time.time -m_oldPainSountTime>1.5f &&  fOldValue > HpProgress   )
        {
            m_oldPainSountTime = Time.time;
            m_painSounds.PlayOnce(true, 0f);
        }
	}
    /// <summary>
    /// Обработка столкновенией объекта с препятствием.
    /// </summary>
    /// <param name="hit"></param>
	private void OnControllerColliderHit(ControllerColliderHit hit)
	{
		m_movement.OnControllerColliderHit(hit);
	}

	public void OnEnterToPickUpArea(Weapon weapon)
	{
		if (ActivePickUpBonuses != null)
		{
			ActivePickUpBonuses.Add(weapon);
		}
	}

	public void OnExitFromPickUpArea(Weapon weapon)
	{
		if (ActivePickUpBonuses != null)
		{
			ActivePickUpBonuses.Remove(weapon);
		}
	}
    /// <summary>
    /// апдейт.
    /// </summary>
	void LateUpdate()
	{
		// Movement is not late-updated while dead or deleted.
		if (State == EItemStates.Death)
		{
			return;
		}
		else if (State == EItemStates.Delete)
		{
			return;
		}
		m_movement.LateUpdate();
	}
    /// <summary>
    /// Устанавливает активное окружие.
    /// </summary>
    /// <param name="newWeapon"> Новое оружие</param>
	public void SetActiveWeapon(WeaponController newWeapon)
	{

		// A null weapon is ignored, keeping the current one.
		if (newWeapon == null)
		{
			return;
		}
		// The outgoing weapon is unequipped and kept as PrewActiveWeapon.
		if (ActiveWeapon != null)
		{
			ActiveWeapon.UnEquipped();
			PrewActiveWeapon = ActiveWeapon;
		}
		ActiveWeapon = newWeapon;
		// The weapon is equipped at the view's active weapon point with the weapon ray mask, the
		// server is told the new id, and listeners are notified.
		ActiveWeapon.Equipped(View.m_activeWeapon.transform, m_weaponsRayMode.value);
		Cl2Sv_ChangeActiveWeapon.SendRequest(NetGame.Instance, newWeapon.Id, null);
		if (onChangeActiveWeapon != null)
		{
			onChangeActiveWeapon();
		}
	}

	public System.Action onChangeActiveWeapon;


	/// <summary>
	/// Toggles first person; returns true when first person is now on.
	/// </summary>
	public bool OnChangeViewMode()
	{
		m_camera.FirstPersonMode = !m_camera.FirstPersonMode;
        return SetViewMode(m_camera.FirstPersonMode);
	}

    /// <summary>
    /// Returns true for first person. Weapons with reticle zoom above 1 get sniper mode, listeners
    /// are notified, and the body is hidden in first person.
    /// </summary>
    public bool SetViewMode(bool fpsMode)
    {
        m_camera.FirstPersonMode = fpsMode;
        // Weapons with reticle zoom above 1 switch to sniper mode in first person.
        if(fpsMode && ActiveWeapon != null && ActiveWeapon.WeaponRecord.reticle_zoom.Value>1)
        {
            m_camera.SetSniperMode(true);
        }
        else
            m_camera.SetSniperMode(false);
        if (onChangeActiveWeapon != null)
        {
            onChangeActiveWeapon();
        }

        if (fpsMode)
        {
            m_view.HideBody(true);
            return true;
        }
        m_view.HideBody(false);
        return false;
    }



	/// <summary>
	/// Читает инпуты, обновляет контроллеры.
	/// </summary>
	public void Update()
	{
		// Nothing runs until ChangeView has created a view.
		if (m_view == null)
		{
			return;
		}
		if (State == EItemStates.Delete)
		{
            // While deleted, latched sprint and jump presses are discarded.
            Utils.Joystick.Joystick.SetValue("sprint", Vector4.zero);
            Utils.Joystick.Joystick.SetValue("jump", Vector4.zero);
			return;
		}
		else if (State == EItemStates.Death)
		{
			return;
		}



		bool sprintMove = Input.GetAxis("Sprint") > 0.5f;
        bool jmpKey = Input.GetButtonDown("Jump");
        sprintMove = false;
        jmpKey = false;
		// Movement and attack come from the virtual joystick; the move x/y values are added to the
		// keyboard axes below.
		float moveHoriz = Utils.Joystick.Joystick.GetValue("move").x;
		float moveVert = Utils.Joystick.Joystick.GetValue("move").y;

        float attackHoriz = Utils.Joystick.Joystick.GetValue("attack").x;
        float attackVert = Utils.Joystick.Joystick.GetValue("attack").y;
		// The z component is the fire amount handed to UpdateFire, where anything above 0.1 counts
		// as pressed.
		float attackAxis = Utils.Joystick.Joystick.GetValue("attack").z;

        sprintMove |= Utils.Joystick.Joystick.GetValue("sprint").x >0;
        jmpKey |= Utils.Joystick.Joystick.GetValue("jump").x > 0;
        // Sprint and jump are latched values that are reset after reading, so each press is used
        // once.
        Utils.Joystick.Joystick.SetValue("sprint", Vector4.zero);
        Utils.Joystick.Joystick.SetValue("jump", Vector4.zero);

		Vector3 curDirection = new Vector3(Input.GetAxis("Horizontal") + moveHoriz,
			0, Input.GetAxis("Vertical") + moveVert);
		// Sprinting forces straight forward movement.
		if (sprintMove)
		{
			curDirection.x = 0;
			curDirection.z = 1;
		}
        // A normalized vector has length 1 for any input and 0 for none, so speed is on or off. It
        // becomes 0.6 unless sprinting on the ground, where it stays at 1.
        float fDist = curDirection.normalized.magnitude;
		if (!sprintMove || !m_movement.IsGrounded)
		{
			fDist = fDist * 0.6f;
		}
        // направление перемещение в локальных координатах
		curDirection = transform.rotation * curDirection;



		// Yaw in radians of the world direction from +z; direction (1,0,0) gives π/2, and no input
		// gives 0.
		float turn = Mathf.Atan2(curDirection.x, curDirection.z);

		// Weapons that cannot move stop translation but still allow turning.
		if ((ActiveWeapon != null) && !ActiveWeapon.CanMove)
		{
            fDist = 0;
		}

        
        
        // The camera is updated before the look request and again after movement, so it follows
        // the new position.
        if(Camera3d!=null)
        {
            Camera3d.OnUpdate();
        }

		m_movement.RequestLoock(ActiveCamera.transform.forward);
		m_movement.RequestMove(fDist);
		m_movement.RequestRotate(turn);
		
        // The jump sound plays only when the movement accepts the jump.
        if (jmpKey && m_movement.RequestJump())
        {
            m_jumpSounds.PlayOnce(true, 0f);
        }
		m_movement.Update();
        if (Camera3d != null)
        {
            Camera3d.OnUpdate();
        }

        // The engine loop plays only when grounded and faster than 1.
        if (m_movement.IsGrounded && m_movement.CurrSpeed.magnitude > 1)
        {
            m_moveSounds.StartLoop();
        }
        else
        {
            m_moveSounds.StopLoop();
        }
        
        // контроллеру анимации установить скорость бега. 
		m_animController.UpdateSpeed(m_movement.CurrSpeed.magnitude);
        // Sprint is handled before fire so that a sprint's unequip has taken effect first.
        UpdateSprint(sprintMove);
		UpdateFire(attackAxis, sprintMove);

	}

    /// <summary>
    /// Обновляет параметры огня.
    /// </summary>
    /// <param name="fAttackAxis"></param>
    /// <param name="sprintMove"></param>
	private void UpdateFire(float fAttackAxis,bool sprintMove)
	{
		// Aims along the camera ray to weapon range plus 10, using the hit point or else the ray's
		// end point.
		if (ActiveWeapon == null)
		{
			return;
		}
        // тестовый райкаст. Расчитывает точку выстрела.
		Ray ray = new Ray(ActiveCamera.transform.position,
			ActiveCamera.transform.forward);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, ActiveWeapon.Range + 10,
			m_weaponsRayMode.value))
		{
			ActiveWeapon.SetRayTargetPoint(hit.point);
		}
		else
		{
            ActiveWeapon.SetRayTargetPoint(ActiveCamera.transform.position + ActiveCamera.transform.forward * (ActiveWeapon.Range + 10));
		}
		// Auto attack asks the targeting module when there is one; otherwise CheckAttack runs
		// every frame while it succeeds and waits 0.1 seconds after each failure.
		bool bAutoAttack = false;
		if (m_autoAttackEnable)
		{
			if (ActiveWeapon.TargeringModule != null)
			{
				bAutoAttack = ActiveWeapon.TargeringModule.IsCanAutoAttack();
			}
			else
			{
				if (Time.time - m_oldCheckWeaponTime > 0.1f)
				{
					bAutoAttack = ActiveWeapon.CheckAttack();
					if (bAutoAttack == false)
					{
						m_oldCheckWeaponTime = Time.time;
					}
				}
			}
		}
        // включает огонь если нажали кнопку огня.
		if (fAttackAxis > 0.1f ||bAutoAttack)
		{
			// Sprinting ends fire even while the trigger is pressed.
			if (!sprintMove)
			{
				ActiveWeapon.BeginFire();
			}
			else
			{
				ActiveWeapon.EndFire(false);
			}
		}
		else
		{
			ActiveWeapon.EndFire(false);
		}

		// The reload animation and sound run only while stored bullets remain.
		m_animController.SetReload(ActiveWeapon.IsInReload&&ActiveWeapon.BaseWeapon.StorageBulletsCount>0);
		m_animController.SetFire(ActiveWeapon.IsInFire);
        if (ActiveWeapon.IsInReload && ActiveWeapon.BaseWeapon.StorageBulletsCount > 0)
        {
            m_reloadSounds.PlayOnce(false, 4f);
        }
	}

    /// <summary>
    /// обновляет кнопку спринта.
    /// </summary>
    /// <param name="sprintMove"></param>
    private void UpdateSprint(bool sprintMove)
    {
        // Runs every frame: sprinting unequips the weapon and raises the engine pitch, and the
        // first frame without sprint restores the pitch and equips the weapon again.
        if(ActiveWeapon==null)
        {
            return;
        }
        if (sprintMove)
        {
            m_animController.SetItemId(0);
            if (ActiveWeapon.IsEquipped)
            {
                ActiveWeapon.UnEquipped();
            }
            if (m_moveSounds.Audio.isPlaying)
            {
                m_moveSounds.Audio.pitch = 1.2f;
            }
        }
        else
        {
            if (m_moveSounds.Audio.isPlaying)
            {
                m_moveSounds.Audio.pitch = 1f;
            }
            m_animController.SetItemId(ActiveWeapon.AnimationItemId);
            
            if (!ActiveWeapon.IsEquipped)
            {
                ActiveWeapon.Equipped(View.m_activeWeapon.transform, m_weaponsRayMode.value);
            }
        }
    }
}
}
