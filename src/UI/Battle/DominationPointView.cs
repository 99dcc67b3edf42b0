/*
 * Shows one domination point as a widget. Assigning DominationPoint subscribes to the point's
 * capture-progress and team events and fills in the name, colours and progress bar at once. Start
 * and OnChangeProgress colour the bar as friend, enemy or neutral from the local avatar's team,
 * while OnChangeTeam sets the background and fill when ownership changes. Unless UiMode is set,
 * LateUpdate pins the widget to the point's screen position inside a border, with an arrow toward
 * a point that is off screen.
 */
using Core;
using UnityEngine;

namespace UI.Battle
{
		public class DominationPointView : MonoBehaviour {

   			public Color		m_friendColor;
   			public Color		m_enamyColor;
   			public Color		m_neutralColor;
   			public Transform	m_arrow;
   			public UnityEngine.UI.Text	m_pointName;
   			public UnityEngine.UI.Image	m_bg;
   			public UnityEngine.UI.Image	m_progress;
   			public float	m_rad;
			
			private MMO.Server.World.Objects.DominationPoint m_domPoint;

			/// <summary>
			/// When true, the widget stays where its layout puts it, with no arrow and no following
			/// of the point on screen.
			/// </summary>
			public bool UiMode { get; set; }
   			public MMO.Server.World.Objects.DominationPoint DominationPoint
   			{
   				get
   				{
   					return m_domPoint;
   				}
   				// This setter must run before Start, because Start reads m_domPoint. It also fills
   				// the widget at once. The point assigned before is let go.
   				set
   				{
   					LetGoOfPoint();
   					m_domPoint = value;
       				m_domPoint.onChangeCaptureProgress += OnChangeProgress;
       				m_domPoint.onChangeTeam += OnChangeTeam;
       				// Order matters: OnChangeTeam runs second, so for an owned point the fill ends
       				// at 1 whatever captureProgress was.
       				OnChangeProgress(m_domPoint.captureProgress);
       				OnChangeTeam(m_domPoint.teamId);
                    
                    m_pointName.text = m_domPoint.m_name;
   				}
   			}

   			private void Start()
   			{
			    if (UiMode)
			    {
			        m_arrow.gameObject.SetActive(false);
			    }
                // The bar colour waits for the connection because it compares the avatar's team
                // with the owner. An unowned point (team 0) that is not the avatar's team gets the
                // neutral colour.
                Game.Instance.WaitPlayerConnected(item =>
                {
                    if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == m_domPoint.teamId)
                    {
                        m_progress.color = m_friendColor;
                    }
                    else
                    {
                        if (m_domPoint.teamId == 0)
                        {
                            m_progress.color = m_neutralColor;
                        }
                        else
                        {
                            m_progress.color = m_enamyColor;                            
                        }

                    }
                });
   			}

   			private void OnDestroy()
   			{
   				LetGoOfPoint();
   			}

   			/// <summary>Removes the handlers from the point shown, if any.</summary>
   			void LetGoOfPoint()
   			{
   				if (m_domPoint != null)
   				{
   					m_domPoint.onChangeCaptureProgress -= OnChangeProgress;
   					m_domPoint.onChangeTeam -= OnChangeTeam;
   				}
   			}

   			void OnChangeProgress(float progress)
   			{
   				// While the point is unowned the bar shows the capturing team's colour; once
   				// owned, the owner's. Example: an unowned point, a captureTeam equal to the
   				// avatar's team and progress 0.4 give a friend-coloured bar that is 40% full.
   				if (m_domPoint.teamId == 0)
   				{
   					if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == m_domPoint.captureTeam)
   					{
   						m_progress.color = m_friendColor;
   					}
   					else
   					{
   						m_progress.color = m_enamyColor;
   					}
   				}
   				else
   				{
   					if (MMO.Client.Unity.NetGame.Instance.Avatar.Team == m_domPoint.teamId)
   					{
   						m_progress.color = m_friendColor;
   					}
   					else
   					{
   						m_progress.color = m_enamyColor;
   					}
   				}
   			    m_progress.fillAmount = progress;
   			}

   			void OnChangeTeam(int team)
   			{
   				// Only a neutral team changes the background; an owning team fills the bar and
   				// leaves the background colour as it was.
   				if (team == 0)
   				{
                    m_bg.color = m_neutralColor;   				    
   				}
   				else
   				{
   					m_progress.fillAmount = 1f;
   				}
   			}

   			private void LateUpdate()
   			{
   			    if (UiMode)
   			    {
   			        return;
   			    }
   			    // Uses the same edge pinning as the flag marker, but against Camera.main with a
   			    // 30% border, so the widget stays within 0.3 to 0.7 of the viewport on both axes.
   			    Camera camera = Camera.main;
   			    if(camera != null)
   			    {
   			        float border = 0.3f; // % of screen

	
   			        Vector3 pos = camera.transform.InverseTransformPoint(DominationPoint.transform.position);
   			        // Keeps a point behind the camera projecting to its real side of the screen
   			        // instead of mirrored.
   			        pos.z = Mathf.Max(pos.z, 1.0f);

   			        Vector3 viewPos = camera.WorldToViewportPoint(camera.transform.TransformPoint(pos));
   			        if(viewPos.x < border || viewPos.x > 1f - border || viewPos.y < border || viewPos.y > 1f - border)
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
