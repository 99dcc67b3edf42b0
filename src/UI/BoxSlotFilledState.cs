/*
 * Shows a filled slot whose box is not opening: icon, open time in hours, and either a tap-to-open
 * hint or a locked text. OpenInfoDlg creates the info dialog under this object on first use, then
 * reuses it and refills it for the current slot on every call.
 */
using Core;
using MMO.Client.Unity.Operations;
using Reseption;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class BoxSlotFilledState : MonoBehaviour
  {
    public Image m_icon;
    public Text m_openTime;

    public Transform m_tapToOpen;
    public Transform m_lockedText;

    public BoxInfoDlg m_chestInfoDlgPref;

    private BoxInfoDlg m_chestInfoDlg;

    public int SlotIndex { set; get; }

    public void OpenInfoDlg()
    {
      if(m_chestInfoDlg == null)
      {
        m_chestInfoDlg = Instantiate(m_chestInfoDlgPref, this.transform);
      }
      m_chestInfoDlg.gameObject.SetActive(true);
      m_chestInfoDlg.FillDialog(SlotIndex);      
    }

    void OnEnable()
    {
      int box = RcClient.Instance.Rc.BoxSlots.GetBoxBySlot(SlotIndex);

      // A negative box id leaves the icon and time as they were, but the hints below are still
      // updated.
      if(box >= 0)
      {
        m_icon.sprite = LevelObjects.Factory.Instance.m_boxes[box].sprite;
        m_openTime.text  = ((int)StaticDb.Instance.box[box].open_time / 3600).ToString() + "h";
      }

      // Any non-negative OpeningSlotIndex swaps the tap hint for the locked text.
      m_tapToOpen.gameObject.SetActive(RcClient.Instance.Rc.BoxSlots.OpeningSlotIndex < 0);
      m_lockedText.gameObject.SetActive(RcClient.Instance.Rc.BoxSlots.OpeningSlotIndex >= 0);
    }
  }
}
