// Stand-in for the game's custom shadow renderer: the camera and light
// it is given are not drawn for; nothing is drawn.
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
        public ShadowController(ShadowCollector collector)
        {
        }

        public void SetViewCamera(Camera camera, Light light)
        {
        }

        public void ClearViewCamera(Camera camera)
        {
        }

        public void Render()
        {
        }

        public void Destroy()
        {
        }
    }
}
