/*
 * Keeps a screen-space marker for one team's flag. Init gives it the flag and the anchor it
 * tracks. Once the local player has connected, the icon is coloured for own or enemy team and
 * recoloured on team changes. Each LateUpdate shows an alert while the flag is carried, projects
 * the anchor through the local player's camera and pins the marker inside the screen border, with
 * an arrow toward a flag that is off screen.
 */
using Core;
using MMO.Client.Unity;
using MMO.Client.Unity.World.Objects;
using MMO.Common;
using UI.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Battle.CTF
{
    public class TeamFlagView : MonoBehaviour
    {
        public Image        m_icon;
        public Transform    m_alertState;
        public Transform    m_content;
        public Transform    m_arrow;

        private TeamFlag    m_flag;

        public Transform Anchore { get; set; }
        
    	private void Start()
    	{
			// Team colouring needs Rules and the local player, so the team-change handler is
			// hooked only after connection.
			Game.Instance.WaitPlayerConnected(OnPlConnected);
    	}

    	private void OnDestroy()
    	{
			if (Game.Instance.Rules != null)
				Game.Instance.Rules.onChangeLocalPlayerTeam -= OnLocalPlayerChangeTeam;
    	}

    	void OnPlConnected(Item player)
    	{
			Game.Instance.Rules.onChangeLocalPlayerTeam += OnLocalPlayerChangeTeam;
			if(Game.Instance.Rules.LocalPlayer != null && Game.Instance.Rules.LocalPlayer.Item != null)
			{
                OnLocalPlayerChangeTeam();
			}
		}

		void OnLocalPlayerChangeTeam()
		{
			if (Game.Instance.Rules.LocalPlayer.Item.Team == m_flag.teamId)
			{
				m_icon.color = LevelObjects.Factory.Instance.m_myTeamColor;
			}
			else
			{
				m_icon.color = LevelObjects.Factory.Instance.m_enemyTeamColor;
			}
		}

        public void Init(TeamFlag flag)
        {
            m_flag = flag;
            Anchore = m_flag.m_uiAnchore;
        }
		
        private void LateUpdate()
        {
            // A null anchor, including one whose object was destroyed, removes this view; so does
            // a view that never got Init.
            if (Anchore == null)
            {
                EntryPoint.AppEntry.DestroyGameObject(gameObject, 0f);
                return;
            }

            if (Game.Instance.Rules.LocalPlayer == null)
            {
                return;
            }
            
            if (Game.Instance.Rules.LocalPlayer.Camera3d == null)
            {
                return;
            }
            
            if (m_flag.state == MMO.Common.INFO.TeamFlagInfo.STATE_CARRIED)
            {
                m_alertState.gameObject.SetActive(true);
            }
            else
            {
                m_alertState.gameObject.SetActive(false);
            }
            
            Camera camera = Game.Instance.Rules.LocalPlayer.Camera3d.Camera;
            if (camera != null)
            {
                float border = 0.15f; 
            
                Vector3 pos = camera.transform.InverseTransformPoint(Anchore.position);
                // A point behind the camera has negative z; forcing z to at least 1 projects it in
                // front, so it lands on its real side of the screen instead of mirrored.
                pos.z = Mathf.Max(pos.z, 1.0f);
            
                Vector3 viewPos = camera.WorldToViewportPoint(camera.transform.TransformPoint(pos));
                // Outside the 15% border the arrow points from the screen centre toward the flag.
                // Example: viewport (1.2, 0.5) gives angle 0, an arrow pointing right, and the
                // marker is clamped to (0.85, 0.5).
                if(viewPos.x < border || viewPos.x > (1f - border) || viewPos.y < border || viewPos.y > (1f - border))
                {
                    m_arrow.gameObject.SetActive(true);
                    Vector3 vec = viewPos - new Vector3(0.5f, 0.5f, 0f);
                    vec.z = 0f;
                    vec.Normalize();
                    float f = Mathf.Atan2(vec.y, vec.x) * Mathf.Rad2Deg;
                    m_arrow.rotation = Quaternion.AngleAxis(f, Vector3.forward);
                }
                else
                {
                    m_arrow.gameObject.SetActive(false);
                }
                viewPos = new Vector3(Mathf.Clamp(viewPos.x, border, 1f - border), Mathf.Clamp(viewPos.y, border, 1f - border), viewPos.z);
                transform.position = camera.ViewportToScreenPoint(viewPos);
            }
        }
    }

}
