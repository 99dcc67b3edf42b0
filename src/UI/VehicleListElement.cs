/*
 * Drives one entry in the vehicle selection list. Init records the vehicle, spawns its tank model
 * under the pivot's parent with particles off, and marks the entry active when any item the client
 * holds has the same vehicle id. LateUpdate then animates the model each frame: active entries
 * spin. The selected flag decides whether the model sits small just below its slot or grows in
 * front of the main camera.
 */
using LevelObjects;
using Reseption;
using UnityEngine;
using UnityEngine.UI;
using Utils;

namespace UI
{
    public class VehicleListElement : MonoBehaviour
    {
        public Transform m_viewPivot;
        public StaticData.vehicle Record { get; private set; }

        /// <summary>
        /// Init sets this from the client's items, but callers can overwrite it.
        /// </summary>
        public bool IsActive { get { return m_bIsActive; } set { m_bIsActive = value; } }

        public Button StartBtn { get { return m_startBtn;} }
        public Vector3 ViewPos { get { return m_viewPivot.position; } }

        private TankView m_view;
        public Button m_startBtn;
        public Transform m_firstElement, m_endElement;

        bool m_bIsActive;
        VehicleList m_owner;
        
        public void Init(StaticData.vehicle record,VehicleList owner)
        {
            m_owner = owner;
            Record = record;
            m_view = Factory.Instance.InstanceTankView(Record.id.Value,m_viewPivot.parent);
            m_view.EnableParticles(false);
         
            var items = Reseption.RcClient.Instance.Rc.Items;
            // Stops at the first matching vehicle id; with no items the entry stays inactive.
            foreach (var item in items)
            {
                if (item.vehicle_id.Value == record.id.Value)
                {
                    m_bIsActive = true;
                    break;
                }
            }
        }
        bool m_bIsSelected = false;
        public void SetSelected(bool bSelected)
        {
            m_bIsSelected = bSelected;
        }
        void Start()
        {
        }
        void LateUpdate()
        {
            if(m_view == null)
                return;
            if (m_bIsActive)
            {
                // Turns 35 degrees per second around Y, independent of frame rate.
                m_view.transform.localRotation *= Quaternion.Euler(0, 35f * Time.deltaTime, 0);
            }

            if (!m_bIsSelected)
            {
                // A lerp factor of deltaTime*20 closes about a third of the gap per frame at 60
                // fps (20/60), so the scale settles on 70 within a few frames. The position snaps
                // with no easing.
                m_view.transform.localScale =
                    Vector3.Lerp(m_view.transform.localScale, new Vector3(70, 70, 70), Time.deltaTime * 20);
                m_view.transform.position =
                    m_viewPivot.parent.position + new Vector3(0, -1, 0);
            }
            else
            {
                // The lower factor of 6 gives a slower zoom to 120. The position is an offset from
                // the main camera, so it follows camera moves.
                m_view.transform.localScale =
                    Vector3.Lerp(m_view.transform.localScale, new Vector3(120, 120, 120), Time.deltaTime * 6);
             
                m_view.transform.position = 
                    Camera.main.transform.position + new Vector3(0, -2, 18);
            }
        }
    }
}
