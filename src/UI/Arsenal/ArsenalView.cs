using UnityEngine;

namespace UI.Arsenal
{
    /// <summary>
    /// The hangar's arsenal page, shown by SelectCharacterScreen.
    /// </summary>
    public class ArsenalView : MonoBehaviour
    {
    }
}
