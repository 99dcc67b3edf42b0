using UnityEngine;

namespace UI.Garage
{
    /// <summary>
    /// The hangar's garage page, shown by SelectCharacterScreen.
    /// </summary>
    public class GarageView : MonoBehaviour
    {
    }
}
