using System;
using UnityEngine.StandIn;

namespace GameStart
{
    /// <summary>
    /// The game's scenes in build order, each as the component types of its root objects, and the
    /// resources the scripts load by name.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Host.RegisterScene("Start", typeof(EntryPoint.AppEntry), typeof(UI.StartScreen));
            Host.RegisterScene("MechAngar",
                typeof(UI.SelectCharacterScreen),
                typeof(UI.MechSetup.Customize),
                typeof(Bundles),
                typeof(HangarScene),
                typeof(UI.UpgradeMiniWidget),
                typeof(WeaponsPage),
                typeof(UI.RewardEndGameDlg),
                typeof(UI.TopPlayerView),
                typeof(HangarFill));
            Host.RegisterScene("SelectGameRules");
            Host.RegisterScene("Lobby");
            Host.RegisterScene("Map_3");
            ObjectsFactory.Register();
        }
    }
}
