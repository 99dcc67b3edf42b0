/*
 * Chooses which of four child states a box slot shows each time it is enabled: empty, filled,
 * opening or ready. It hides all four, gives the three state views its slot index, then activates
 * one of them, so their own OnEnable runs with the index already set.
 */
using Core;
using MMO.Client.Unity.Operations;
using Reseption;
using StaticData.Boxes;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class BoxSlot : MonoBehaviour
  {
    public int m_slotIndex;

    public Transform m_stateEmpty;
    public BoxSlotFilledState m_stateFilled;
    public BoxSlotOpenState m_stateOpening;
    public BoxSlotReadyState m_stateReady;

    void OnEnable()
    {
      m_stateEmpty.gameObject.SetActive(false);
      m_stateFilled.gameObject.SetActive(false);
      m_stateOpening.gameObject.SetActive(false);
      m_stateReady.gameObject.SetActive(false);

      int box = RcClient.Instance.Rc.BoxSlots.GetBoxBySlot(m_slotIndex);

      // These must be set before activation, because each state's OnEnable reads SlotIndex.
      m_stateFilled.SlotIndex = m_slotIndex;
      m_stateOpening.SlotIndex = m_slotIndex;
      m_stateReady.SlotIndex = m_slotIndex;

      if (box < 0)
        m_stateEmpty.gameObject.SetActive(true);
      else
      {
        // The opening slot is decided first; the ready check only applies to slots that are not
        // opening.
        if (RcClient.Instance.Rc.BoxSlots.OpeningSlotIndex != m_slotIndex)
        {
          if(RcClient.Instance.Rc.BoxSlots.IsBoxReady(m_slotIndex))
            m_stateReady.gameObject.SetActive(true);
          else
            m_stateFilled.gameObject.SetActive(true);
        }
        else
          m_stateOpening.gameObject.SetActive(true);
      } 
    }
  }
}
