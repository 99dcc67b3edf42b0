using System;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// An object that an ObjectsPool hands out and takes back: onAwake(true) when it is handed out,
    /// onAwake(false) when it goes back, hidden, after SetNoUse's delay.
    /// </summary>
    public class ObjectInPool : MonoBehaviour
    {
        /// <summary>Seconds after which a handed-out object goes back by itself; 0 keeps it.</summary>
        public float m_fAvtoDeleteTime;

        public Action<bool> onAwake;

        public bool InUse { get; private set; }

        internal void Wake()
        {
            InUse = true;
            gameObject.SetActive(true);
            if (onAwake != null)
            {
                onAwake(true);
            }
            if (m_fAvtoDeleteTime > 0)
            {
                SetNoUse(m_fAvtoDeleteTime);
            }
        }

        /// <summary>
        /// Gives the object back to its pool after the delay; a later call replaces the delay.
        /// </summary>
        public void SetNoUse(float fDelay)
        {
            CancelInvoke("Sleep");
            if (fDelay > 0)
            {
                Invoke("Sleep", fDelay);
            }
            else
            {
                Sleep();
            }
        }

        private void Sleep()
        {
            if (!InUse)
            {
                return;
            }
            InUse = false;
            if (onAwake != null)
            {
                onAwake(false);
            }
            gameObject.SetActive(false);
        }
    }
}
