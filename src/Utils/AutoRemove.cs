/*
 * Destroys its own GameObject m_time seconds after Start runs.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace Utils
{
    public class AutoRemove : MonoBehaviour
    {
        public float m_time;
        IEnumerator     Start()
		{
            yield return new WaitForSeconds(m_time);
            Destroy(gameObject);
        }
    }
}
