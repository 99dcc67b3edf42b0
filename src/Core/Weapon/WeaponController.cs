/*
 * Drives one weapon on the client. It wraps a BaseWeapon, creates the weapon's view and, for the
 * local owner, an optional targeting module, and turns fire input into TryAttack calls and visual
 * effects. Init must run first, because nearly every member reads BaseWeapon, Slot or Owner.
 * Firing is held in m_inFire: BeginFire sets it and stamps BeginFireTime, Update waits out
 * shoot_delay and then calls UpdateRayWeapon or UpdateBulletWeapon every frame, and EndFire clears
 * it. The local owner reports these changes to the server, while remote weapons are started and
 * stopped by BaseWeapon_OnChangeState when the server's state changes arrive.
 */
using MMO.Client.Unity;
using MMO.Client.Unity.Operations;
using MMO.Client.Unity.Weapon;
using MMO.Common;
using MMO.DbProxy.StaticData;
using System;
using UnityEngine;

namespace Core.Weapon
{
    /// <summary>
    /// RAY weapons trace a hit every frame and keep one fire effect alive while firing; BULLET
    /// weapons send a direction to TryAttack, and OnCastBullet plays a short muzzle effect for each
    /// shot.
    /// </summary>
    public enum EWeaponShootType
    {
        RAY,
        BULLET
    }

    public class WeaponController : MonoBehaviour
    {

        public WeaponViewEffect m_fireEffect;
        public WeaponViewEffect m_endFireEffect;

        public ParticleSystem m_shootDelayEffectPref;
        public EWeaponShootType m_shootType;
        public WeaponView m_viewPref;

        public Sprite m_icon;

        public TargeringModule m_targetingPref;
        /// <summary>
        /// When true, BeginFire creates no effect, and Update shoots only on frames where a ray
        /// from the spawn point hits something within range.
        /// </summary>
        public bool m_activeOnlyInSuccessHit;

        public int m_animationItemId;

        /// <summary>
        /// When true, EndFire is ignored until at least one shot has been counted, so a press
        /// shorter than the delay still fires once.
        /// </summary>
        public bool m_lockAttackToFirstBullet;

        public bool m_oneShoot;

        /// <summary>
        /// Seconds after BeginFireTime during which LockWeaponSlots reports true.
        /// </summary>
        public float m_waitAnimationTime;

        public bool m_forwardFromCamera;

        public AudioSource m_equippedSoundSource;
        public Utils.Audio.AudioEvent m_equippedSound;

        public bool m_canFireOnFly = true;

        /// <summary>
        /// Index into the slot's m_attachPoints; -1 or any other out-of-range value attaches the
        /// view to the slot itself.
        /// </summary>
        public int m_attackPointIndex = -1;

        public TargeringModule TargeringModule { get { return m_targeting; } }
        /// <summary>
        /// Taken from s_nextInstanceId by Init and again by RefrashInstance, so the id changes
        /// whenever the instance is refreshed.
        /// </summary>
        public int InstanceId { get; private set; } = 0;

        private BaseWeapon m_baseWeapon;
        /// <summary>
        /// Range shared by every raycast: bullet speed times bullet life time, e.g. 50 × 2 = 100
        /// units.
        /// </summary>
        private float m_traceDist;
        private bool m_inFire;
        private Transform m_bulletSpawnPoint;
        private WeaponView m_weaponView;
        private WeaponViewEffect m_fireEffects;
        /// <summary>
        /// Aim point set through SetRayTargetPoint; TraiceBullet aims from the spawn point toward
        /// it and uses zero until it is set.
        /// </summary>
        private Vector3 m_rayTraceEndPoint = Vector3.zero;

        private TargeringModule m_targeting;


        /// <summary>
        /// Time of the last muzzle effect from OnCastBullet, used to space them at least 0.1 s
        /// apart.
        /// </summary>
        private float m_shootEffectSpawnTime;
        private ParticleSystem m_shootDelayEffect;
        private int m_rayLayerMask;
        /// <summary>
        /// Reset to 0 by BeginFire and raised after each shot, which drives the one-shot and
        /// lock-to-first-bullet rules.
        /// </summary>
        private int m_shootCount;
        private static int s_nextInstanceId = 0;

        public int ShootCount
        {
            get { return m_shootCount; }
        }

        public bool IsEquipped { get; private set; }


        public int AnimationItemId
        {
            get { return m_animationItemId; }
        }

        public bool LockWeaponSlots
        {
            get
            {
                // Example: with m_waitAnimationTime 0.5 and firing begun at t = 10, slots stay
                // locked until t = 10.5.
                return Time.time - BeginFireTime < m_waitAnimationTime;
            }
        }

        public float Range
        {
            get { return m_traceDist; }
        }

        public WeaponView View
        {
            get { return m_weaponView; }
        }

        public Transform BulletSpawnPoint
        {
            get
            {
                // Reading this property has a side effect: when the targeting module supplies a
                // point, the returned transform is moved there first.
                if (m_targeting != null)
                {
                    Vector3? spawnPoint = m_targeting.GetBulletSpawnPoint();
                    if (spawnPoint.HasValue)
                        m_bulletSpawnPoint.position = spawnPoint.Value;
                }

                return m_bulletSpawnPoint;
            }
        }

        public bool CanMove
        {
            get
            {
                // The record's can_move flag applies only while firing; any value above zero
                // allows movement.
                if (IsInFire)
                    return WeaponRecord.can_move.Value > 0;

                return true;
            }
        }

        public bool IsInFire
        {
            get { return m_inFire; }
        }

        public WeaponSlot Slot { get; private set; }

        public int Id
        {
            get { return m_baseWeapon.Id; }
        }

        public EWeaponSlotType SlotType
        {
            get
            {
                return (EWeaponSlotType)WeaponRecord.weapon_slot_type_id.Value;
            }
        }

        public EWeaponType WeaponType
        {
            get
            {
                return (EWeaponType)WeaponRecord.weapon_type_id.Value;
            }
        }

        public bool IsEnable { get; set; }

        public BaseWeapon BaseWeapon
        {
            get { return m_baseWeapon; }
        }

        public StaticData.weapon WeaponRecord
        {
            get { return this.BaseWeapon.Record; }
        }

        public float BeginFireTime { get; private set; }


        public LevelObjects.ItemView Owner { get; private set; }

        public bool IsInReload
        {
            get
            {
                return this.BaseWeapon.State == MMO.Common.Operations.EWeaponState.Reloading;
            }
        }

        public float ShootDelayProgress
        {
            get
            {
                if (!IsInFire)
                    return 0f;

                float delay = WeaponRecord.shoot_delay.Value;
                if (delay == 0f)
                    return 0f;

                // This is the fraction of the delay that has passed, e.g. delay 2 s and 0.5 s
                // elapsed gives 1 − 1.5/2 = 0.25. It is not clamped, so 3 s elapsed gives 1.5.
                return 1f - (delay - (Time.time - BeginFireTime))/delay;
            }
        }

        public void Init(BaseWeapon baseWeapon, WeaponSlot slot, LevelObjects.ItemView owner)
        {
            // Owner and Slot are set before InitVisual runs, because it reads both. Only the local
            // owner gets a targeting module, so remote weapons always pass IsCanFire's targeting
            // check.
            this.InstanceId = s_nextInstanceId;
            this.Owner = owner;
            s_nextInstanceId++;

            this.IsEnable = true;
            this.m_baseWeapon = baseWeapon;
            this.m_baseWeapon.onChangeState += BaseWeapon_OnChangeState;
            // Trace range as speed times life time; the same formula is repeated in
            // RefrashInstance.
            this.m_traceDist = baseWeapon.RecordBullet.speed.Value * baseWeapon.RecordBullet.life_time.Value;

            this.Slot = slot;
            InitVisual();

            if (baseWeapon.Owner.IsMine)
            {
                if (m_targetingPref != null)
                    m_targeting = Instantiate<TargeringModule>(m_targetingPref, transform, false);
                if (m_targeting != null)
                    m_targeting.Init(this);
            }

            if (m_fireEffect != null)
            {
                // Short-lived copies of the fire and charge effects are created far from the scene
                // at y −1000 and destroyed after one second; none of them is kept.
                var clone = Instantiate(m_fireEffect, new Vector3(0f, -1000f, 0f), Quaternion.identity);
                clone.OnShoot();
                Destroy(clone.gameObject, 1f);
            }

            if (m_shootDelayEffectPref != null)
            {
                var clone = Instantiate(m_shootDelayEffectPref, new Vector3(0f, -1000f, 0f), Quaternion.identity);
                Destroy(clone.gameObject, 1f);
            }
        }

        public void RefrashInstance(BaseWeapon baseWeapon, WeaponSlot slot, LevelObjects.ItemView owner)
        {
            this.InstanceId = s_nextInstanceId;

            s_nextInstanceId++;

            // The handler moves from the old BaseWeapon to the new one, so OnDestroy removes the
            // only subscription.
            this.m_baseWeapon.onChangeState -= BaseWeapon_OnChangeState;
            // Only the weapon data and instance id change here; the view, targeting module, slot
            // and owner stay as Init set them.
            this.m_baseWeapon = baseWeapon;
            this.m_baseWeapon.onChangeState += BaseWeapon_OnChangeState;
            this.m_traceDist = baseWeapon.RecordBullet.speed.Value * baseWeapon.RecordBullet.life_time.Value;
        }

        public bool IsCanFire()
        {
            // The grounded check runs first, so a weapon that cannot fire in the air is refused
            // even when targeting would allow it.
            if (!m_canFireOnFly && !Owner.MovementCtrl.IsGrounded)
                return false;

            if (m_targeting == null)
                return true;

            return m_targeting.IsCanBeginFire();
            
        }

        public void Attack()
        {
            if (!IsEnable)
                return;

            // Facility weapons never start firing through Attack; BeginFire repeats this check for
            // direct callers.
            if (WeaponType == EWeaponType.Facility)
                return;

            if (IsCanFire())
                BeginFire();
        }

        public void OneShoot()
        {
            if (!IsEnable)
                return;

            // A consume request is sent for every item template that matches the weapon and passes
            // the count check, so two matching templates send two requests.
            if (IsCanFire() && BaseWeapon.IsCanAttack())
            {
                // Запрос на списание снаряда
                var itemTemplateArray = Reseption.RcClient.Instance.Rc.Items;  // Проверка на количество снарядов
                foreach (var itemTemplate in itemTemplateArray)
                {
                    if (itemTemplate.weapon_id.Value == BaseWeapon.Id && itemTemplate.count.Value > 0)
                        if (BaseWeapon.CurrBulletsCount <= itemTemplate.count.Value)
                            Cl2Rc_ConsumeWeapon.SendRequest(Reseption.RcClient.Instance.Rc, itemTemplate.weapon_id.Value, null);
                }

                // Выстрел
                float delay = WeaponRecord.shoot_delay.Value;
                // With a shoot delay, the shot waits in Update through BeginFire. Without one, a
                // bullet attempt runs at once, whatever m_shootType is, and m_inFire is not set.
                if (delay > 0f)
                    BeginFire();
                else
                    UpdateBulletWeapon();
            }
        }

        public void OnDeath()
        {
            if (IsInFire)
                EndFire(false);
        }

        public void BeginFire()
        {
            if (!IsEnable)
                return;

            // Repeated calls while firing return here, so BeginFireTime and the shot count are not
            // reset mid-burst.
            if(m_inFire)
                return;

            if (this.BaseWeapon.State == MMO.Common.Operations.EWeaponState.Reloading)
                return;

            if (WeaponType == EWeaponType.Facility)
                return;

            m_inFire = true;

            this.BeginFireTime = Time.time;
            this.m_shootCount = 0;

            float delay = WeaponRecord.shoot_delay.Value; 
            // CreateFireEffects builds effects only for RAY weapons; with a delay, Update creates
            // them once the delay has passed.
            if (delay <= 0f && !m_activeOnlyInSuccessHit)
                CreateFireEffects();

            // Only the local owner reports Shooting; remote copies are started by
            // BaseWeapon_OnChangeState when the server's state arrives.
            if (m_baseWeapon.Owner.IsMine)
                Cl2Sv_ChangeWeaponState.SendRequest(Game.Instance.NetGame, m_baseWeapon.Id, (byte)Slot.Type, MMO.Common.Operations.EWeaponState.Shooting, null);
        }

        public void EndFire(bool bFromSv = false)
        {
            if (!IsEnable)
                return;

            if(!m_inFire)
                return;

            // For a remote weapon that has not shot yet, one Update pass runs while m_inFire is
            // still true, so a short burst can still fire once.
            if(!m_baseWeapon.Owner.IsMine && m_shootCount == 0)
                Update();

            if (m_lockAttackToFirstBullet && m_shootCount == 0)
                return;
            
            float delay = WeaponRecord.shoot_delay.Value; 

            // A local end request that comes before the delay is over is ignored, with 0.01 s of
            // slack. With delay 1 and fire begun at t = 5, a request at 5.98 gives −0.02 and is
            // ignored; one at 5.995 goes through. Server-driven ends skip this check.
            if(!bFromSv && Time.time - BeginFireTime - delay < -0.01)
                return;

            m_inFire = false;

            if (m_shootDelayEffect != null)
            {
                // Stopping emission lets the existing particles fade for two seconds before the
                // object is removed.
                m_shootDelayEffect.emissionRate = 0f;
                Destroy(m_shootDelayEffect.gameObject, 2f);
                // The next fire makes its own charge effect.
                m_shootDelayEffect = null;
            }

            if(m_shootType == EWeaponShootType.RAY)
            {
                // A ray released before Update created its effect still gets one, which is created
                // and then ended at once.
                if (m_fireEffects == null && !m_activeOnlyInSuccessHit)
                    CreateFireEffects();

                DestroyFireEffects();

                if(m_weaponView != null)
                    m_weaponView.EndFire();
            }

            if (m_baseWeapon.Owner.IsMine)
                Cl2Sv_ChangeWeaponState.SendRequest(Game.Instance.NetGame, m_baseWeapon.Id, (byte)Slot.Type, MMO.Common.Operations.EWeaponState.Ready, null);
        }

        public void SetRayTargetPoint(Vector3 rayPoint)
        {
            m_rayTraceEndPoint = rayPoint;
        }

        public void OnCastBullet()
        {
            if (m_shootType == EWeaponShootType.BULLET)
            {
                // Muzzle effects are spaced at least 0.1 s apart, so calls at t = 1.00 and 1.05
                // give one effect. Each effect is parented to the spawn point and removed after
                // 4.5 s.
                if (Time.time - m_shootEffectSpawnTime < 0.1f)
                    return;

                m_shootEffectSpawnTime = Time.time;
                if (m_fireEffect != null)
                {
                    m_fireEffects = Instantiate(m_fireEffect, BulletSpawnPoint);
                    m_fireEffects.transform.localPosition = Vector3.zero;
                    m_fireEffects.transform.localRotation = Quaternion.identity;

                    Destroy(m_fireEffects.gameObject, 4.5f);
                }

                if (m_weaponView != null)
                    m_weaponView.PlayFireAnimation();
            }
        }

        private void OnDestroy()
        {
            // The view may be parented to a joint or an attach point rather than to this object,
            // so it is destroyed on its own.
            if (m_baseWeapon != null)
                m_baseWeapon.onChangeState -= BaseWeapon_OnChangeState;

            if (m_weaponView != null)
                Destroy(m_weaponView.gameObject);
        }

        private void Update()
        {
            // Targeting is updated every frame, even when the weapon is not firing.
            if (m_targeting != null)
                m_targeting.OnUpdate();

            if (!m_inFire)
                return;

            // A one-shot weapon ends on the frame after its first counted shot.
            if (m_oneShoot && m_shootCount == 1)
            {
                EndFire(false);
                return;
            }

            if (this.BaseWeapon.State == MMO.Common.Operations.EWeaponState.Reloading)
                return;

            float delay = WeaponRecord.shoot_delay.Value;
            // Remote copies wait 0.1 s less, e.g. a 0.5 s delay becomes 0.4 s.
            if(!m_baseWeapon.Owner.IsMine)
                delay -= 0.1f;

            if(delay > 0f && Time.time - BeginFireTime < delay)
            {
                // During the charge, the delay effect is created once, under the spawn point;
                // EndFire stops it and clears the reference.
                if(m_shootDelayEffect == null && m_shootDelayEffectPref != null)
                {
                    m_shootDelayEffect = Instantiate(m_shootDelayEffectPref, BulletSpawnPoint);
                    m_shootDelayEffect.transform.localPosition = Vector3.zero;
                    m_shootDelayEffect.transform.localRotation = Quaternion.identity;
                }

                return;
            }

            if (m_activeOnlyInSuccessHit)
            {
                Ray ray = new Ray(this.BulletSpawnPoint.position, BulletSpawnPoint.forward);
                RaycastHit hit;
                // When the ray finds nothing, any running effect is ended with its wind-down time
                // and no shot is made on this frame.
                if (!Physics.Raycast(ray, out hit, this.m_traceDist, this.m_rayLayerMask))
                {
                    this.DestroyFireEffects(true);
                    return;
                }
            }

            if (m_fireEffects == null)
                CreateFireEffects();

            if (m_shootType == EWeaponShootType.RAY)
                UpdateRayWeapon();
            else
                UpdateBulletWeapon();
        }

        private void CreateFireEffects()
        {
            // Only RAY weapons get a persistent effect, and none is made when both the magazine
            // and the storage are empty.
            if (m_shootType == EWeaponShootType.RAY)
            {
                if (m_fireEffect != null)
                {
                    if(BaseWeapon.CurrBulletsCount == 0 && BaseWeapon.StorageBulletsCount == 0)
                        return;

                    m_fireEffects = Instantiate(m_fireEffect, BulletSpawnPoint);
                    m_fireEffects.transform.localPosition = Vector3.zero;
                    m_fireEffects.transform.localRotation = Quaternion.identity;

                    // An effect that is not in local space is detached after being placed, so it
                    // stays where it was spawned instead of following the spawn point.
                    if (!m_fireEffects.m_localSpace)
                        m_fireEffects.transform.parent = null;

                    if (BulletSpawnPoint.lossyScale.z < 0f)
                        BulletSpawnPoint.transform.localScale = new Vector3(1f, 1f, -1f);

                    m_fireEffects.BeginFire();

                    if (m_weaponView != null)
                        m_weaponView.BeginFire();
                }
            }
        }

        /// <summary>
        /// The effect's own EndFire gives the removal delay, and it is only asked when the effect
        /// is still firing or bWait is set; otherwise the effect is removed at once. The reference
        /// is cleared either way.
        /// </summary>
        private void DestroyFireEffects(bool bWait = false)
        {
            if(m_fireEffects != null)
            {
                float time = 0f;
                if(m_fireEffects.InFire || bWait)
                    time = m_fireEffects.EndFire();

                Destroy(m_fireEffects.gameObject, time);
                m_fireEffects = null;
            }
        }

        private void UpdateBulletWeapon()
        {
            if (m_baseWeapon == null)
                return;

            if (this.BulletSpawnPoint == null)
                return;

            // Only the local owner sends bullets. The direction is flipped when the spawn point is
            // mirrored, with a negative lossy z scale.
            if (m_baseWeapon.Owner.IsMine)
            {
                Vector3 bulletDirection = BulletSpawnPoint.forward;
                if (BulletSpawnPoint.lossyScale.z < 0f)
                    bulletDirection = -bulletDirection;

                Vector3 bulletSpawnPoint = BulletSpawnPoint.position;

                if (m_weaponView != null && m_weaponView.m_useBuletSpawnPointOffset)
                    bulletSpawnPoint = Owner.transform.position + Owner.transform.rotation * m_weaponView.m_spawnPointOffset;

                if (m_forwardFromCamera)
                    bulletDirection = Game.Instance.Rules.LocalPlayer.Camera3d.Camera.transform.forward;

                // Without targeting no target id (−1) is sent. A module that uses targets sends
                // its current target's item id and sends nothing when it has none. A module that
                // does not use targets sends −1.
                if (m_targeting == null)
                    m_baseWeapon.TryAttack(bulletSpawnPoint, bulletDirection, (int)Slot.m_type, true, -1, 0);
                else if (m_targeting.UseTarget && m_targeting.GetTarget() != null)
                    m_baseWeapon.TryAttack(bulletSpawnPoint, bulletDirection, (int)Slot.m_type, true, m_targeting.GetTarget().Item.Id, 0);
                else if (m_targeting != null && !m_targeting.UseTarget)
                    m_baseWeapon.TryAttack(bulletSpawnPoint, bulletDirection, (int)Slot.m_type, true, -1, 0);

                // The count goes up on every pass through this branch, whether or not an attack
                // was sent or accepted.
                m_shootCount++;
            }
        }

        /// <summary>
        /// Runs a trace without scatter or effects and reports whether it would strike a living
        /// item of another team.
        /// </summary>
        public bool CheckAttack()
        {
            int chunkId = 0;
            Vector3 hitPoint = Vector3.zero;

            var id = TraiceBullet(BulletSpawnPoint, out chunkId, out hitPoint, false, false);

            return id >= 0;
        }

        private void UpdateRayWeapon()
        {
            Vector3 bulletDirection = BulletSpawnPoint.forward;
            if (BulletSpawnPoint.lossyScale.z < 0f)
                bulletDirection = -bulletDirection;

            if (m_fireEffects != null)
            {
                RaycastHit hit;
                Ray ray = new Ray(BulletSpawnPoint.position, bulletDirection);

                // The beam length is the hit distance, or the full range (life time times speed)
                // on a miss.
                if(Physics.Raycast(ray, out hit, m_traceDist, m_rayLayerMask))
                    m_fireEffects.MaxDist = hit.distance;
                else
                    m_fireEffects.MaxDist = this.BaseWeapon.RecordBullet.life_time.Value * this.BaseWeapon.RecordBullet.speed.Value;
            }

            // Remote copies do not trace. They call TryAttack with a zero vector and no target,
            // only to play the shot effect and count the shot.
            if (!m_baseWeapon.Owner.IsMine)
            {
                if (m_baseWeapon.IsCanAttack() && m_baseWeapon.TryAttack(BulletSpawnPoint.position, Vector3.zero, (int)Slot.m_type, false, -1, 0))
                {
                    if(m_fireEffects != null)
                        m_fireEffects.OnShoot();

                    m_shootCount++;
                }
                return;
            }

            if (m_baseWeapon.IsCanAttack())
            {
                int chunkId;
                Vector3 hitPoint;
                // The trace adds scatter and spawns impact effects, and its hit point (not a
                // direction) is what gets passed to TryAttack.
                var id = TraiceBullet(BulletSpawnPoint, out chunkId, out hitPoint);

                if(m_baseWeapon.TryAttack(BulletSpawnPoint.position, hitPoint, (int)Slot.m_type, true, id, chunkId))
                {
                    if (m_fireEffects != null)
                    {
                        m_fireEffects.transform.forward = (hitPoint - BulletSpawnPoint.position).normalized;
                        m_fireEffects.OnShoot();
                    }
                    m_shootCount++;

                    if(m_targeting != null)
                        m_targeting.OnShoot();
                }
            }
        }

        /// <summary>
        /// Standing still (speed below 0.1), scatter grows from 0 to its full value over the first
        /// 2 s of firing; e.g. scatter 4 after 0.5 s gives 1. When moving faster than 0.1,
        /// scatter_in_move is used instead. A speed of exactly 0.1, or a still weapon whose scatter
        /// is 0, gives 0.
        /// </summary>
        public float GetCurrScatter()
        {
            float currentSpeed = Owner.MovementCtrl.CurrSpeed.magnitude;
            float scatter = WeaponRecord.scatter.Value;
            float scatterInMove = WeaponRecord.scatter_in_move.Value;

            if (scatter > 0f && currentSpeed < 0.1f)
            {
                
                float time = Time.time - BeginFireTime;
                if (!IsInFire)
                    time = 0f;

                if(time < 2.0)
                    scatter = Mathf.Lerp(0f,  scatter, time / 2f);

                return scatter;
            }

            if (scatterInMove > 0f && currentSpeed > 0.1f)
                return scatterInMove;

            return 0f;
        }

        public Vector3 AddScatter(Vector3 dir)
        {
            Vector3 newDir = dir;

            // Half the scatter angle, in radians, bounds a uniform random shift of each component.
            // For example, 4° gives about ±0.035, and the result is normalised back to unit
            // length.
            float scatter = this.GetCurrScatter() * 0.5f * Mathf.Deg2Rad;
            
            newDir = new Vector3(
                dir.x + scatter * (UnityEngine.Random.value - 0.5f) * 2f, 
                dir.y + scatter * (UnityEngine.Random.value - 0.5f) * 2f, 
                dir.z + scatter * (UnityEngine.Random.value - 0.5f) * 2f);

            newDir.Normalize();
            return newDir;
        }


        /// <summary>
        /// Returns the id of the item that was hit, or −1. hitPoint starts as the full-range point
        /// along the aimed direction.
        /// </summary>
        private int TraiceBullet(Transform from, out int chunkId, out Vector3 hitPoint, bool createEffects = true, bool applyScatter = true)
        {
            chunkId = 0;

            RaycastHit hit;
            var direction = (m_rayTraceEndPoint - from.position).normalized;

            if (applyScatter)
                direction = AddScatter(direction);

            hitPoint = from.position + direction * m_traceDist;
            Ray ray = new Ray(from.position - from.forward, direction);

            // A one-unit probe that starts one unit behind the spawn point returns −1 when
            // anything lies at the muzzle.
            if (Physics.Raycast(ray, out hit, 1f, m_rayLayerMask))
                return -1;

            ray = new Ray(from.position, direction);

            if (Physics.Raycast(ray, out hit, m_traceDist, m_rayLayerMask))
            {
                hitPoint = hit.point;

                // Hits on layers 0, 31 or 8 only create a ground effect and return no target.
                if (hit.collider.gameObject.layer == 0 || hit.collider.gameObject.layer == 31 ||
                   hit.collider.gameObject.layer == 8)
                {
                    if (createEffects && m_fireEffect != null)
                        m_fireEffect.CreareGroundEffect(hit, direction);

                    return -1;
                }

                // Layer 18 gives chunk 1 and layer 19 gives chunk 2; every other layer keeps 0.
                if (hit.collider.gameObject.layer == 18)
                    chunkId = 1;

                if (hit.collider.gameObject.layer == 19)
                    chunkId = 2;

                if (createEffects && m_fireEffect != null)
                    m_fireEffect.CreareHitEffect(chunkId, hit, direction);

                // Only colliders with a rigidbody whose object has an ItemView can be targets.
                // Teammates give −1, and only items in the Alive state return their id.
                if (hit.collider.attachedRigidbody != null)
                {
                    var itemView = hit.collider.attachedRigidbody.transform.GetComponent<LevelObjects.ItemView>();
                    if (itemView)
                    {
                        if (itemView.Item.Team == this.Owner.Item.Team)
                            return -1;

                        if (itemView.Item.State == EItemStates.Alive)
                            return itemView.Item.Id;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// The layer mask is zero until this runs, and a raycast with mask 0 hits nothing.
        /// </summary>
        public void Equipped(Transform joint, int rayLayerMask)
        {
            IsEquipped = true;
            m_rayLayerMask = rayLayerMask;
            if (Slot.m_visual && m_weaponView != null)
            {
                m_weaponView.transform.parent = joint;
                m_weaponView.transform.localPosition = Vector3.zero;
                m_weaponView.transform.localRotation = Quaternion.identity;
            }
        }

        public void UnEquipped()
        {
            IsEquipped = false;

            // The view goes back to its slot attach point with the slot offset, as it was placed
            // in InitVisual.
            if (Slot.m_visual && m_weaponView != null)
            {
                Slot.Attach(m_weaponView.transform, m_attackPointIndex);
                m_weaponView.transform.localPosition = m_weaponView.m_slotOffset;
                m_weaponView.transform.localRotation = Quaternion.identity;
            }

            // Unequipping ends firing as the server would, so a charge that has not finished stops
            // too.
            EndFire(true);
        }
        public void PlayPickupEffect()
        {
            // Plays only when both the source and the event are set.
            if (m_equippedSoundSource != null && m_equippedSound != null)
                m_equippedSound.Play(m_equippedSoundSource);
        }

        protected void InitVisual()
        {
            // A visual slot whose visuals the owner does not override gets a view; otherwise there
            // is no view and the spawn point is this controller's transform.
            if (Slot.m_visual && !Owner.View.IsOwerrideVisual(Slot.m_type))
            {
                WeaponView view = Instantiate(m_viewPref, Slot.transform);
                Slot.Attach(view.transform, m_attackPointIndex);
                view.transform.localPosition = view.m_slotOffset;
                view.transform.localRotation = Quaternion.identity;

                view.Init(false);
                m_bulletSpawnPoint = view.m_bulletSpawnPoint;

                // In offset mode the spawn point is the owner's transform, and UpdateBulletWeapon
                // adds the view's offset to it.
                if (view.m_useBuletSpawnPointOffset)
                    m_bulletSpawnPoint = Owner.transform;

                m_weaponView = view;
            }
            else
                m_bulletSpawnPoint = transform;
        }


        protected void BaseWeapon_OnChangeState(MMO.Common.Operations.EWeaponState oldState)
        {
            // A Ready-to-Shooting change starts only remote copies, because the local owner
            // already started itself. Going from Shooting to Ready, or into Reloading, ends firing
            // through the server path.
            if (oldState == MMO.Common.Operations.EWeaponState.Ready && m_baseWeapon.State == MMO.Common.Operations.EWeaponState.Shooting && !BaseWeapon.Owner.IsMine)
                BeginFire();

            if(oldState == MMO.Common.Operations.EWeaponState.Shooting && m_baseWeapon.State == MMO.Common.Operations.EWeaponState.Ready)
                EndFire(true);

            if (m_baseWeapon.State == MMO.Common.Operations.EWeaponState.Reloading)
                EndFire(true);
        }
    }
}
