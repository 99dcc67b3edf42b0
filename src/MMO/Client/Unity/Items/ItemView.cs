using UnityEngine;

namespace MMO.Client.Unity.Items
{
    /// <summary>
    /// A level object that shows a world item.
    /// </summary>
    public class ItemView : MonoBehaviour
    {
        public Item Item { get; set; }
    }
}
