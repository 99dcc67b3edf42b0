using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Calls DoUpdate once a frame on every item added, in an intrusive list; an item may remove
    /// itself, or another, while the queue is being walked. Its object is made on the first add
    /// and goes with the scene.
    /// </summary>
    public class UpdateQueue : MonoBehaviour, IUpdateQueue
    {
        private static UpdateQueue s_instance;

        public IUpdatable head { get; set; }
        public IUpdatable current { get; set; }

        public static void AddToUpdateQueue(IUpdatable item)
        {
            if (s_instance == null)
            {
                s_instance = new GameObject("UpdateQueue").AddComponent<UpdateQueue>();
            }
            if (item.prev != null || s_instance.head == item)
            {
                return;
            }
            item.prev = null;
            item.next = s_instance.head;
            if (s_instance.head != null)
            {
                s_instance.head.prev = item;
            }
            s_instance.head = item;
        }

        public static void RemoveFromUpdateQueue(IUpdatable item)
        {
            if (s_instance == null || (item.prev == null && s_instance.head != item))
            {
                return;
            }
            if (s_instance.current == item)
            {
                s_instance.current = item.next;
            }
            if (item.prev != null)
            {
                item.prev.next = item.next;
            }
            else
            {
                s_instance.head = item.next;
            }
            if (item.next != null)
            {
                item.next.prev = item.prev;
            }
            item.next = null;
            item.prev = null;
        }

        private void Update()
        {
            current = head;
            while (current != null)
            {
                IUpdatable item = current;
                current = item.next;
                item.DoUpdate();
            }
        }
    }
}
