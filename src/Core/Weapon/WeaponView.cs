/*
 * Animates a weapon model while it fires. BeginFire starts a looping AnimateFire coroutine and
 * PlayFireAnimation a one-off one, and EndFire stops them all. m_animType chooses the motion.
 * PARTICLES has no branch in AnimateFire and is driven only by SetModuleActive, which needs the
 * particle array that Start collects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Weapon
{
    public enum EWeaponAnimationType
    {
        MOVE_BACK,
        SAW,
        ROTATE,
        HIDE,
        PARTICLES
    }

    public class WeaponView : MonoBehaviour
    {
        public Transform m_bulletSpawnPoint;
        public EWeaponAnimationType m_animType;
        public float m_animationPower;
        public float m_animationTime;

        public Transform m_animationElement;
        public Transform m_reflectModel;

        public Vector3 m_spawnElerAngles;
        public bool m_useBuletSpawnPointOffset;
        public Vector3 m_spawnPointOffset;

        public Vector3 m_slotOffset;

        ParticleSystem[] m_arParticles;
        bool m_sawSpinning;
        private void Start()
        {
            // Every child particle system starts inactive with its emission off, until
            // SetModuleActive(true) turns them on.
            if (m_animType == EWeaponAnimationType.PARTICLES)
            {
                m_arParticles = m_animationElement.GetComponentsInChildren<ParticleSystem>();
                foreach (var p in m_arParticles)
                {
                    p.gameObject.SetActive(false);
                    p.enableEmission = false;
                }
            }
        }

        public void Init(bool isRigth)
        {
            // Only mirrors the model; a call with false leaves the current scale as it is.
            if (m_reflectModel != null && isRigth)
                m_reflectModel.localScale = new Vector3(1f, 1f, -1f);
        }

        public void BeginFire()
        {
            this.StartCoroutine(AnimateFire(true));
        }

        public void EndFire()
        {
            // This stops every coroutine, including one-off fire animations that are still
            // running; an element hidden by HIDE is shown again.
            this.StopAllCoroutines();
            m_sawSpinning = false;
            if (m_animType == EWeaponAnimationType.HIDE)
                m_animationElement.gameObject.SetActive(true);
        }

        public void PlayFireAnimation()
        {
            this.StartCoroutine(AnimateFire(false));
        }

        public void SetModuleActive(bool active)
        {
            if (active)
            {
                foreach (var p in m_arParticles)
                {
                    p.gameObject.SetActive(true);
                    p.enableEmission = true;
                }
            }
            else
            {
                // Turning off only stops emission and leaves the objects active, so particles
                // already emitted can finish.
                foreach (var p in m_arParticles)
                {
                    p.enableEmission = false;
                }
            }
        }

        IEnumerator AnimateFire(bool loop)
        {
            // The animation starts one frame after the call.
            yield return null;

            if (m_animType == EWeaponAnimationType.MOVE_BACK)
            {
                Vector3 offset = new Vector3(m_animationPower, 0,0);
                float startTime = Time.time;
                
                while (true)
                {
                    // The recoil starts at rest when firing starts and reaches the full offset
                    // after m_animationTime.
                    transform.localPosition = Vector3.Lerp(Vector3.zero, offset, Mathf.PingPong(Time.time - startTime, m_animationTime) / m_animationTime);

                    if (!loop && Time.time - startTime > m_animationTime * 2f)
                    {
                        transform.localPosition = Vector3.zero;
                        yield break;
                    }

                    yield return null;
                }
            }

            if (m_animType == EWeaponAnimationType.SAW)
            {
                var saw = m_animationElement.GetChild(0);

                // The saw loops until EndFire, even for one-off fire animations; one that is
                // already spinning is not started again.
                if (m_sawSpinning)
                    yield break;
                m_sawSpinning = true;
                while (true)
                {
                    // The angle is −Time.time × m_animationTime, so here m_animationTime acts as
                    // degrees per second.
                    saw.localRotation = Quaternion.Euler(0f, 0f, -Time.time * m_animationTime);

                    yield return null;
                }
            }

            if (m_animType == EWeaponAnimationType.ROTATE)
            {
                // ROTATE only moves while looping; a one-off does nothing.
                while (loop)
                {
                    m_animationElement.localRotation = Quaternion.Euler(0, 0, Time.time * m_animationTime);
                    yield return null;
                }
            }

            if (m_animType == EWeaponAnimationType.HIDE)
            {
                // The element is hidden for m_animationTime seconds and then shown again.
                m_animationElement.gameObject.SetActive(false);

                yield return new WaitForSeconds(m_animationTime);

                m_animationElement.gameObject.SetActive(true);
            }
        }
    }
}
