/*
 * Plays the assigned clip through m_player whenever a collision begins with an object on a layer
 * in m_collisionMask.
 */
using UnityEngine;

namespace Utils.Sound
{
    public class PhysHitSound: MonoBehaviour
    {
        public AudioSource m_player;
        public AudioClip m_sound;
        [SerializeField]
        public LayerMask m_collisionMask;

        private void OnCollisionEnter( Collision col )
        {
            // Shifting 1 by the layer index gives that layer's bit; an object on layer 8 tests bit
            // 256 of the mask.
            if ( ( 1 << col.gameObject.layer & m_collisionMask.value ) != 0 )
            {
                m_player.clip = m_sound;
                m_player.Play();
            }
        }
    }
}
