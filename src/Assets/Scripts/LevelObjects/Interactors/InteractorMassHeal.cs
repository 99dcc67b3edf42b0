/*
 * Declares an empty class with no members or behavior.
 */
using UnityEngine;
using MMO.Client.Unity;

namespace Assets.Scripts.LevelObjects.Interactors
{
    class InteractorMassHeal
    {
    }
}
