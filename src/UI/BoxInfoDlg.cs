/*
 * Describes one box, either the box in a slot or a box given by id: icon, open time, gold range,
 * item counts and which of three button states to show. FillDialog chooses the state. If this slot
 * is the one opening, it shows the price to finish now and starts a refresh coroutine. If another
 * slot is opening, or the box came by id, it shows the open cost. Otherwise it shows the plain
 * open button. The buttons then act on the remembered slot index and box id, and m_customAction,
 * when set, takes over the buy and custom buttons.
 */
using Core;
using MMO.Client.Unity.Operations;
using Reseption;
using StaticData;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
  public class BoxInfoDlg : MonoBehaviour
  {
    public SelectCharacterScreen m_root;

    public Image m_icon;

    public Text m_name;
    public Text m_gold;

    public Text m_skin;
    public Text m_hat;
    public Text m_consumable;

    public Text m_rareCount;
    public Text m_epicCount;

    public Text m_openTime;
    public Text m_openTimeInButton;

    public Transform m_gradesInfo;
    public Transform m_rareInfo;
    public Transform m_epicInfo;

    public Text m_endPrice;

    public Transform m_stateOpen;
    public Transform m_stateOpenByMoney;
    public Transform m_stateOpenOther;

    public Text m_openByMoney;

    public Action<int> m_customAction;

    /// <summary>
    /// Id of the scheduled local notification, kept in PlayerPrefs under "box_open" with -1 when
    /// none is stored; the setter saves at once so the id outlives the session.
    /// </summary>
    public static int LOCAL_POP_ID
    {
      get { return PlayerPrefs.GetInt("box_open", -1); }
      set { PlayerPrefs.SetInt("box_open", value); PlayerPrefs.Save(); }
    }

    private int m_boxId;
    private int m_slotIndex = -1;

    /// <summary>
    /// A non-negative slotIndex reads the box from that slot and ignores innerBoxId; with both
    /// negative the method returns early and leaves the previous contents shown.
    /// </summary>
    public void FillDialog(int slotIndex, int innerBoxId = -1)
    {
      m_slotIndex = slotIndex;
      
      int boxId = innerBoxId;
      if (slotIndex >= 0)
        boxId = RcClient.Instance.Rc.BoxSlots.GetBoxBySlot(slotIndex);

      if (boxId < 0)
        return;

      m_boxId = boxId;

      // The player's level, derived from xp, scales the gold range shown below.
      int level = Game.Xp2LevelId(RcClient.Instance.Rc.Xp);

      StaticData.box boxInfo = StaticDb.Instance.box[boxId];

      StaticData.Boxes.BoxesInfo boundles = StaticData.Boxes.BoxesInfo.GetByBoxId(boxId);
      
      m_icon.sprite = LevelObjects.Factory.Instance.m_boxes[boxId].sprite;
      // open_time is in seconds and integer division drops the remainder, so 7200 gives "2h" and
      // 5400 gives "1h".
      m_openTime.text = ((int)boxInfo.open_time / 3600).ToString() + "h";
      m_openTimeInButton.text = m_openTime.text;
      m_name.text = boxInfo.name ;
      m_gold.text = boundles.CalcGoldMin(level).ToString() + "-" + boundles.CalcGoldMax(level).ToString();
      // The skin count adds the common, rare and legendary vehicle counts; the hat line below does
      // the same for custom items.
      m_skin.text = "x" + (boundles.m_vehicles.m_commonCount + boundles.m_vehicles.m_legendaryCount + boundles.m_vehicles.m_rareCount).ToString();
      m_hat.text = "x" + (boundles.m_customItems.m_commonCount + boundles.m_customItems.m_legendaryCount + boundles.m_customItems.m_rareCount).ToString();
      m_consumable.text = boundles.m_weaponsMin.ToString() + "-" + boundles.m_weaponsMax.ToString();

      int rareSkinsCount = boundles.m_vehicles.m_rareCount + boundles.m_customItems.m_rareCount;
      int epicSkinsCount = boundles.m_vehicles.m_legendaryCount + boundles.m_customItems.m_legendaryCount;
      // The grades block appears only when there is at least one rare or legendary reward, and
      // each row appears only for its own grade.
      m_gradesInfo.gameObject.SetActive(rareSkinsCount != 0 || epicSkinsCount != 0);
      m_rareInfo.gameObject.SetActive(rareSkinsCount > 0);
      m_epicInfo.gameObject.SetActive(epicSkinsCount > 0);
      m_rareCount.text = "x" + rareSkinsCount.ToString();
      m_epicCount.text = "x" + epicSkinsCount.ToString();

      // Every state is reset first, so a dialog that is reused for another slot does not keep the
      // previous state.
      if (m_stateOpen != null)
        m_stateOpen.gameObject.SetActive(true);

      if (m_stateOpenByMoney != null)
        m_stateOpenByMoney.gameObject.SetActive(false);

      if(m_stateOpenOther!= null)
        m_stateOpenOther.gameObject.SetActive(false);


      // The first two branches apply only in slot mode, and the third only in box-id mode, so
      // exactly one of them can override the default open state.
      if (innerBoxId < 0 && RcClient.Instance.Rc.BoxSlots.OpeningSlotIndex == slotIndex)
      {
        m_stateOpen.gameObject.SetActive(false);
        m_stateOpenByMoney.gameObject.SetActive(true);
        m_openTime.text = Core.Game.Time2StrShort(RcClient.Instance.Rc.BoxSlots.Sec2Open);
        m_endPrice.text = (StaticData.Boxes.BoxesInfo.CaclPrice(RcClient.Instance.Rc.BoxSlots.Sec2Open, StaticDb.Instance.box[boxId])).ToString();

        // Keeps the time and price current while the dialog stays active.
        StartCoroutine(TimerUpdate());
      }
      if (innerBoxId < 0 && RcClient.Instance.Rc.BoxSlots.OpeningSlotIndex != slotIndex && RcClient.Instance.Rc.BoxSlots.OpeningSlotIndex >= 0)
      {
        m_stateOpen.gameObject.SetActive(false);
        m_stateOpenOther.gameObject.SetActive(true);

        m_openByMoney.text = StaticDb.Instance.box[boxId].open_cost.ToString();
      }
      if(innerBoxId >= 0)
      {
        m_stateOpen.gameObject.SetActive(false);
        m_stateOpenOther.gameObject.SetActive(true);

        m_openByMoney.text = StaticDb.Instance.box[boxId].open_cost.ToString();
      }
    }

    private IEnumerator TimerUpdate()
    {
      // After one frame it refreshes every half second, recomputing the price from the remaining
      // seconds each time.
      yield return null;
      while(true)
      {
        m_openTime.text = Core.Game.Time2StrShort(RcClient.Instance.Rc.BoxSlots.Sec2Open);
        m_endPrice.text = (StaticData.Boxes.BoxesInfo.CaclPrice(RcClient.Instance.Rc.BoxSlots.Sec2Open, StaticDb.Instance.box[m_boxId])).ToString();
        yield return new WaitForSeconds(0.5f);
      }
    }

    /// <summary>
    /// The dialog hides itself before passing the box id to the callback.
    /// </summary>
    public void OnPressCustomAction()
    {
      gameObject.SetActive(false);

      if (m_customAction != null)
      {
        m_customAction(m_boxId);
      }
    }

    public void OpenChest()
    {
      // Asks to start the timed open of the remembered slot.
      RcClient.Instance.Rc.BoxSlots.TryStartOpenBox(m_slotIndex);
      gameObject.SetActive(false);
    }

    public void OpenChestByMoney()
    {
      // A custom action replaces the whole purchase, and the dialog stays visible.
      if (m_customAction != null)
      {
        m_customAction(m_boxId);
        return;
      }

      int price = StaticData.Boxes.BoxesInfo.CaclPrice(RcClient.Instance.Rc.BoxSlots.Sec2Open, StaticDb.Instance.box[m_boxId]);

      // When there is too little money, it opens the buy-gold dialog through the root screen
      // instead and sends no request.
      if (RcClient.Instance.Rc.Money < price)
      {
        m_root.OnPressShowBuyGoldsDlg();
        gameObject.SetActive(false);
        return;
      }

      RcClient.Instance.Rc.BoxSlots.TryBuyOpenBox(m_slotIndex, true);
      Utils.Analytics.AnalyticsManager.Instance.OnOpenBoxBuyHard(m_boxId, StaticData.Boxes.BoxesInfo.CaclPrice(RcClient.Instance.Rc.BoxSlots.Sec2Open, StaticDb.Instance.box[m_boxId]));
      Utils.Analytics.AnalyticsManager.Instance.OnSpendMoney("box_" + m_boxId.ToString(), price);
      gameObject.SetActive(false);
    }
  }
}
