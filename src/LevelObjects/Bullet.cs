/*
 * Drives the client view of a bullet item: it moves the bullet by trajectory type, finds hits and
 * reports explosions to the network layer. OnStart, or a wake from the pool, resets the flight
 * state and starts a 0.03 s raycast sweep. OnAttachItem sets facing, layers, grenade physics and
 * particle velocities, then joins the update queue, where DoUpdate advances the bullet until
 * life_time ends. Hits from the sweep or from physics collisions go through OnHit into Explosion,
 * which reports the blast and sets m_bExplosion so later updates stop. DoUpdate and the sweep
 * share m_oldCheckPos.
 */
using UnityEngine;
using Utils;

namespace LevelObjects
{
    public class Bullet : ItemView, IUpdatable
    {
        #region IUpdatable

        IUpdatable IUpdatable.next { get; set; }
        IUpdatable IUpdatable.prev { get; set; }

        #endregion

        public ParticleSystem m_viewEffect;
        public ParticleSystem m_trailEffect;
        public Transform m_explosionEffect;
        public Transform m_hitExplosionEffect;
        public LayerMask m_mask;

        public bool m_destroyOnCollision;
        /// <summary>
        /// A negative value leaves the layers unchanged; OnAttachItem applies a set layer to the
        /// object and its direct children.
        /// </summary>
        public int m_selfBulletLayer = -1;
        public int m_foreignBulletLayer = -1;

        private Vector3 m_vOldPos;

        private bool m_bExplosion;
        public float m_destroyDelay = 1.0f;
        /// <summary>
        /// -1 marks a bullet that has not started; DoUpdate does nothing until OnStart or a pool
        /// wake stores the current time.
        /// </summary>
        private float m_fStartTime = -1;
        private Vector3 m_vStartPos;

        private AudioSource m_audio;
        float m_fOldUpdateTime;
        Vector3 m_oldCheckPos;
        /// <summary>
        /// A vector with squared length below 1 counts as not yet captured; Plane and Mon fill it
        /// on their first step after start or wake.
        /// </summary>
        Vector3 m_startTargetPos;
        public MMO.Client.Unity.Items.Bullet ItemBullet => Item as MMO.Client.Unity.Items.Bullet;

        public override float DestroyDelay
        {
            get { return m_destroyDelay; }
        }

        protected override void OnStart()
        {
            base.OnStart();

            ObjectInPool p = GetComponent<ObjectInPool>();
            p.onAwake += OnAwakeFromPool;
            m_bExplosion = false;
            m_fStartTime = Time.time;
            m_vStartPos = transform.position;
            m_oldCheckPos = transform.position;
            m_fOldUpdateTime = Time.time;
            m_startTargetPos = Vector3.zero;
            // Sweeps every 0.03 s from now on; Explosion and going back to the pool cancel it.
            InvokeRepeating("CheckBulletCollision", 0, 0.03f);
        }

        protected override void OnEnd()
        {
            ObjectInPool p = GetComponent<ObjectInPool>();
            p.onAwake -= OnAwakeFromPool;

            base.OnEnd();

            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        /// <summary>
        /// Mirrors OnStart so a bullet reused from the pool flies from a fresh state each time it
        /// wakes.
        /// </summary>
        protected void OnAwakeFromPool(bool bAwake)
        {
            if (bAwake)
            {
                m_bExplosion = false;
                m_fStartTime = Time.time;
                m_vStartPos = transform.position;
                m_oldCheckPos = transform.position;
                m_fOldUpdateTime = Time.time;
                m_startTargetPos = Vector3.zero;
                InvokeRepeating("CheckBulletCollision", 0, 0.03f);
            }
            else
            {
                // A sleeping pooled bullet stops sweeping, so it reports no hits while hidden.
                CancelInvoke("CheckBulletCollision");
            }
        }

        void CheckBulletCollision()
        {
            if (ItemBullet == null)
            {
                return;
            }
            // Grenades are hit through physics collisions in OnCollision, so they are not swept.
            if (ItemBullet.DbRecord.trajectory_id.Value == (int) MMO.Common.Constants.TrajectoryType.Grenade)
            {
                return;
            }
            RaycastHit hitInfo;
            // The ray starts at the last checked point and runs along the current facing for the
            // distance covered since then. For example, a move from z 0 to z 3 gives a 3 unit ray,
            // so hits between two sampled positions are still found.
            Ray ray = new Ray(m_oldCheckPos, transform.forward);
            float dist = (transform.position - m_oldCheckPos).magnitude;
            if (Physics.Raycast(ray, out hitInfo, dist, m_mask.value))
            {
                bool cancelHit = false;
                // The local player's own bullets ignore hits on any collider that carries a Player
                // component.
                if (Item.IsMine)
                {
                    if (hitInfo.collider.GetComponent<Player>() != null)
                    {
                        cancelHit = true;
                    }
                }
                if (!cancelHit)
                {
                    OnHit(hitInfo.collider, hitInfo.point);
                }
            }
            // The sweep start advances whether or not anything was hit.
            m_oldCheckPos = transform.position;
        }

        public void DoUpdate()
        {
            if (m_fStartTime < 0)
                return;
            if (m_bExplosion)
                return;
            if (ItemBullet == null)
            {
                return;
            }

            if (ItemBullet.DbRecord == null)
                return;

            if (Core.Game.Instance.Rules.LocalPlayer == null)
                return;

            // Early returns leave m_fOldUpdateTime unchanged, so the next movement step covers the
            // whole gap since the last full update.
            float fDelta = Time.time - m_fOldUpdateTime;

            // The bullet flies while it is younger than life_time. After that it explodes where it
            // is, and m_bExplosion then stops further updates.
            if (Time.time - m_fStartTime < ItemBullet.DbRecord.life_time.Value)
            {
                if (ItemBullet.DbRecord.trajectory_id.Value ==
                    (int) MMO.Common.Constants.TrajectoryType.Grenade) //手雷靠物理碰撞表现，不需要検测命中目标
                {
                    return;
                }
                if (!m_bExplosion)
                {
                    if (ItemBullet.Target == null)
                    {
                        
                        // Without a target it flies straight: a speed of 100 and a 0.02 s step
                        // move it 2 units along its facing.
                        transform.position = transform.position +
                                             transform.forward * ItemBullet.DbRecord.speed.Value * fDelta;
                    }
                    else
                    {
                        Core.ItemUserData targetUd = ItemBullet.Target.UserData as Core.ItemUserData;
                        // If the target has no scene object, or the trajectory is not Plane, Mon
                        // or Rocket, the bullet does not move this step.
                        if (targetUd.m_unityObject != null)
                        {
                            if (ItemBullet.DbRecord.trajectory_id.Value ==
                                (int) MMO.Common.Constants.TrajectoryType.Plane)
                            {
                                // On the first step the bullet is placed 140 units above the
                                // target, with the sweep start 0.1 unit higher so the first ray
                                // begins just above it.
                                if (m_startTargetPos.sqrMagnitude < 1)
                                {
                                    m_oldCheckPos = targetUd.m_unityObject.transform.position +
                                                    new Vector3(0, 140.1f, 0);
                                    m_startTargetPos = targetUd.m_unityObject.transform.position +
                                                       new Vector3(0, 140f, 0);
                                    transform.position = m_startTargetPos;
                                }
                                // It then falls straight down at speed, facing down, and explodes
                                // once its height is below 10.
                                transform.position = transform.position -
                                                     Vector3.up * ItemBullet.DbRecord.speed.Value * fDelta;
                                transform.rotation = Quaternion.LookRotation(-Vector3.up);
                                if (transform.position.y < 10f)
                                {
                                    Explosion(transform.position);
                                }
                            }
                            else if (ItemBullet.DbRecord.trajectory_id.Value ==
                                     (int) MMO.Common.Constants.TrajectoryType.Mon)
                            {
                                // Mon aims at the target position captured on its first step, so
                                // it does not follow later target movement.
                                if (m_startTargetPos.sqrMagnitude < 1)
                                    m_startTargetPos = targetUd.m_unityObject.transform.position;

                                Vector3 d = m_startTargetPos - transform.position;
                                d.Normalize();
                                float dist = Vector2.Distance(
                                    new Vector2(m_startTargetPos.x, m_startTargetPos.z),
                                    new Vector2(transform.position.x, transform.position.z));
                                // More than 15 units from the aim point on the ground plane, it
                                // climbs along the normalized sum of up and the aim direction.
                                if (dist > 15)
                                {
                                    transform.position = transform.position + (Vector3.up + d).normalized *
                                        ItemBullet.DbRecord.speed.Value * fDelta;
                                    transform.rotation = Quaternion.LookRotation(Vector3.up + d);
                                }
                                else
                                {
                                    // Within 15 units it bends its facing toward the aim point,
                                    // and the blend grows as it closes: at 5 units with a 0.02 s
                                    // frame the factor is 0.02 × 10 = 0.2. The blended vector is
                                    // not renormalized, so a step can be shorter than speed ×
                                    // fDelta.
                                    Vector3 v = Vector3.Lerp(transform.forward, d, Time.deltaTime * (15.0f - dist)) *
                                                ItemBullet.DbRecord.speed.Value * fDelta;
                                    transform.position = transform.position + v;
                                    transform.rotation = Quaternion.LookRotation(v);
                                }
                            }
                            else if (ItemBullet.DbRecord.trajectory_id.Value ==
                                     (int) MMO.Common.Constants.TrajectoryType.Rocket)
                            {
                                // Rocket works like Mon but reads the target's current position on
                                // every step, so it follows a moving target.
                                Vector3 d = targetUd.m_unityObject.transform.position - transform.position;
                                d.Normalize();
                                float dist = Vector2.Distance(
                                    new Vector2(targetUd.m_unityObject.transform.position.x,
                                        targetUd.m_unityObject.transform.position.z),
                                    new Vector2(transform.position.x, transform.position.z));
                                if (dist > 15)
                                {
                                    transform.position = transform.position +
                                                         (Vector3.up + d).normalized *
                                                         ItemBullet.DbRecord.speed.Value * fDelta;
                                    transform.rotation = Quaternion.LookRotation(Vector3.up + d);
                                }
                                else
                                {
                                    Vector3 v = Vector3.Lerp(transform.forward, d, Time.deltaTime * (15.0f - dist)) *
                                                ItemBullet.DbRecord.speed.Value * fDelta;
                                    transform.position = transform.position + v;
                                    transform.rotation = Quaternion.LookRotation(v);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                Explosion(transform.position);
            }

            if (ItemBullet != null)
            {
                // Mines are pinned to their start point, and their object is hidden when the local
                // player's team differs from the mine's team.
                if (ItemBullet.DbRecord.bullet_type_id.Value == (int)MMO.DbProxy.StaticData.EBulletType.MINE)
                {
                    if (Core.Game.Instance.Rules.LocalPlayer.Item.Team != Item.Team)
                    {
                        gameObject.SetActive(false);
                    }
                    transform.position = m_vStartPos;
                }
            }
            m_fOldUpdateTime = Time.time;
        }

        protected override void OnAttachItem()
        {
            Item.Moved += Item_Moved;
            Item.LookingTo += Item_LookingTo;
            // Facing is set before the sweep start so that the first ray of CheckBulletCollision
            // uses the launch direction.
            transform.rotation = Quaternion.LookRotation(ItemBullet.StartForward);

            m_oldCheckPos = transform.position;
            
            // The caster's view is told about the shot, but only when the caster has a scene
            // object.
            if (ItemBullet.Caster != null)
            {
                Core.ItemUserData casterUd = ItemBullet.Caster.UserData as Core.ItemUserData;
                if (casterUd.m_unityObject != null)
                {
                    ItemView casterItemView = casterUd.m_unityObject.GetComponent<ItemView>();
                    casterItemView.OnCastBullet(ItemBullet);
                }
            }

            if (ItemBullet.IsMine && m_selfBulletLayer >= 0)
            {
                gameObject.layer = m_selfBulletLayer;
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.layer = m_selfBulletLayer;
                }
            }
            else if (!ItemBullet.IsMine && m_foreignBulletLayer >= 0)
            {
                gameObject.layer = m_foreignBulletLayer;
                for (int i = 0; i < transform.childCount; i++)
                {
                    transform.GetChild(i).gameObject.layer = m_foreignBulletLayer;
                }
            }

            // Grenades launch as rigidbodies along StartForward at the record speed with no spin;
            // after that physics moves them and DoUpdate leaves them alone.
            if (ItemBullet.DbRecord.trajectory_id.Value == (int) MMO.Common.Constants.TrajectoryType.Grenade)
            {
                transform.rotation = Quaternion.LookRotation(ItemBullet.StartForward);
                Rigidbody rb = GetComponent<Rigidbody>();
                rb.isKinematic = true;
                rb.isKinematic = false;
                rb.velocity = ItemBullet.StartForward * ItemBullet.DbRecord.speed.Value;
                rb.angularVelocity = Vector3.zero;
            }

            // The bullet stays in the queue until OnDetachItem or OnEnd removes it.
            UpdateQueue.AddToUpdateQueue(this);
            if (m_viewEffect != null)
            {
                {
                    // The particle velocity is set to the bullet's world velocity so the emitted
                    // particles travel with it.
                    var velocityOverLifetime = m_viewEffect.velocityOverLifetime;
                    velocityOverLifetime.enabled = true;
                    velocityOverLifetime.x = transform.forward.x * ItemBullet.DbRecord.speed.Value;
                    velocityOverLifetime.y = transform.forward.y * ItemBullet.DbRecord.speed.Value;
                    velocityOverLifetime.z = transform.forward.z * ItemBullet.DbRecord.speed.Value;
                    velocityOverLifetime.space = ParticleSystemSimulationSpace.World;
                }
            }

            if (m_trailEffect != null)
            {
                var velocityOverLifetime = m_trailEffect.velocityOverLifetime;
                velocityOverLifetime.enabled = true;
                velocityOverLifetime.x = transform.forward.x * ItemBullet.DbRecord.speed.Value;
                velocityOverLifetime.y = transform.forward.y * ItemBullet.DbRecord.speed.Value;
                velocityOverLifetime.z = transform.forward.z * ItemBullet.DbRecord.speed.Value;
                velocityOverLifetime.space = ParticleSystemSimulationSpace.World;
            }
        }

        protected override void OnDetachItem()
        {
            base.OnDetachItem();

            Item.Moved -= Item_Moved;
            Item.LookingTo -= Item_LookingTo;
            // Detaching always runs Explosion. If the bullet already exploded, that call only
            // clears particles again and cancels the sweep.
            Explosion(transform.position);

            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        protected override void OnCollision(Collision col)
        {
            // Only the first contact point is used as the hit position.
            OnHit(col.collider, col.contacts[0].point);
        }

        protected void OnHit(Collider col, Vector3 vPos)
        {
            if (Item == null)
            {
                return;
            }
            // Grenades ignore hits unless m_destroyOnCollision is set, and then they explode like
            // other bullets.
            if (!m_destroyOnCollision && ItemBullet.DbRecord.trajectory_id.Value ==
                (int) MMO.Common.Constants.TrajectoryType.Grenade)
            {
                return;
            }
            {
                // Bullet types other than SIMPLE and MINE do nothing on a hit.
                if (ItemBullet.DbRecord.bullet_type_id.Value == (int)MMO.DbProxy.StaticData.EBulletType.SIMPLE)
                {
                    // The hit item's view is searched for on the collider first, then on its
                    // parent.
                    ItemView targetItemView = col.GetComponent<ItemView>();
                    if (targetItemView == null)
                    {
                        if (col.gameObject.transform.parent != null)
                        {
                            targetItemView = col.gameObject.transform.parent.GetComponent<ItemView>();
                        }
                    }

                    if (targetItemView != null)
                    {
                        if (targetItemView.Item != null)
                        {
                            if (ItemBullet.Caster != null)
                            {
                                // A bullet never hits its own caster; that hit is dropped with no
                                // explosion.
                                if (targetItemView.Item.Id == ItemBullet.Caster.Id)
                                {
                                    return;
                                }
                            }
                        }
                    }

                    if (targetItemView != null)
                    {
                        // The hit effect faces back along the flight line and lasts 5 s. It spawns
                        // only when an item view was hit, while Explosion runs for any hit.
                        Vector3 dir = -transform.forward;
                        dir.Normalize();

                        if (m_hitExplosionEffect != null)
                        {
                            var explosionEffect = Factory.Instance.SpawnEffect(m_hitExplosionEffect, vPos,
                                Quaternion.LookRotation(dir), 5.0f);
                        }
                    }

                    Explosion(vPos);
                }
                else if (ItemBullet.DbRecord.bullet_type_id.Value == (int)MMO.DbProxy.StaticData.EBulletType.MINE)
                {
                    ItemView targetItemView = col.GetComponent<ItemView>();
                    if (targetItemView == null)
                    {
                        if (col.transform.parent != null)
                        {
                            targetItemView = col.transform.parent.GetComponent<ItemView>();
                        }
                    }
                    // A mine explodes at its own position, and only when touched by an item of
                    // another team.
                    if (targetItemView != null)
                    {
                        if (targetItemView.Item != null)
                        {
                            if (targetItemView.Item.Team != ItemBullet.Team)
                            {
                                Explosion(transform.position);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 手雷爆炸
        /// </summary>
        void ExplosionGrenate(Vector3 pos)
        {
            // Reports one explosion for each live enemy player with a clear line to the blast. If
            // none qualify, a single report with target -1 still records the blast.
            bool bExplosion = false;
            System.Collections.Generic.List<ForeignPlayer> reported = new System.Collections.Generic.List<ForeignPlayer>();
            var cs = Physics.OverlapSphere(pos, ItemBullet.DbRecord.explosion_radius.Value, m_mask.value);
            if (cs != null)
            {
                foreach (var c in cs)
                {
                    // Players are found through the collider's attached rigidbody, so colliders
                    // without one are skipped.
                    if (c.attachedRigidbody == null) continue;
                    var player = c.attachedRigidbody.GetComponent<ForeignPlayer>();
                    if (player == null) continue;
                    if (player.State != MMO.Common.EItemStates.Live) continue;
                    // Enemy means a team that differs from the local player's team.
                    if (player.Item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team) continue;
                    // A player with several colliders is reported once.
                    if (reported.Contains(player)) continue;
                    
                    RaycastHit hitInfo;
                    // A ray toward the player's body center, tested against the Default layer only
                    // and limited to the radius, checks line of sight; any Default hit shields the
                    // player.
                    Ray ray = new Ray(pos, player.View.m_bodyRenderer.bounds.center - pos);
                    if (!Physics.Raycast(ray, out hitInfo, ItemBullet.DbRecord.explosion_radius.Value, 1 << LayerMask.NameToLayer("Default")))
                    {
                        Core.Game.Instance.NetGame.Avatar.TryCreateExplosion(pos, Item.Id, player.Item.Id, ItemBullet.WeaponDbId);
                        bExplosion = true;
                        reported.Add(player);
                    }
                }
            }
            if (!bExplosion)
            {
                Core.Game.Instance.NetGame.Avatar.TryCreateExplosion(pos, Item.Id, -1, ItemBullet.WeaponDbId);
            }
        }

        private void Explosion(Vector3 vPos)
        {
            // The effect spawns only on the first call, one unit back along the flight line from
            // the point, and lasts 7 s.
            if (!m_bExplosion && m_explosionEffect != null)
            {
                Factory.Instance.SpawnEffect(m_explosionEffect, vPos - transform.forward,
                    Quaternion.Euler(90, 0, 0), 7.0f);
            }

            // Only the owner's client reports damage: grenades go through the radius search, and
            // other bullets send a single explosion with target -1.
            if (!m_bExplosion && Item != null && Item.IsMine)
            {
                if (ItemBullet.DbRecord.trajectory_id.Value == (int) MMO.Common.Constants.TrajectoryType.Grenade)//手雷会爆炸伤害，另外处理
                {
                    ExplosionGrenate(vPos);
                }
                else
                {
                    Core.Game.Instance.NetGame.Avatar.TryCreateExplosion(vPos, Item.Id, -1,
                        ItemBullet.WeaponDbId);
                }
            }
            else if (Item != null)
            {
                // For other players' bullets cast by an AI user, a BulletEvent request is sent
                // once, with the blast position as both points.
                var caster = ItemBullet.Caster;
                if (caster != null)
                {
                    if (!m_bExplosion)
                    {
                        if (caster.IsAiUser)
                        {
                            MMO.Client.Unity.Operations.Cl2Sv_AiRequest.SendRequest(Core.Game.Instance.NetGame, Item.Id,
                                MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType.BulletEvent,
                                vPos, vPos, null);
                        }
                    }
                }
            }

            CancelInvoke("CheckBulletCollision");

            // Every later call sees this flag, so it skips the effect and the reports but still
            // clears the particles.
            m_bExplosion = true;

            if (m_viewEffect != null)
            {
                // Only the first 10 live particles are read, and a zero remaining lifetime ends
                // each of them.
                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[10];
                int count = m_viewEffect.GetParticles(particles);
                if (count > 0)
                {
                    for (int c = 0; c < count; c++)
                    {
                        particles[c].remainingLifetime = 0;
                    }
                    m_viewEffect.SetParticles(particles, count);
                }
            }

            if (m_trailEffect != null)
            {
                // The trail stops drifting, and up to 10 of its particles become fully
                // transparent.
                var velocityOverLifetime = m_trailEffect.velocityOverLifetime;
                velocityOverLifetime.enabled = true;
                velocityOverLifetime.x = 0;
                velocityOverLifetime.y = 0;
                velocityOverLifetime.z = 0;
                velocityOverLifetime.space = ParticleSystemSimulationSpace.World;

                ParticleSystem.Particle[] particles = new ParticleSystem.Particle[10];
                int count = m_trailEffect.GetParticles(particles);
                if (count > 0)
                {
                    for (int c = 0; c < count; c++)
                    {
                        particles[c].color = new Color(0, 0, 0, 0);
                    }
                    m_trailEffect.SetParticles(particles, count);
                }
            }
        }

        private void Item_Moved(MMO.Client.Unity.Item item, MMO.Common.NetData.ItemMoved moved)
        {
            // Stores the current position each time the item reports a move.
            m_vOldPos = transform.position;
        }

        private void Item_LookingTo(MMO.Client.Unity.Item item, Vector3 point)
        {
        }
    }
}
