using UnityEngine;

namespace UI
{
    /// <summary>
    /// The change-name dialog, shown and hidden by the profile.
    /// </summary>
    public class ChangeNameDlg : MonoBehaviour
    {
    }
}
