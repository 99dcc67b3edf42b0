/*
 * Shows a slot whose box has finished opening. Pressing it sends a release request for the slot
 * with -1, and enabling it cancels the pending "opened" notification.
 */
using Core;
using MMO.Client.Unity.Operations;
using Reseption;
using UnityEngine.UI;
using UnityEngine;

namespace UI
{
  public class BoxSlotReadyState : MonoBehaviour
  {
    public Image m_icon;

    public int SlotIndex { set; get; }

    public void OnPressOpenBox()
    {
      MMO.Client.Unity.Operations.Cl2Rc_TryReleaseBox.SendRequest(RcClient.Instance.Rc, SlotIndex, -1);
    }

    void OnEnable()
    {
      int box = RcClient.Instance.Rc.BoxSlots.GetBoxBySlot(SlotIndex);

      if (box > 0)
      {
        m_icon.sprite = LevelObjects.Factory.Instance.m_boxes[box].sprite;
      }

      Utils.Notifications.Local.Remove(BoxInfoDlg.LOCAL_POP_ID);
    }
  }
}
