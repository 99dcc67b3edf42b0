/*
 * Hides any collider carrying an ItemView from the radar while it is inside this box, and shows it
 * again when it leaves; colliders without an ItemView are ignored.
 */
using UnityEngine;

/// <summary>
/// Срабатывает когда объект попадает а/или выходит из зоны.
/// </summary>
namespace LevelObjects
{
    [RequireComponent(typeof(BoxCollider))]
    public class EnamyRadarHideZone : MonoBehaviour
    {
        void Start()
        {
            var collider = GetComponent<BoxCollider>();
            // Made a trigger at startup so objects pass through the box and the enter and exit
            // callbacks fire.
            collider.isTrigger = true;
        }
        void OnTriggerEnter(Collider col)
        {
            var itemView = col.GetComponent<ItemView>();
            if (itemView == null) return;
            itemView.HideFromRadar(true);
        }

        void OnTriggerExit(Collider col)
        {
            var itemView = col.GetComponent<ItemView>();
            if (itemView == null) return;
            itemView.HideFromRadar(false);
        }
    }
}
