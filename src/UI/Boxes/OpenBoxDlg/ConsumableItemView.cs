/*
 * Fills one reward card for a weapon: the icon looked up by weapon id in the factory, the name and
 * the count.
 */
using UnityEngine;
using StaticData;
using UnityEngine.UI;

namespace UI.Boxes.OpenBoxDlg
{
  public class ConsumableItemView : MonoBehaviour
  {
    public Image m_icon;
    public Text m_name;
    public Text m_count;

    public void Init(weapon weaponRec, int count)
    {
      m_icon.sprite = LevelObjects.Factory.Instance.m_weapons[weaponRec.id].m_icon;

      m_name.text = weaponRec.name;
      m_count.text = count.ToString();
    }
  }
}
