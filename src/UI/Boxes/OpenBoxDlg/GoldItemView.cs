/*
 * Shows a reward amount with a plus sign, so 250 becomes "+250".
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.Boxes.OpenBoxDlg
{
  public class GoldItemView : MonoBehaviour
  {
    public Text m_count;

    public void Init(int count)
    {
      m_count.text = "+" + count.ToString();
    }
  }
}
