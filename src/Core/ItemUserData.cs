/*
 * Carries one Unity Transform reference in a public field for whoever holds it.
 */
using Core.Weapon;
using LevelObjects;
using UnityEngine;

namespace Core {
    public class ItemUserData {
        public Transform m_unityObject;
    }
}
