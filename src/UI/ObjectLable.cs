/*
 * Floating label kept over a unit's Anchore transform on screen. It shows health with a trailing
 * bar, a targeting lock and an emoji bubble, plus a near or far view chosen by camera distance.
 * Enemy labels that haven't been hit or shown an emoji recently fade out. SetHpProgress opens a
 * damage window, and LateUpdate closes it after one second by animating the trailing bar down
 * through AnimateOldHp. The label destroys its own object once Anchore is null.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using EntryPoint;
using System.Collections.Generic;

namespace UI
{
    /// <summary>
    /// 单位头顶上蓝条
    /// </summary>
    public class ObjectLable : MonoBehaviour
    {
        public Text m_name;
        public Transform m_content;

        public Image m_hpProgress;
        public Image m_hp;
        public Image m_OldHpProgress;

        public Color m_friendColor;
        public Color m_enamyColor;

        public Image m_targetMask;
        public Image m_targetLock;
        public Image m_emojiCloud;
        public Image m_emojiView;

        public Transform m_higthDistView;
        public Transform m_higthDistViewEnamy;

        public Image m_higthDistViewEnamyHp;
        public Text m_higthDistViewEnamyName;
        public Transform m_lowDistView;
        public Image m_levelIconMin;
        public Image m_levelIconMax;
        public CanvasGroup m_canvasGroup;

        /// <summary>
        /// Time of the first hit in the current damage window; m_inDown is true while that window
        /// is open.
        /// </summary>
        private float m_beginDamageTime;
        private bool m_inDown;
        /// <summary>
        /// Starts true, so the first assignment of true to IsEnemy leaves the prefab's name and bar
        /// colors.
        /// </summary>
        private bool m_bIsEnemy = true;

        /// <summary>
        /// 设置位置
        /// </summary>
        public Transform Anchore
        {
            get;
            set;
        }

        public bool LocalPlayer
        {
            // Whatever value is assigned, the name is hidden and the bar takes the friend color.
            set
            {
                m_name.gameObject.SetActive(false);
                this.m_hpProgress.color = m_friendColor;
            }
        }

        public int Level
        {
            set
            {
                // Levels at or past the number of level icons are ignored and keep the current
                // sprites.
                if (value >= LevelObjects.Factory.Instance.m_levelIcons.Length)
                {
                    return;
                }

                m_levelIconMin.sprite = LevelObjects.Factory.Instance.m_levelIcons[value];
                m_levelIconMax.sprite = LevelObjects.Factory.Instance.m_levelIcons[value];
            }
        }

        public bool IsEnemy
        {
            get
            {
                return m_bIsEnemy;
            }
            set
            {
                if (m_bIsEnemy != value)
                {
                    if (value)
                    {
                        m_name.color = Color.red;
                        this.m_hpProgress.color = m_enamyColor;
                    }
                    else
                    {
                        m_name.color = Color.white;
                        this.m_hpProgress.color = m_friendColor ;
                    }
                }
                m_bIsEnemy = value;
            }
        }

        /// <summary>
        /// Red and white at 60 percent opacity, alternated on the lock once targeting completes.
        /// </summary>
        static Color RED = new Color(1f, 0f, 0f, 0.6f);
        static Color WHITE = new Color(1f, 1f, 1f, 0.6f);

        public void StartTargeting()
        {
            this.m_targetMask.gameObject.SetActive(true);
            // Targeting starts with the lock at double size, shrinking toward normal as progress
            // rises.
            this.m_targetLock.transform.localScale = new Vector3(2f, 2f, 2f);
            this.m_targetLock.color = WHITE;
            this.m_targetMask.color = WHITE;
        }

        public void StopTargeting()
        {
            this.m_targetMask.gameObject.SetActive(false);
        }

        public void SetTargetingProgress(float progress)
        {
            if (progress > 0.99f)
            {
                this.m_targetLock.transform.localScale = Vector3.one;
                // Alternating colors on even and odd frames makes a completed lock blink red and
                // white.
                if (Time.frameCount % 2 == 0)
                {
                    m_targetLock.color = RED;
                    m_targetMask.color = RED;
                }
                else
                {
                    m_targetLock.color = WHITE;
                    m_targetMask.color = WHITE;
                }
            }
            else
            {
                this.m_targetLock.color = WHITE;
                this.m_targetMask.color = WHITE;
                if (progress > 0.05f)
                {
                    this.m_targetLock.gameObject.SetActive(true);
                }
                else{
                    this.m_targetLock.gameObject.SetActive(false);
                }
                // Scale goes from 2 at progress 0 to 1 at progress 1, e.g. 0.5 gives 1.5; the lock
                // itself is hidden at progress 0.05 or less.
                this.m_targetLock.transform.localScale = Vector3.Lerp(new Vector3(2f, 2f, 2f), Vector3.one, progress);
            }
        }

        public void SetHpProgress(float fProgress)
        {
            // A drop in health makes the label fully opaque, which restarts an enemy label's fade.
            if (m_hpProgress.fillAmount > fProgress)
            {
                //! 如果被击中就显示不透明
                m_canvasGroup.alpha = 1.0f;
            }
            m_hpProgress.fillAmount = fProgress;
            m_higthDistViewEnamyHp.fillAmount = fProgress;

            // The trailing bar rises at once when health goes up but stays behind when it drops,
            // showing the lost part.
            if (m_OldHpProgress.fillAmount < fProgress)
            {
                m_OldHpProgress.fillAmount = fProgress;
            }
         
            // The window start is recorded only on the first hit, so later hits don't delay the
            // catch-up: hits at 0 s and 0.5 s both trail until about 1 s.
            if (!m_inDown)
            {
                m_beginDamageTime = Time.time;
                m_inDown = true;
            }
        }

        IEnumerator AnimateOldHp(float fillTarget)
        {
            var startTime = Time.time;
            var startFill = m_OldHpProgress.fillAmount;
            while (true)
            {
                // The lerp factor is elapsed seconds, so the bar reaches the target in one second
                // and is then set exactly on it.
                m_OldHpProgress.fillAmount = Mathf.Lerp(startFill, fillTarget, Time.time - startTime);
                if (Time.time - startTime > 1.0f)
                {
                    m_OldHpProgress.fillAmount = fillTarget;
                    break;
                }

                yield return null;
            }
        }

        public void OnDeath()
        {
            m_content.gameObject.SetActive(false);
        }

        public void OnIdle()
        {
            m_content.gameObject.SetActive(true);
        }

        public void OnShowEmoji(string emoji)
        {
            LevelObjects.EmojiInfo? info = LevelObjects.Factory.Instance.FindEmoji(emoji);
            if (info.HasValue)
            {
                if (IsEnemy && !info.Value.m_visible2Enamy) //! 不向敌人显示
                {
                    return;
                }

                // An emoji makes the label opaque only when the camera is within 60 units.
                if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Camera3d.Camera != null)
                {
                    var cam = Core.Game.Instance.Rules.LocalPlayer.Camera3d.Camera;
                    if (cam != null)
                    {
                        if (Vector3.Distance(cam.transform.position, Anchore.position) < 60f)
                        {
                            m_canvasGroup.alpha = 1.0f;
                        }
                    }
                }
                m_emojiView.sprite = info.Value.m_sprite;
                m_emojiCloud.gameObject.SetActive(true);
                m_content.gameObject.SetActive(true);

                // The hide of an earlier emoji is cancelled, so each shows for four seconds.
                CancelInvoke("HideEmoji");
                Invoke("HideEmoji", 4.0f);
            }
        }

        void HideEmoji()
        {
            m_emojiCloud.gameObject.SetActive(false);
        }

        void LateUpdate()
        {
            // A null Anchore, including a destroyed one, removes this label's object.
            if (Anchore == null)
            {
                AppEntry.DestroyGameObject(gameObject, 0.0f);
                return;
            }

            if (Core.Game.Instance.Rules.LocalPlayer == null)
            {
                return;
            }

            if (IsEnemy)
            {
                if (m_canvasGroup.alpha > 0)
                {
                    // Enemy labels lose alpha at one fifth per second, so a fully opaque one fades
                    // out in five seconds.
                    m_canvasGroup.alpha -= Time.deltaTime / 5f;
                }

                //! 敌人不显示等级图标
                m_levelIconMin.gameObject.SetActive(false);
                m_levelIconMax.gameObject.SetActive(false);
            }

            var cam = Core.Game.Instance.Rules.LocalPlayer.Camera3d.Camera;
            if (cam != null)
            {
                if (m_emojiCloud.gameObject.activeInHierarchy) //! 说话内容出现分表情显示
                {
                    var MARGIN = 0.15f;
                    // The anchor is moved to at least one unit in front of the camera and the
                    // viewport point is clamped to 0.15 to 0.85. The bubble then stays on screen
                    // even for a unit behind the camera or off the edge.
                    var localPositionRelativeToCamera = cam.transform.InverseTransformPoint(Anchore.position);
                    localPositionRelativeToCamera.z = Mathf.Max(localPositionRelativeToCamera.z, 1.0f);
                    var vp = cam.WorldToViewportPoint(cam.transform.TransformPoint(localPositionRelativeToCamera));
                    vp = new Vector3(
                        Mathf.Clamp(vp.x, MARGIN, 1 - MARGIN),
                        Mathf.Clamp(vp.y, MARGIN, 1 - MARGIN),
                        vp.z);
                    m_content.gameObject.SetActive(true);
                    this.transform.position = cam.ViewportToScreenPoint(vp);
                }
                else
                {
                    var pos = cam.WorldToScreenPoint(Anchore.position);
                    // Without an emoji, the label is hidden while the anchor is behind the camera.
                    if (pos.z > 0)
                    {
                        m_content.gameObject.SetActive(true);
                        this.transform.position = pos;
                    }
                    else
                    {
                        m_content.gameObject.SetActive(false);
                    }
                }

                // Within 60 units, or while an emoji shows, the near view is used; farther away
                // the far view for the unit's side is shown.
                if (Vector3.Distance(cam.transform.position, Anchore.position) < 60f || m_emojiCloud.gameObject.activeInHierarchy)
                {
                    m_lowDistView.gameObject.SetActive(true);
                    m_higthDistView.gameObject.SetActive(false);
                    m_higthDistViewEnamy.gameObject.SetActive(false);
                }
                else
                {
                    m_lowDistView.gameObject.SetActive(false);
                    if (IsEnemy)
                    {
                        m_higthDistViewEnamy.gameObject.SetActive(true);
                    }
                    else
                    {
                        m_higthDistView.gameObject.SetActive(true);
                    }
                }
            }

            // One second after the first hit of a window, the trailing bar animates down to the
            // current health and the window closes.
            if (m_inDown && Time.time - m_beginDamageTime > 1.0f)
            {
                m_inDown = false;
                StartCoroutine(AnimateOldHp(m_hpProgress.fillAmount));
            }
        }
    }
}
