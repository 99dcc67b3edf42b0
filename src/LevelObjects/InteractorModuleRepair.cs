/*
 * Holds a private module view and owner reference, with no behavior.
 */
using UnityEngine;
using MMO.Client.Unity;
using Core.Weapon;

namespace LevelObjects
{
    public class InteractorModuleRepair : InteractorView
    {
        private WeaponView m_module;
        private ItemView m_owner;
    }
}
