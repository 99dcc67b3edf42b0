/*
 * Shows the slot whose box is opening: icon, remaining time and price to finish now, refreshed
 * twice a second. On enable it replaces the pending local notification with one due after the
 * remaining seconds and stores its id in BoxInfoDlg.LOCAL_POP_ID. When the remaining time reaches
 * zero, the timer closes any open info dialog, sends the open request for this slot and stops.
 */
using Core;
using MMO.Client.Unity.Operations;
using Reseption;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class BoxSlotOpenState : MonoBehaviour
  {
    public Image m_icon;
    public Text m_price;
    public Text m_time;

    public BoxInfoDlg m_chestInfoDlgPref;

    private BoxInfoDlg m_chestInfoDlg;

    public int SlotIndex { set; get; }

    public void OpenBoxInfoDlg()
    {
      if (m_chestInfoDlg == null)
      {
        m_chestInfoDlg = Instantiate(m_chestInfoDlgPref, this.transform);
      }
      m_chestInfoDlg.gameObject.SetActive(true);
      m_chestInfoDlg.FillDialog(SlotIndex);
    }

    void OnEnable()
    {
      int box = RcClient.Instance.Rc.BoxSlots.GetBoxBySlot(SlotIndex);

      if (box >= 0)
      {
        m_icon.sprite = LevelObjects.Factory.Instance.m_boxes[box].sprite;
        // The first value is the static open cost; the first timer tick replaces it with the price
        // computed from the remaining time.
        m_price.text  = StaticDb.Instance.box[box].open_cost.ToString();
        m_time.text = Core.Game.Time2StrShort(RcClient.Instance.Rc.BoxSlots.Sec2Open);

        StartCoroutine(TimerUpdate());

        // The previous notification is removed first, so only the latest one stays pending.
        Utils.Notifications.Local.Remove(BoxInfoDlg.LOCAL_POP_ID);
        BoxInfoDlg.LOCAL_POP_ID = Utils.Notifications.Local.Send((long)RcClient.Instance.Rc.BoxSlots.Sec2Open, "Chest '" + StaticDb.Instance.box[box].name + "' opened!", "Return to game and get reward!");
      }
    }

    private IEnumerator TimerUpdate()
    {
      // The box id is read once when the coroutine starts and reused on each tick.
      int boxId = RcClient.Instance.Rc.BoxSlots.GetBoxBySlot(SlotIndex);
      yield return null;
      while (true)
      {
        var time = RcClient.Instance.Rc.BoxSlots.Sec2Open;
        // While time remains, time and price refresh; at zero or below, the request below is sent
        // once and the coroutine ends.
        if (time > 0)
        {
          m_time.text = Core.Game.Time2StrShort(time);
          m_price.text = (StaticData.Boxes.BoxesInfo.CaclPrice(RcClient.Instance.Rc.BoxSlots.Sec2Open, StaticDb.Instance.box[boxId])).ToString();
        }
        else
        {
          if (m_chestInfoDlg != null)
            m_chestInfoDlg.gameObject.SetActive(false);
          RcClient.Instance.Rc.BoxSlots.TryBuyOpenBox(SlotIndex);
          yield break;
        }

        yield return new WaitForSeconds(0.5f);
      }
    }
  }
}
