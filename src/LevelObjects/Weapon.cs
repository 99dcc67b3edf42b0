/*
 * Represents a weapon lying in the level that players can pick up, built on ItemView. When an item
 * is attached, it places the weapon's visual prefab under m_pivot. Trigger enter and exit report
 * the pick-up area to any Player that touches it. Detaching or destroying the weapon tells the
 * local player it has left the area, so no stale pick-up reference remains.
 */
using UnityEngine;
using Core;
using Core.Weapon;
using MMO.Client.Unity.Items;

namespace LevelObjects
{
	public class Weapon : ItemView
	{
	    public StaticData.weapon Record
	    {
            // Assumes the attached item is an MMO weapon item; otherwise the cast gives null and
            // the property throws.
            get { return (Item as MMO.Client.Unity.Items.Weapon).DbRecord; }
		}

        public Transform m_pivot;

        protected override void OnAttachItem()
        {
            MMO.Client.Unity.Items.Weapon wpn = Item as MMO.Client.Unity.Items.Weapon;
            // The database record id indexes directly into the factory's weapon table to choose
            // the view prefab.
            WeaponView viewObj = Instantiate(Factory.Instance.m_weapons[wpn.DbRecord.id.Value].m_viewPref);
            viewObj.transform.parent = m_pivot;
            viewObj.transform.localPosition = Vector3.zero;
            // Each view prefab carries its own spawn angles, which are applied as the local
            // rotation under the pivot.
            viewObj.transform.localRotation = Quaternion.Euler(viewObj.m_spawnElerAngles.x,viewObj.m_spawnElerAngles.y, viewObj.m_spawnElerAngles.z);
            viewObj.transform.localScale = Vector3.one;
        }

        protected override void OnDetachItem()
        {
            if (Core.Game.Instance.Rules.LocalPlayer == null)
                return;

           // Меняем локальному игроку пушку
            Core.Game.Instance.Rules.LocalPlayer.OnExitFromPickUpArea(this);        
        }

        void OnDestroy()
        {
            // Rules is checked first because it can already be cleared when the level unloads,
            // before this object is destroyed.
            if (Core.Game.Instance.Rules == null)
                return;

            if (Core.Game.Instance.Rules.LocalPlayer == null)
                return;

            Core.Game.Instance.Rules.LocalPlayer.OnExitFromPickUpArea(this);
        }

        void OnTriggerEnter (Collider col)
        {
            if (col == null)
                return;

            // Only colliders with a Player component on the same object count; other colliders are
            // ignored.
            var  player = col.GetComponent<Player>();
            if (player == null)
                return;

            player.OnEnterToPickUpArea(this);
        }

        void OnTriggerExit (Collider col)
        {
            if (col == null)
                return;

            var player = col.GetComponent<Player>();
            if (player == null)
                return;
			
            player.OnExitFromPickUpArea(this);
        }
}
}
