/*
 * Holds four slot views and keeps them hidden on enable until the box slot data finishes loading,
 * then shows them. While enabled, each data update switches every slot off and on again, which
 * reruns BoxSlot.OnEnable so each slot chooses its state from the new data.
 */
using UnityEngine;

namespace UI
{
  public class BoxSlotsPanel : MonoBehaviour
  {
    public BoxSlot m_slot1;
    public BoxSlot m_slot2;
    public BoxSlot m_slot3;
    public BoxSlot m_slot4;

    private void OnEnable()
    {
      m_slot1.gameObject.SetActive(false);
      m_slot2.gameObject.SetActive(false);
      m_slot3.gameObject.SetActive(false);
      m_slot4.gameObject.SetActive(false);

      Reseption.RcClient.Instance.Rc.BoxSlots.LoadAsynch(OnFinishLoad);
      Reseption.RcClient.Instance.Rc.BoxSlots.onUpdateData += OnUpdateBoxData;
    }

    private void OnDisable()
    {
      // Unsubscribing here matches the subscription in OnEnable, so each enable adds one handler.
      Reseption.RcClient.Instance.Rc.BoxSlots.onUpdateData -= OnUpdateBoxData;
    }

    private void OnUpdateBoxData()
    {
      // The slots are turned off first because SetActive(true) on an object that is already active
      // does not call OnEnable.
      m_slot1.gameObject.SetActive(false);
      m_slot2.gameObject.SetActive(false);
      m_slot3.gameObject.SetActive(false);
      m_slot4.gameObject.SetActive(false);

      m_slot1.gameObject.SetActive(true);
      m_slot2.gameObject.SetActive(true);
      m_slot3.gameObject.SetActive(true);
      m_slot4.gameObject.SetActive(true);
    }

    private void OnFinishLoad()
    {
      m_slot1.gameObject.SetActive(true);
      m_slot2.gameObject.SetActive(true);
      m_slot3.gameObject.SetActive(true);
      m_slot4.gameObject.SetActive(true);
    }
  }
}
