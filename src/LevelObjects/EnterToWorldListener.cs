/*
 * Reports that world loading is complete as soon as this object starts, then destroys it.
 */
using Core;
using UnityEngine;

namespace LevelObjects
{
    public class EnterToWorldListener : MonoBehaviour
    {
        void Start()
        {
            Game.Instance.OnLoadingWorldComplite();
            EntryPoint.AppEntry.DestroyGameObject(this.gameObject, 0);
        }
    }
}
