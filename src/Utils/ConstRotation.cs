/*
 * Spins the object at a fixed rate, given in degrees per second for each axis, starting from its
 * rotation at Start and updating every 0.02 seconds. The angle is computed from the time elapsed
 * since Start rather than added each tick, so ticks skipped while the renderer is not visible lose
 * nothing. For example, a yangle of 90 gives +180 degrees on y after 2 seconds.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

namespace Utils
{
    public class            ConstRotation : MonoBehaviour
    {
        public float xangle;
        public float yangle;
        public float zangle;
        Vector3 vEl;
        Vector3 vAngl;
        float fOldTime;
        Renderer renderer;

        private void           Start()
        {
            renderer = GetComponent<Renderer>();
            fOldTime = Time.time;
            vEl = transform.localRotation.eulerAngles;
            vAngl = new Vector3(xangle, yangle, zangle);
            InvokeRepeating("UpdateRotation", 0.02f, 0.02f);
        }
        void UpdateRotation()
        {
            if (renderer != null && !renderer.isVisible)
                return;

            transform.localRotation = Quaternion.Euler(vEl + vAngl * (Time.time - fOldTime));
        }
    }
}
