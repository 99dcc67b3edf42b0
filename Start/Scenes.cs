using System;
using UnityEngine.StandIn;

namespace GameStart
{
    /// <summary>
    /// The game's scenes in build order, each as the component types of its root objects.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Host.RegisterScene("Start", typeof(EntryPoint.AppEntry), typeof(UI.StartScreen));
            Host.RegisterScene("MechAngar");
            Host.RegisterScene("SelectGameRules");
            Host.RegisterScene("Lobby");
            Host.RegisterScene("Map_3");
        }
    }
}
