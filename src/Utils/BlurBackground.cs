/*
 * Shows a blurred snapshot of the screen behind a UI panel. Each time the object is enabled, it
 * hides the RawImage target and sets the child group's alpha to zero. A coroutine then grabs the
 * finished frame, shrinks it to quarter size and blurs it over several passes with a shared
 * cone-tap material. The result is shown on the target, and the children are made visible again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

namespace Utils
{
    public class BlurBackground : MonoBehaviour
    {
        /// <summary>
        /// Static, so all instances share one material. It is created on first use and flagged
        /// DontSave so it is not saved with the scene.
        /// </summary>
        private static Material m_Material = null;
        public RawImage m_target;
        public CanvasGroup m_childrens;
        
        public int iterations = 3;
        public float blurSpread = 0.2f;

        private void        OnEnable()
        {
            if (m_target == null)
                m_target = GetComponent<RawImage>();

            // Hidden first so the grabbed frame does not include the old blur or the panel's
            // children.
            m_target.enabled = false;
            m_childrens.alpha = 0.0f;
            StartCoroutine(UpdateTarget());
        }
        IEnumerator UpdateTarget()
        {
            // ReadPixels must run after rendering has finished, which is why the coroutine waits
            // for the end of the frame.
            yield return new WaitForEndOfFrame();
            Texture2D backBuffer = new Texture2D(Screen.width, Screen.height);
            Rect textureRect = new Rect(0, 0, Screen.width, Screen.height);

            backBuffer.ReadPixels(textureRect, 0, 0);
            backBuffer.Apply();

            // A new render texture is made each time the object is enabled; the one made before is
            // destroyed when it is replaced.
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 0);
            rt.filterMode = FilterMode.Bilinear;
            Blur(backBuffer, rt);


            UnityEngine.Object.Destroy(backBuffer);

            if (m_target.texture is RenderTexture)
                UnityEngine.Object.Destroy(m_target.texture);
            m_target.texture = rt;
            m_target.enabled = true;
            m_childrens.alpha = 1.0f;
        }

        protected Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = new Material(Shader.Find("Hidden/BlurEffectConeTap"));
                    m_Material.hideFlags = HideFlags.DontSave;
                }
                return m_Material;
            }
        }

        // Performs one blur iteration.
        public void FourTapCone(RenderTexture source, RenderTexture dest, int iteration)
        {
            // The offset widens with each pass. With the default blurSpread of 0.2, passes 0, 1
            // and 2 use offsets of 0.5, 0.7 and 0.9.
            float off = 0.5f + iteration * blurSpread;
            Graphics.BlitMultiTap(source, dest, material,
                                  new Vector2(-off, -off),
                                  new Vector2(-off, off),
                                  new Vector2(off, off),
                                  new Vector2(off, -off)
            );
        }


        // Downsamples the texture to a quarter resolution.
        private void DownSample4x(Texture source, RenderTexture dest)
        {
            float off = 1.0f;
            Graphics.BlitMultiTap(source, dest, material,
                                  new Vector2(-off, -off),
                                  new Vector2(-off, off),
                                  new Vector2(off, off),
                                  new Vector2(off, -off)
            );
        }
        void Blur(Texture source, RenderTexture destination)
        {
            // Quarter size on each axis, so 1920x1080 becomes 480x270; integer division drops any
            // remainder.
            int rtW = source.width / 4;
            int rtH = source.height / 4;
            RenderTexture buffer = RenderTexture.GetTemporary(rtW, rtH, 0);

            // Copy source to the 4x4 smaller texture.
            DownSample4x(source, buffer);

            // Blur the small texture
            for (int i = 0; i < iterations; i++)
            {
                // Each pass reads the previous buffer into a fresh temporary and then returns the
                // old one, so only one temporary is held between passes.
                RenderTexture buffer2 = RenderTexture.GetTemporary(rtW, rtH, 0);
                FourTapCone(buffer, buffer2, i);
                buffer.Release();
                RenderTexture.ReleaseTemporary(buffer);
                buffer = buffer2;
            }


            // Stretches the small blurred buffer over the full-size destination.
            Graphics.Blit(buffer, destination);
            buffer.Release();
            RenderTexture.ReleaseTemporary(buffer);
        }
    }
}
