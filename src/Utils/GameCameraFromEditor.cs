/*
 * A component with one inspector flag, m_bEnable, and Unity's Start, Update and OnDrawGizmos
 * hooks.
 */
using UnityEngine;

namespace Utils
{
    public class GameCameraFromEditor : MonoBehaviour
    {
        public bool m_bEnable;
        void Start()
        {

        }

        void OnDrawGizmos()
        {
            
        }
        void Update()
        {
            
        }
    }
}
