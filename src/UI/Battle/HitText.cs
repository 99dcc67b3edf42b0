/*
 * Pooled floating damage text pinned to a world point. SetText stores the point plus a random
 * screen offset and starts the animation, Update reprojects it through the local player's camera
 * every frame, and OnDisable resets it for reuse.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Utils.UiAnim;

namespace UI
{
    namespace Battle
    {
        public class HitText : ObjectInPool
        {
            public TextEffectsPlayer m_damage;
            public Animation m_animation;
            public Text m_text;

            Vector3 m_pos;
            Vector3 m_shiftPos;
            public float m_randomShiftPos = 0.05f;
            
            void OnDisable()
            {
                m_animation.Stop();
                m_text.color = Color.white;
            }

            //! 标记一个击中的区域
            public void SetText(Vector3 pos, string text)
            {
                m_pos = pos;
                
                // Each axis gets up to plus or minus m_randomShiftPos of the screen width, e.g.
                // 0.05 on a 1920-pixel screen allows up to 96 pixels.
                m_shiftPos = (Screen.width * m_randomShiftPos) * new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
                Vector3 p = Core.Game.Instance.Rules.LocalPlayer.Camera3d.Camera.WorldToScreenPoint(m_pos); 
                this.transform.position = p + m_shiftPos;
                m_damage.ChangeText(text);

                m_animation.Play();
            }

            void Update()
            {
                Vector3 p = Core.Game.Instance.Rules.LocalPlayer.Camera3d.Camera.WorldToScreenPoint(m_pos);
                this.transform.position = p + m_shiftPos;
            }
        }
    }
}
