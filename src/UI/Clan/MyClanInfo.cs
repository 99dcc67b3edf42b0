using UnityEngine;

namespace UI.Clan
{
    /// <summary>
    /// The player's clan page of the social window's clans tab.
    /// </summary>
    public class MyClanInfo : MonoBehaviour
    {
    }
}
