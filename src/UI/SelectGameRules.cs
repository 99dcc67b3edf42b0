using MMO.Common.World.Rules;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Root of the "SelectGameRules" scene: the game mode chosen goes to the Lobby, which asks
    /// for a battle of that mode; back returns to the hangar.
    /// </summary>
    public class SelectGameRules : MonoBehaviour
    {
        public void OnSelectRules(EGameRules rules)
        {
            Lobby.SelectedRules = rules;
            Application.LoadLevel("Lobby");
        }

        public void OnPressBack()
        {
            Application.LoadLevel("MechAngar");
        }
    }
}
