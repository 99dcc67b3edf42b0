/*
 * Weapon setup screen for a mech preview. On enable it records the camera position, shows the slot
 * panel, builds the chosen vehicle's view under a pivot, sets up the WeaponSlots under the slot
 * panel and saves the vehicle as selected. Disabling the screen destroys the view and restores the
 * camera. Changing a slot hides the slot panel and buttons, opens the SelectSlotWeapon picker and
 * eases the camera toward m_targetPos until the picker is closed or backed out of. CurrMechId, set
 * by SelectMech, is the vehicle sent when spawning.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using LevelObjects;
using System.Collections.Generic;
using Core;
using UI;

using MMO.Client.Unity.Operations;
using MMO.Common;
using Core.Weapon;
using MMO.Client.Unity.Reseption;


namespace UI.MechSetup
{

    public class SetupWeapons : MonoBehaviour
    {
        public Utils.UiAnim.AnimFade m_slotRoot;
        public SelectSlotWeapon m_selectWeapon;
        public Transform m_pivot;
        public Camera m_renderCamera;
        public Transform m_buttonsPanel;
        public Utils.UiAnim.AnimPos m_mechView;
        public SelectCharacterScreen m_selectCharScreen;
        public Camera m_camera;
        /// <summary>
        /// Local camera position that the slot-change animation moves toward.
        /// </summary>
        public Vector3 m_targetPos;

        /// <summary>
        /// Filled by SelectMech from the WeaponSlots under m_slotRoot. It is null before the first
        /// SelectMech.
        /// </summary>
        WeaponSlot[] m_slots = null;
        public WeaponSlot[] Slots
        {
            get { return m_slots; }
        }
        TankView m_mech;
        public TankView Mech
        {
            get { return m_mech; }
        }

        public int CurrMechId { get; set; }

        public void OnPressChangeSlot(WeaponSlot slot, bool openUpgradeDlg = false)
        {
            // A second press while the picker is open returns before a second camera coroutine can
            // start.
            if (m_selectWeapon.gameObject.activeInHierarchy)
                return;

            // This coroutine never ends on its own. OnPressBackFromSlot and OnCloseChangeSlotDlg
            // stop it with StopAllCoroutines, and disabling the object also stops it.
            StartCoroutine(AnimCameraTarget());
            if (m_mechView != null)
            {
                m_mechView.m_reverse = false;
                m_mechView.Play();
            }
            m_slotRoot.gameObject.SetActive(false);
            if (m_buttonsPanel != null)
                m_buttonsPanel.gameObject.SetActive(false);
           m_selectWeapon.gameObject.SetActive(true);

            // The picker is activated before BeginChangeSlot runs. The upgrade dialog is opened
            // last because it needs the selection that BeginChangeSlot sets through Update.
            m_selectWeapon.BeginChangeSlot(slot);
            if(openUpgradeDlg)
                m_selectWeapon.OnPressOpenUpgradesDlg();
        }

        public void OnCloseChangeSlotDlg()
        {
            m_mech.m_animator.SetInteger("WeaponType_int", 0);
            m_mech.m_animator.SetLayerWeight(1, 0);
            
            if (m_mechView != null)
            {
                m_mechView.m_reverse = true;
                m_mechView.Play();
            }
            // The camera animation is stopped and the camera reset.
            StopAllCoroutines();
            // m_startCameraPos comes from OnEnable, so this puts the camera back where it was when
            // the screen opened.
            m_camera.transform.localPosition = m_startCameraPos;
            m_slotRoot.gameObject.SetActive(true); 
            if (m_buttonsPanel != null)
                m_buttonsPanel.gameObject.SetActive(true);
        }
        /// <summary>
        /// Sends the vehicle change and the spawn request together. The screen closes only if the
        /// spawn succeeds (OnSpawnResponse). One analytics event is logged for each slot's weapon.
        /// </summary>
        public void OnPressSpawn()
        {
            Cl2Sv_TryChangeVehicle.SendRequest(Game.Instance.NetGame, CurrMechId, null);
            Cl2Sv_TrySpawn.SendRequest(Game.Instance.NetGame, OnSpawnResponse);
            foreach (WeaponSlot slot in m_slots)
            {
                // An empty slot (-1) logs nothing.
                if (slot.WeaponDbId < 0)
                    continue;
                string value = "UseWeapon";
                Dictionary<string, object> dict = new Dictionary<string, object>();
                dict.Add("name", StaticDb.Instance.weapon[slot.WeaponDbId].name.Value);
                Fabric.Answers.Answers.LogCustom(value, dict);
            }
        }
        
        /// <summary>
        /// The target is copied once, so later changes to m_targetPos have no effect. Each frame
        /// covers 2 * deltaTime of the remaining distance, about 3.3% per frame at 60 fps.
        /// </summary>
        IEnumerator AnimCameraTarget()
        {
            Vector3 targetPos = m_targetPos;
            while (true)
            {
                m_camera.transform.localPosition = Vector3.Lerp(m_camera.transform.localPosition, targetPos, Time.deltaTime * 2.0f);
                yield return null;
            }
        }
        
        /// <summary>
        /// Replaces any existing mech view, hides the character screen's own vehicle view, sets up
        /// every slot again with this screen and saves the choice at once.
        /// </summary>
        public void SelectMech(int id)
        {
            CurrMechId = id;

            if (m_mech != null)
            {
                GameObject.Destroy(m_mech.gameObject);
                m_mech = null;
            }

            if (m_selectCharScreen != null)
                m_selectCharScreen.CurrVehicleView.gameObject.SetActive(false);

            // Parenting without keeping the world position, plus a zero local position and
            // rotation, puts the mech exactly on the pivot wherever InstanceTankView placed it.
            m_mech = Factory.Instance.InstanceTankView(id, m_pivot);
            m_mech.transform.SetParent(m_pivot, false);
            m_mech.transform.localPosition = Vector3.zero;
            m_mech.transform.localRotation = Quaternion.identity;
            m_slots = m_slotRoot.gameObject.GetComponentsInChildren<WeaponSlot>();
            foreach (WeaponSlot slot in m_slots)
            {
                slot.Init(this);
            }
            LocalStorage.Instance.m_selectedMech = id;
            LocalStorage.Instance.Save();
            m_mech.m_animator.SetInteger("WeaponType_int", 0);
            m_mech.m_animator.SetLayerWeight(1, 0);
        }
        Vector3 m_startCameraPos;
        void OnEnable()
        {
            m_startCameraPos = m_camera.transform.localPosition;
            // The slot panel is activated before SelectMech because GetComponentsInChildren skips
            // inactive objects by default, so hidden slots would not be found.
            m_slotRoot.gameObject.SetActive(true);
            m_selectWeapon.gameObject.SetActive(false);
            if (m_selectCharScreen != null)
                SelectMech(m_selectCharScreen.SelectedVehicle);
            else
                SelectMech(LocalStorage.DEF_VEHICLE);
            m_selectWeapon.gameObject.SetActive(false);

            if (m_renderCamera != null)
            {
                // The render camera is detached to the scene root with unit scale at the world
                // origin, so it no longer follows this screen. It is then no longer destroyed
                // along with this object, and OnDestroy destroys it explicitly.
                m_renderCamera.transform.parent = null;
                m_renderCamera.transform.localScale = Vector3.one;
                m_renderCamera.transform.position = Vector3.zero;
                m_renderCamera.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// The camera is reset before OnEnable because OnEnable records the current camera position
        /// as the start position. Doing it in the other order would store the animated position.
        /// </summary>
        public void OnPressBackFromSlot()
        {
            m_camera.transform.localPosition = m_startCameraPos;
            StopAllCoroutines();
            OnEnable();
        }
        /// <summary>
        /// Puts the camera back and returns the preview to the character screen's own vehicle view.
        /// </summary>
        void OnDisable()
        {
            m_camera.transform.localPosition = m_startCameraPos;
            if (m_renderCamera != null)
                m_renderCamera.gameObject.SetActive(false);

            if (m_mech != null)
            {
                GameObject.Destroy(m_mech.gameObject);
                m_mech = null;
            }

            if (m_selectCharScreen != null)
                m_selectCharScreen.CurrVehicleView.gameObject.SetActive(true);
        }
        void OnDestroy()
        {
            if(m_renderCamera != null)
                GameObject.Destroy(m_renderCamera.gameObject);
        }
        /// <summary>
        /// Only success hides the screen. Any other code leaves it open.
        /// </summary>
        void OnSpawnResponse(IOperationHandler handler, EOpRet retCode)
        {
            if (retCode == EOpRet.Success)
            {
                this.gameObject.SetActive(false);
            }
        }
    }
}
