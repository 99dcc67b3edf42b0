/*
 * Drives the look and sound of a weapon: particle bursts, a looping sound, laser line renderers
 * and a ground impact prefab. A caller brackets firing with BeginFire and EndFire and calls
 * OnShoot for each shot. Setting MaxDist stretches bullet particle lifetimes and laser end points
 * to a range. BeginFire and EndFire start coroutines on each line renderer that grow its width, or
 * shrink it or fade a material alpha, and both move the line's far end back to the origin when
 * done. InFire records whether a fire bracket is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MMO.Common;
using Utils;
namespace Core.Weapon
{
    public class WeaponViewEffect : MonoBehaviour
    {
        public bool m_synchWithShoot = false;
        public ParticleSystem[] m_particles;
        public Utils.SoundLooper m_sound;
        public ParticleSystem[] m_bullets;
        public LineRenderer[] m_lines;
        public bool m_linesStartAnim = true;
        public bool m_linesFadeAnim = false;
        public float m_linesEndAnimTime = 0.2f;
        public Transform m_groundExplosion;
        public bool m_localSpace = true;
        public bool InFire
        {
            get; private set;
        }
        public float MaxDist
        {
            set
            {
                // Lifetime is distance divided by speed, so bullets die at the range: a value of
                // 50 with start speed 100 gives a multiplier of 0.5. With no positive start speed,
                // the speed comes from the velocity-over-lifetime constants instead, so (0, 0, 25)
                // gives 2.
                foreach (var b in m_bullets)
                {
                    var main = b.main;
                    if (b.main.startSpeed.constant > 0)
                    {
                        main.startLifetimeMultiplier = value / b.main.startSpeed.constant;
                    }
                    else
                    {
                        var velModif = b.velocityOverLifetime;
                        Vector3 vel = new Vector3(velModif.x.constant, velModif.y.constant, velModif.z.constant);
                        main.startLifetimeMultiplier = value / vel.magnitude;
                    }
                }
                // Lasers run along local +Z, so point 1 and every child of the line's transform
                // are placed at the range.
                Vector3 pos = new Vector3(0, 0, value);
                foreach (var line in m_lines)
                {
                    line.SetPosition(1, pos);
                    for (int i = 0; i < line.transform.childCount; ++i)
                    {
                        line.transform.GetChild(i).localPosition = pos;
                    }
                }
            }
        }
        public void BeginFire()
        {
            this.InFire = true;
            if (m_linesStartAnim)
            {
                foreach (var line in m_lines)
                {
                    StartCoroutine(AnimateLaserStart(line));
                }
            }
        }
        public void OnShoot()
        {
            foreach (var p in m_particles)
            {
                // Only systems with at least one burst are handled, and the count comes from the
                // first burst. The int Random.Range excludes its maximum, so min 2 and max 5 gives
                // 2, 3 or 4, and min 0 with max 1 would always give 0, which is why a maximum of 1
                // is forced to one particle.
                if (p.emission.burstCount > 0)
                {
                    ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[p.emission.burstCount];
                    p.emission.GetBursts(bursts);
                    int count = Random.Range((int)bursts[0].minCount, (int)bursts[0].maxCount);
                    if (bursts[0].maxCount == 1)
                    {
                        count = 1;
                    }
                    // A stopped system is started with Play, which fires its own bursts, so the
                    // computed count is emitted only when the system is already playing.
                    if (!p.isPlaying)
                    {
                        p.Play();
                    }
                    else
                    {
                        p.Emit(count);
                    }
                }
            }
            // Bullet systems follow the same burst rule as the effect particles above.
            foreach (var p in m_bullets)
            {
                if (p.emission.burstCount > 0)
                {
                    ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[p.emission.burstCount];
                    p.emission.GetBursts(bursts);
                    int count = Random.Range((int)bursts[0].minCount, (int)bursts[0].maxCount);
                    if (bursts[0].maxCount == 1)
                    {
                        count = 1;
                    }
                    if (!p.isPlaying)
                    {
                        p.Play();
                    }
                    else
                    {
                        p.Emit(count);
                    }

                }
            }
            if (m_sound != null)
            {
                m_sound.PlayOnce(true, 0);
            }
        }
        public void CreareHitEffect(int chankId, RaycastHit hit, Vector3 vRayDir)
        {
        }
        /// <summary>
        /// Does nothing without a prefab; otherwise the copy faces along the surface normal at the
        /// hit point and is destroyed after 2 seconds.
        /// </summary>
        public void CreareGroundEffect(RaycastHit hit, Vector3 vRayDir)
        {
            if (m_groundExplosion != null)
            {
                Transform explosion = GameObject.Instantiate(m_groundExplosion);
                explosion.position = hit.point;
                explosion.forward = hit.normal;

                GameObject.Destroy(explosion.gameObject, 2);
            }
        }
        /// <summary>
        /// Particles stop emitting but live ones finish, and every line gets the end animation
        /// whatever the start setting was. The returned value is a constant 2.
        /// </summary>
        public float EndFire()
        {
            this.InFire = false;
            float time = 0;
            foreach (var p in m_particles)
            {
                if (time < p.main.duration) time = p.main.duration;
                p.Stop(false, ParticleSystemStopBehavior.StopEmitting);
            }
            if (m_sound != null)
            {
                m_sound.Stop();
            }
            foreach (var line in m_lines)
            {
                StartCoroutine(AnimateLaserEnd(line));
            }
            return 2;

        }
        /// <summary>
        /// Width ramps linearly from 0 to 3 over 0.2 s, so 0.1 s in gives 1.5. The loop breaks on
        /// the first frame past 0.2 s, so the last width set can slightly exceed 3.
        /// </summary>
        IEnumerator AnimateLaserStart(LineRenderer laser)
        {
            float timeStart = Time.time;
            while (true)
            {
                laser.widthMultiplier = (Time.time - timeStart) / 0.2f * 3;

                if (Time.time - timeStart > 0.2f)
                {

                    break;
                }
                yield return null;
            }
            laser.SetPosition(1, Vector3.zero);
        }
        /// <summary>
        /// The one-frame wait lets the first pass see elapsed time above zero. Width or the
        /// material's _Alpha falls from 1 to 0 over m_linesEndAnimTime; with the default 0.2 s,
        /// 0.05 s in gives 0.75. Alpha is reset to 1 at the end so the next firing starts opaque.
        /// </summary>
        IEnumerator AnimateLaserEnd(LineRenderer laser)
        {
            float timeStart = Time.time;
            yield return null;
            int alphaId = Shader.PropertyToID("_Alpha");
            while (true)
            {
                float timedif = (Time.time - timeStart);
                if (timedif > 0 && !m_linesFadeAnim)
                    laser.widthMultiplier = 1 - timedif / m_linesEndAnimTime;
                else if (timedif > 0 && m_linesFadeAnim)
                {
                    laser.material.SetFloat(alphaId, 1 - timedif / m_linesEndAnimTime);
                }


                if (Time.time - timeStart > m_linesEndAnimTime)
                {

                    break;
                }
                yield return null;
            }
            laser.SetPosition(1, Vector3.zero);
            laser.material.SetFloat(alphaId, 1);
        }
    }
}
