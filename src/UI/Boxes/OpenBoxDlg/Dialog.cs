/*
 * Reveals the rewards in a box release response one card at a time. Init turns each reward into a
 * deferred step, in the order gold, money, then each item by type, and shows the first one.
 * OnPressNextItem hides all four views, runs the next step, updates the remaining count and
 * replays both animations. After the last step, the next press hides the dialog.
 */
using MMO.Common.Operations;
using StaticData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Boxes.OpenBoxDlg
{
  public class Dialog : MonoBehaviour
  {
    public GoldItemView m_goldView;
    public GoldItemView m_moneyView;
    public SkinOrHatItemView m_skinOrHatsView;
    public ConsumableItemView m_consumableView;

    public Image m_boxIcon;

    public Text m_cartsCount;

    public UnityEngine.Playables.PlayableDirector m_boxAnim;
    public UnityEngine.Playables.PlayableDirector m_openAnim;

    private Cl2Rc_TryReleaseBox.Response m_responce;

    private int m_iterationStep;

    /// <summary>
    /// Each step is a closure that activates one view and fills it; the steps run in the order they
    /// were added.
    /// </summary>
    private List<Action> m_steps = new List<Action>();

    public void Init(Cl2Rc_TryReleaseBox.Response responce)
    {
      m_responce = responce;

      m_steps.Clear();
      m_iterationStep = 0;

      // Gold and money add a step only when the amount is positive.
      if (m_responce.m_addGold > 0)
      {
        m_goldView.Init(m_responce.m_addGold);
        m_steps.Add(()=> { m_goldView.gameObject.SetActive(true); });
      }

      if (m_responce.m_addMoney > 0)
      {
        m_moneyView.Init(m_responce.m_addMoney);
        m_steps.Add(() => { m_moneyView.gameObject.SetActive(true); });
      }

      // Items of any other type add no step and are not shown.
      foreach(var it in m_responce.m_addItems)
      {
        if(it.m_type == Cl2Rc_TryReleaseBox.EItemType.E_VEHICLE)
        {
          m_steps.Add(() =>
          {
            int id = it.m_id;
            m_skinOrHatsView.gameObject.SetActive(true);
            m_skinOrHatsView.InitSkin(StaticDb.Instance.vehicle[id], it.m_addCount);
          });
        }

        if(it.m_type == Cl2Rc_TryReleaseBox.EItemType.E_DECORATION_ITEM)
        {
          m_steps.Add(() =>
          {
            int id = it.m_id;
            m_skinOrHatsView.gameObject.SetActive(true);
            m_skinOrHatsView.InitHat(StaticDb.Instance.custom_item[id], it.m_addCount);
          });
        }

        if (it.m_type == Cl2Rc_TryReleaseBox.EItemType.E_WEAPON)
        {
          m_steps.Add(() =>
          {
            int id = it.m_id;
            m_consumableView.gameObject.SetActive(true);
            m_consumableView.Init(StaticDb.Instance.weapon[id], it.m_addCount);
          });
        }
      }

      m_boxIcon.sprite = LevelObjects.Factory.Instance.m_boxes[responce.m_boxId].openSprite;

      // With 3 steps this shows "3" for a moment; the call below then runs the first step and sets
      // it to "2".
      if(m_steps.Count == 0)
        m_cartsCount.text = string.Empty; 
      else
        m_cartsCount.text = m_steps.Count.ToString();

      OnPressNextItem();
    }

    public void OnPressNextItem()
    {
      m_goldView.gameObject.SetActive(false);
      m_moneyView.gameObject.SetActive(false);
      m_skinOrHatsView.gameObject.SetActive(false);
      m_consumableView.gameObject.SetActive(false);

      // With no steps at all, the first call closes the dialog at once.
      if(m_iterationStep >= m_steps.Count)
      {
        gameObject.SetActive(false);
        return;
      }

      m_steps[m_iterationStep]();
      m_iterationStep++;

      // With 3 steps, the count reads "1" after the second step and is blank after the third.
      int cartsLeft = m_steps.Count - m_iterationStep;
      if (cartsLeft == 0)
        m_cartsCount.text = string.Empty;
      else
        m_cartsCount.text = cartsLeft.ToString();

      m_boxAnim.Stop();
      m_boxAnim.Play();

      m_openAnim.Stop();
      m_openAnim.Play();
    }
  }
}
