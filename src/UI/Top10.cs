/*
 * Holds paired arrays of name and point labels; Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class Top10:MonoBehaviour
    {
        public Text[] m_names, m_points;

        void Start()
        {

        }

        void Update()
        {

        }
    }
}
