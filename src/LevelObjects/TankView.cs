/*
 * Drives how a tank body looks: hat and mask accessories, body visibility layers, child particle
 * effects, and lookup of its weapon slots. SetHat and HideBody share m_activeHat and
 * m_defaultHats, and both follow one rule: a default piece is hidden when the active hat has the
 * same hat or mask flag. HideBody(false) reapplies that rule, so hiding and then showing the body
 * keeps the hat chosen by SetHat. SetHat and HideBody both find the hat slot through
 * GetWeaponSlot, which searches the inspector-filled m_weaponSlots array.
 */
using UnityEngine;
using Core;
using MMO.DbProxy.StaticData;
using Core.Weapon;

namespace LevelObjects
{
	public class TankView : MonoBehaviour
	{
		void Start () 
		{ 
			m_viewRenderer = m_body.GetComponent<Renderer> ();
		}

		/**
		 * @brief Is view visible?
		 * @remarks использует свойство Visible класса Renderer
		 * с проверкой на нул.
		 */
		public bool IsVisible 
		{
			get
			{
				// Reads m_bodyRenderer, not the renderer cached in Start, and returns false while
				// that field is unassigned.
				if (m_bodyRenderer == null)
					return false;
			
				return m_bodyRenderer.isVisible;
			}
		}

		/// <summary>
		/// True only for the hat slot, and only when the equipped hat has m_isHat set; a mask-only
		/// accessory returns false.
		/// </summary>
		public bool IsOwerrideVisual(EWeaponSlotType slot)
		{
			if (slot == EWeaponSlotType.WEAPON_SLOT_TYPE_HAT && m_activeHat != null && m_activeHat.m_isHat)
				return true;
			
			return false;
		}

		public void SetHat(int id)
		{
			// Ids past the end of the factory's hat table are ignored, and the current look is
			// left unchanged.
			if (id >= Factory.Instance.m_hats.Length)
				return;
			
			// Any id of zero or below removes the equipped hat and shows every default piece
			// again.
			if (id <= 0) // default
			{

				if (m_activeHat != null)
					Destroy(m_activeHat.gameObject);
				
				m_activeHat = null;

				foreach (var h in m_defaultHats)
				{
					h.gameObject.SetActive(true);
				}
					
				return;
			}

			if (Factory.Instance.m_hats[id] == null)
				return;

			// Every child of the hat slot is switched off before the new hat is attached,
			// including the previously equipped hat, which is then destroyed below.
			var slot = GetWeaponSlot(EWeaponSlotType.WEAPON_SLOT_TYPE_HAT);
			for (int i = 0; i < slot.transform.childCount; i++)
				slot.transform.GetChild(i).gameObject.SetActive(false);

			// The new hat's local scale, rotation and position are reset after parenting, so it
			// sits exactly on the slot's pivot.
			var hat = Instantiate(Factory.Instance.m_hats[id]);
			hat.transform.parent = slot.transform;
			hat.transform.localScale = Vector3.one;
			hat.transform.localRotation = Quaternion.identity;
			hat.transform.localPosition = Vector3.zero;


			if (m_activeHat != null)
			{
				Destroy(m_activeHat.gameObject);
				m_activeHat = null;
			}

			m_activeHat = hat;

			// All defaults are first shown and then selectively hidden, so a piece hidden by the
			// previous hat comes back if the new one no longer covers it. For example, a new hat
			// with m_isHat true and m_isMask false hides the default hats and keeps the default
			// masks visible.
			foreach (var h in m_defaultHats)
			{
				h.gameObject.SetActive(true);
			}
		


			foreach (var h in m_defaultHats)
			{
				if (h.m_isHat && m_activeHat.m_isHat)
				{
					h.gameObject.SetActive(false);
				}

				if (h.m_isMask && m_activeHat.m_isMask)
				{
					h.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Hiding moves the body parts to layer 9 and turns off the back and hat slots and every
		/// hat piece. Showing moves the parts to layer 30 and rebuilds the hat and mask visibility
		/// with the same rule SetHat uses.
		/// </summary>
		public void HideBody(bool hide)
		{
			foreach (var viewTransform in m_bodyView)
			{
				viewTransform.gameObject.layer = hide ? 9 : 30;
				// The animator keeps animating even when it is culled, so its pose stays current
				// while the body is on the hidden layer.
				m_animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}

			foreach (var slot in m_weaponSlots)
			{
				if (slot.Type == EWeaponSlotType.WEAPON_SLOT_TYPE_BACK ||
				    slot.Type == EWeaponSlotType.WEAPON_SLOT_TYPE_HAT)
					slot.gameObject.SetActive(!hide);
			}

			if (hide)
			{
				foreach (var h in m_defaultHats)
					h.gameObject.SetActive(false);

				if (m_activeHat != null)
					m_activeHat.gameObject.SetActive(false);
			}
			else
			{
				if (m_activeHat != null)
					m_activeHat.gameObject.SetActive(true);
				
				foreach (var h in m_defaultHats)
					h.gameObject.SetActive(true);


				// Null checks are needed here because the body can be shown again when no hat has
				// been equipped.
				foreach (var h in m_defaultHats)
				{
					if (m_activeHat != null && h.m_isHat && m_activeHat.m_isHat)
					{
						h.gameObject.SetActive(false);
					}

					if (m_activeHat != null && h.m_isMask && m_activeHat.m_isMask)
					{
						h.gameObject.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Only direct children that have a ParticleSystem are toggled; deeper descendants are not
		/// searched.
		/// </summary>
		public void EnableParticles(bool bEnable)
		{
			for(int i = 0; i < transform.childCount; ++i)
			{
				var particle = transform.GetChild(i).GetComponent<ParticleSystem>();
				if (particle != null)
				{
					particle.gameObject.SetActive(bEnable);
				}
			}
		}
		
		public WeaponSlot GetWeaponSlot(int type) { return GetWeaponSlot( (EWeaponSlotType) type ); }
		
		/// <summary>
		/// Returns the first slot in m_weaponSlots whose Type matches, or null when no slot has
		/// that type.
		/// </summary>
		public WeaponSlot GetWeaponSlot(EWeaponSlotType type)
		{
			foreach (var slot in m_weaponSlots)
				if (slot.Type == type)
					return slot;
			
			return null;
		}

		public Transform m_body;
		public Renderer m_bodyRenderer;
		public AudioClip m_audioMove;
		public Transform m_addBulletEffect;
		public Animator m_animator;
		public WeaponSlot[] m_weaponSlots;
		public WeaponSlot m_activeWeapon;
		public Transform[] m_bodyView;
		public HatView[] m_defaultHats;
		public Transform m_effectBone;
        public Transform[] m_footBones;

        private Renderer m_viewRenderer;
		/// <summary>
		/// Set only by SetHat; null means the tank shows its default hat and mask pieces.
		/// </summary>
		private HatView m_activeHat;
		public Transform[] m_aimBones;
	}
}
