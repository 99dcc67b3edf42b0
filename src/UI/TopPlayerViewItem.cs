using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// One row of the top players board.
    /// </summary>
    public class TopPlayerViewItem : MonoBehaviour
    {
        public Text m_position;
        public Text m_name;
        public Text m_xp;
    }
}
