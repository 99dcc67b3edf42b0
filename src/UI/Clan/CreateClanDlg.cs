using UnityEngine;

namespace UI.Clan
{
    /// <summary>
    /// The create-clan page of the social window's clans tab.
    /// </summary>
    public class CreateClanDlg : MonoBehaviour
    {
    }
}
