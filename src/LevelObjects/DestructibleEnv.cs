/*
 * Props that can be knocked down register with the game's pool on Start and switch themselves off,
 * and the pool enables them when the local player is near. Each enable starts a coroutine chosen
 * by m_eMoveMode, which watches or moves the prop and destroys it with m_deathEffect once a limit
 * is passed. Entering a Player-tagged trigger also destroys it. OnDestroy unregisters it from the
 * pool unless the game reports the pool as released.
 */
using System.Collections;
using System.Collections.Generic;
using EntryPoint;
using MMO.Utility;
using UnityEngine;
using Utils;

namespace LevelObjects
{
    [RequireComponent(typeof(BoxCollider))]
    public class DestructibleEnv : MonoBehaviour
    {
        private void Start()
        {
            Core.Game.Instance.DestructibleEnvPool.Add(this);

            // The prop starts hidden; DestructibleEnvPoolObj turns it on only while its cell is
            // near the local player.
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            // Removal is skipped once the game reports the pool as released.
            if (!Core.Game.Instance.DestructibleEnvPoolObjReleased)
            {
                Core.Game.Instance.DestructibleEnvPool.Remove(this);
            }
        }

        public int CellPosX { get; private set; }
        public int CellPosY { get; private set; }
        public MoveMode m_eMoveMode;
        public float m_fSpeed;
        public float m_fMoveDist;
        public Transform m_deathEffect;
        public bool m_bRest;
        // Where a random walk first started; later enables keep walking round it.
        private Vector3? m_vWalkStartPos;

        public void SetCellPos(int x, int y)
        {
            // Stores the grid cell that Add chose, so Remove can find the cell's list.
            CellPosX = x;
            CellPosY = y;
        }

        /// <summary>
        /// Deactivation stops running coroutines, so each enable starts the mode's coroutine again.
        /// </summary>
        void OnEnable()
        {

            if (m_bRest)
            {
                GetComponent<Rigidbody>().Sleep();
            }

            if (m_eMoveMode == MoveMode.RANDOM_WALK)
            {
                StartCoroutine(AnimateRandomWalk());
            }
            if (m_eMoveMode == MoveMode.TREE)
            {
                StartCoroutine(AnimateRandomTree());
            }

            if (m_eMoveMode == MoveMode.NONE)
            {
                GetComponent<Rigidbody>().Sleep();
            }

            if (m_eMoveMode == MoveMode.WATER_TOWER)
            {
                StartCoroutine(AnimateWaterTower());
            }
        }

        IEnumerator AnimateWaterTower()
        {
            yield return null;
            while (true)
            {
                yield return new WaitForSeconds(0.2f);
                
                // Checked every 0.2 s: once the tower sinks below a height of 4.5, it is replaced
                // by the death effect for 8 s and destroyed.
                if (transform.position.y < 4.5f)
                {
                    Factory.Instance.SpawnEffect(
                        m_deathEffect,
                        transform.position,
                        transform.rotation, 8);
                    AppEntry.DestroyGameObject(gameObject, 0);
                }
            }
        }

        IEnumerator AnimateRandomTree()
        {
            // Start position and up axis are captured on each enable, so the limits are measured
            // from where the tree stood when it was last enabled.
            Vector3 vStartPos = transform.position;
            Vector3 vStartAngles = transform.up;
            GetComponent<Rigidbody>().Sleep();
            float fTimeDelay = Random.Range(0.3f, 0.5f);

            yield return null;

            while (true)
            {
                yield return new WaitForSeconds(fTimeDelay);

                float fAnglDif = Vector3.Angle(vStartAngles, transform.up);
                // The tree is destroyed once it shifts more than 4 units along x or z, or tilts
                // more than 45 degrees. The check interval of 0.3 to 0.5 s is picked once per run.
                if (Mathf.Abs(vStartPos.x - transform.position.x) > 4.0f ||
                    Mathf.Abs(vStartPos.z - transform.position.z) > 4.0f || fAnglDif > 45.0f)
                {
                    Factory.Instance.SpawnEffect(m_deathEffect, 
                        transform.position, transform.rotation,5);
                    AppEntry.DestroyGameObject(this.gameObject, 0);
                    break;
                }
            }
        }

        IEnumerator AnimateRandomWalk()
        {
            if (!m_vWalkStartPos.HasValue)
                m_vWalkStartPos = transform.position;
            Vector3 vStartPos = m_vWalkStartPos.Value;
            Vector3 vDir = new Vector3(
                Random.Range(-1.0f, 1.0f),
                0,
                Random.Range(-1.0f, 1.0f)
                );
            vDir.Normalize();
            transform.rotation = Quaternion.LookRotation(vDir);
            float fOldDirChangeTime = Time.time;
            yield return null;

            while (true)
            {
                yield return new WaitForSeconds(0.07f);
                // The prop steps m_fSpeed units every 0.07 s, so a speed of 0.1 gives about 1.4
                // units per second.
                transform.position = transform.position + vDir * m_fSpeed;
                {
                    // A new turn waits at least 0.5 s after the last one.
                    if (Time.time - fOldDirChangeTime > 0.5f)
                    {
                        // Past m_fMoveDist on x or z from the first start point, it pauses 2 to 4
                        // whole seconds (the integer Range excludes 5) and then walks back the
                        // opposite way.
                        if (Mathf.Abs(transform.position.x - vStartPos.x) > m_fMoveDist ||
                            Mathf.Abs(transform.position.z - vStartPos.z) > m_fMoveDist)
                        {
                            yield return new WaitForSeconds((float)Random.Range(2, 5));
                            vDir = -vDir;
                            transform.rotation = Quaternion.LookRotation(vDir);
                            fOldDirChangeTime = Time.time;
                        }
                        // A 3 in 100 chance per step pauses it for 1 to 3 s, after which it picks
                        // a fresh level direction.
                        if (Random.Range(0, 100) < 3)
                        {
                            yield return new WaitForSeconds(Random.Range(1f, 3f));
                            vDir = new Vector3(
                                Random.Range(-1.0f, 1.0f),
                                0,
                                Random.Range(-1.0f, 1.0f)
                                );
                            vDir.Normalize();
                            transform.rotation = Quaternion.LookRotation(vDir);
                            fOldDirChangeTime = Time.time;
                        }
                    }
                }
            }
        }

        void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.tag == "Player") 
            {
                // Trash with a death effect is destroyed at once and leaves the effect for 10 s
                // with its rigidbody stopped. Without an effect, the trash is destroyed after 10
                // s.
                if (m_eMoveMode == MoveMode.TRASH)
                {
                    if (m_deathEffect != null)
                    {
                        ObjectInPool objectInPool = Factory.Instance.SpawnEffect(
                            m_deathEffect, transform.position, transform.rotation,10);
                        if (objectInPool != null)
                        {
                            Rigidbody trashRigidbody = objectInPool.GetComponent<Rigidbody>();
                            if (trashRigidbody != null)
                            {
                                trashRigidbody.Sleep();
                                trashRigidbody.velocity = Vector3.zero;
                            }
                        }
                        AppEntry.DestroyGameObject(gameObject, 0);
                    }
                    else
                    {
                        AppEntry.DestroyGameObject(gameObject, 10);
                    }
                }
                else
                {
                    // Other modes are destroyed only when they have a death effect.
                    if (m_deathEffect != null)
                    {
                        Factory.Instance.SpawnEffect(m_deathEffect, transform.position, transform.rotation,5);
                        AppEntry.DestroyGameObject(gameObject, 0);
                    }   
                }
            }
        }
    }
}
