/*
 * Attaches a ShadowController to the camera on this object, renders it every frame, and tears it
 * down on disable or destroy. The controller exists only when a shadow collector is assigned and a
 * Camera component is present. Its light comes from the collector's object.
 */
using UnityEngine;

namespace Shadows
{
    public class CameraShadows : MonoBehaviour
    {
        public ShadowCollector defaultShadowCollector;

        private ShadowController _shadowController;
        private Camera _camera;

        private bool _isStarted;

        void Start()
        {
            _isStarted = true;

            Activate();
        }

        void OnEnable()
        {
            // Unity calls OnEnable before Start on the first enable, so the flag leaves activation
            // to Start then. Later re-enables rebuild the controller here.
            if (_isStarted)
            {
                Activate();
            }
        }

        void Update()
        {
            if (_shadowController != null)
                _shadowController.Render();
        }

        void OnDisable()
        {
            Deactivate();
        }

        void OnDestroy()
        {
            Deactivate();
        }

        private void Activate()
        {
            if (defaultShadowCollector != null)
            {
                _camera = GetComponent<Camera>();

                if (_camera != null)
                {
                    _shadowController = new ShadowController(defaultShadowCollector);
                    _shadowController.SetViewCamera(_camera, defaultShadowCollector.GetComponent<Light>());
                }
            }
        }

        /// <summary>
        /// Safe to call twice: OnDisable followed by OnDestroy finds the controller already null
        /// and only clears the camera.
        /// </summary>
        private void Deactivate()
        {
            if (_shadowController != null)
            {
                _shadowController.ClearViewCamera(_camera);
                _shadowController.Destroy();
                _shadowController = null;
            }

            _camera = null;
        }
    }
}
