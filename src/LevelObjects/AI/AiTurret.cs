/*
 * Turret AI built on AiControll. On the controlling client it picks an enemy player in range with
 * a clear line of sight and turns the tower toward it. It sends the target position to the server
 * at most about every 0.07 s, and it fires weapon controller 0 once the muzzle is within 5° of the
 * target. Other clients only turn the tower toward the last point given to RequestLoock. Both
 * paths aim 1 unit above the stored point and turn at most m_rotateSpeed degrees per second.
 */
using UnityEngine;
using MMO.Common.Operations;
using MMO.Common;
using Core;
using MMO.Client.Unity.Operations;

namespace LevelObjects.AI
{
    public class AiTurret : AiControll
    {
        public float m_attackRadius;
        public float m_rotateSpeed;
        public float m_maxVerticaleAngle;
        public float m_minVerticaleAngle;
        public Transform m_tower;
        public Transform m_animation;
        public LayerMask m_targetRaycastMask;
        public LayerMask m_rayWaponMask;
        public Transform m_destroyEffect;
        ForeignPlayer m_activeTarget = null;
        float m_oldFindTargetTime = 0;
        float m_oldSendTargetPosTime = 0;
        Vector3 m_oldTargetPos = Vector3.zero;

        /// <summary>
        /// The destroy effect spawns where the turret was and is removed after 4 seconds.
        /// </summary>
        void OnDestroy()
        {
            Transform effect = GameObject.Instantiate(m_destroyEffect, transform.position, Quaternion.identity);
            Destroy(effect.gameObject, 4);
        }
        /// <summary>
        /// Only the controlling client equips the weapon with the ray mask. The stored "initlook"
        /// direction becomes a point 10 units out from the tower, so the turret starts facing that
        /// way.
        /// </summary>
        protected override void OnStart()
        {
            if (LocalControlled)
            {

                m_owner.WeaponControllers[0].Equipped(m_owner.View.m_activeWeapon.transform, m_rayWaponMask);
            }
            Mathv.Vec3 saveDir = m_owner.Item.Property["initlook"] as Mathv.Vec3;


            RequestLoock(m_tower.position + new Vector3(saveDir.x, saveDir.y, saveDir.z) * 10);
        }
        /// <summary>
        /// The point is only stored and is always accepted; OnUpdate turns the tower toward it each
        /// frame.
        /// </summary>
        public override bool RequestLoock(Vector3 point)
        {
            m_oldTargetPos = point;
            return true;
        }
        protected override void OnUpdate()
        {
            if (!LocalControlled)
            {
                // For example, at 90 degrees per second and a 0.02 s frame, the tower turns at
                // most 1.8° this frame.
                m_tower.rotation = Quaternion.RotateTowards(m_tower.rotation,
                                                     Quaternion.LookRotation(m_oldTargetPos + Vector3.up * 1 - m_tower.position, Vector3.up)
                                                     , m_rotateSpeed * Time.deltaTime);
                return;
            }

            // FindNewTarget runs at most once per second, so m_activeTarget can stay null for up
            // to a second after losing a target.
            if (!IsValidTarget(m_activeTarget))
            {
                m_activeTarget = null;
                FindNewTarget();
            }
            if (m_activeTarget != null)
            {
                m_oldTargetPos = m_activeTarget.transform.position;
                // The 0.07 s throttle caps rotate requests at about 14 per second.
                if (Time.time - m_oldSendTargetPosTime > 0.07f)
                {
                    m_oldSendTargetPosTime = Time.time;
                    MMO.Client.Unity.Operations.Cl2Sv_AiRequest.SendRequest(
                      Game.Instance.NetGame, m_owner.Item.Id,
                      MMO.Common.Operations.Cl2Sv_AiRequest.EAiReqType.TurretRotate, m_oldTargetPos, m_oldTargetPos, null);
                }

            }

            Debug.DrawLine(m_oldTargetPos + Vector3.up * 1, m_tower.position, Color.red, 1);
            m_tower.rotation = Quaternion.RotateTowards(m_tower.rotation,
                                                 Quaternion.LookRotation(m_oldTargetPos + Vector3.up * 1 - m_tower.position, Vector3.up)
                                                 , m_rotateSpeed * Time.deltaTime);
            if (m_activeTarget != null)
            {
                Vector3 dir = m_oldTargetPos + Vector3.up * 1 - m_owner.WeaponControllers[0].BulletSpawnPoint.position;
                // The ray target is placed along the muzzle's forward at the target's distance, so
                // shots follow the barrel rather than the exact target. While firing, the
                // animation transform spins around local Z at 10° per second.
                if (Vector3.Angle(m_owner.WeaponControllers[0].BulletSpawnPoint.forward, dir) < 5)
                {
                    m_owner.WeaponControllers[0].SetRayTargetPoint(m_owner.WeaponControllers[0].BulletSpawnPoint.position + m_owner.WeaponControllers[0].BulletSpawnPoint.forward * dir.magnitude);
                    m_owner.WeaponControllers[0].BeginFire();
                    m_animation.localRotation = m_animation.localRotation * Quaternion.Euler(0, 0, Time.deltaTime * 10);
                }
                else
                {
                    m_owner.WeaponControllers[0].EndFire(false);

                }
            }
            else
            {
                m_owner.WeaponControllers[0].EndFire(false);
            }
        }
        /// <summary>
        /// The scan keeps player items in the Normal state that have a scene object on exactly the
        /// "other player" layer and lie within the attack radius. The first one that also passes
        /// IsValidTarget is taken, not the nearest.
        /// </summary>
        void FindNewTarget()
        {
            if (Time.time - m_oldFindTargetTime < 1)
                return;
            m_oldFindTargetTime = Time.time;
            foreach (var valuePair in Game.Instance.NetGame.Items[EItemType.Player])
            {
                if (valuePair.Value.State != EItemStates.Normal)
                    continue;
                ItemUserData data = (valuePair.Value.UserData as ItemUserData);
                if (data.m_unityObject == null)
                    continue;
                if ((1 << data.m_unityObject.gameObject.layer) != LayerMask.GetMask("other player"))
                    continue;
                if (Vector3.Distance(data.m_unityObject.position, transform.position) > m_attackRadius)
                    continue;
                ForeignPlayer player = data.m_unityObject.GetComponent<ForeignPlayer>();
                if (player != null && player.Item != m_owner.Item && IsValidTarget(player))
                {
                    m_activeTarget = player;
                    return;
                }
            }
        }
        /// <summary>
        /// Rejects null, same-team, non-Normal and out-of-range targets. It also rejects any target
        /// where a ray from weapon slot 0 to 1 unit above the target hits m_targetRaycastMask.
        /// </summary>
        bool IsValidTarget(ForeignPlayer target)
        {
            if (target == null)
                return false;
            if (target.Item.Team == this.m_owner.Item.Team)
                return false;
            if (target.Item.State != EItemStates.Normal)
                return false;
            if (Vector3.Distance(target.transform.position, transform.position) > m_attackRadius)
                return false;
            Vector3 distaceToTargetNorm = (target.transform.position - transform.position);
            distaceToTargetNorm.Normalize();
            float turretAngle = Vector3.Angle(distaceToTargetNorm, Vector3.up);
            Vector3 rayStart = m_owner.View.m_weaponSlots[0].transform.position;
            Vector3 raydir = target.transform.position + Vector3.up - m_owner.View.m_weaponSlots[0].transform.position;
            if (Physics.Raycast(rayStart, raydir.normalized, raydir.magnitude, m_targetRaycastMask.value))
            {
                return false;
            }
            return true;
        }
    }
}
