// Stand-in for the game's custom shadow renderer (a renderer is not rebuilt): it keeps the camera
// and light it renders for; nothing is drawn.
using UnityEngine;

namespace Shadows
{
    /// <summary>
    /// Marks the light whose shadows a camera renders.
    /// </summary>
    public class ShadowCollector : MonoBehaviour
    {
    }

    public class ShadowController
    {
        private readonly ShadowCollector m_collector;

        public ShadowController(ShadowCollector collector)
        {
            m_collector = collector;
        }

        public Camera ViewCamera { get; private set; }
        public Light Light { get; private set; }

        public void SetViewCamera(Camera camera, Light light)
        {
            ViewCamera = camera;
            Light = light;
        }

        public void ClearViewCamera(Camera camera)
        {
            if (ViewCamera == camera)
            {
                ViewCamera = null;
                Light = null;
            }
        }

        public void Render()
        {
        }

        public void Destroy()
        {
            ViewCamera = null;
            Light = null;
        }
    }
}
