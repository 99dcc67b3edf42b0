using System;
using UnityEngine;
using UnityEngine.StandIn;

namespace GameStart
{
    /// <summary>
    /// The game's layer names, its scenes in build order, each as the component types of its root
    /// objects, and the resources the scripts load by name.
    /// </summary>
    public static class Scenes
    {
        public static void Register()
        {
            Host.SetLayerName(10, "other player");
            Host.RegisterScene("Start", typeof(EntryPoint.AppEntry), typeof(UI.StartScreen));
            Host.RegisterScene("MechAngar",
                typeof(UI.SelectCharacterScreen),
                typeof(UI.MechSetup.Customize),
                typeof(Bundles),
                typeof(UI.UpgradeMiniWidget),
                typeof(WeaponsPage),
                typeof(UI.RewardEndGameDlg),
                typeof(HangarFill),
                typeof(UI.TopPlayerView),
                typeof(UI.BrifingScreen),
                typeof(UI.BoxSlotsPanel),
                typeof(UI.StarterPackBanner),
                typeof(UI.PromoBannersManager),
                typeof(UI.ShopBtnWithOffer),
                typeof(UI.VipTimer),
                typeof(HangarShop));
            Host.RegisterScene("SelectGameRules", typeof(UI.SelectGameRules));
            Host.RegisterScene("Lobby", typeof(UI.Lobby));
            Level("Map_3", typeof(Rules.Deathmatch), typeof(UI.Battle.DM.RulesInfoView));
            Level("Map_3_TeamDeathmatch", typeof(Rules.TeamDeathmatch), typeof(UI.Battle.TeamDM.RulesInfoView));
            Level("Map_3_CaptureTheFlag", typeof(Rules.CTFView), typeof(UI.Battle.TeamDM.RulesInfoView));
            Level("Map_3_DestroyBase", typeof(Rules.DestroyBase), typeof(UI.Battle.TeamDM.RulesInfoView));
            Level("Map_3_Domination", typeof(Rules.Domination), typeof(UI.Battle.TeamDM.RulesInfoView));
            ObjectsFactory.Register();
        }

        /// <summary>
        /// A new object with a component of type T under the parent, as a scene file would hold
        /// it: made asleep and woken under its parent, so one under a hidden object stays asleep.
        /// </summary>
        internal static T Add<T>(Transform parent, string name) where T : Component
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(parent, false);
            T c = (T)go.AddComponent(typeof(T));
            go.SetActive(true);
            return c;
        }

        /// <summary>
        /// A battle level: its camera, the HUD and its widgets, the rules of its game mode with
        /// their view, and what tells the battle that the level has loaded.
        /// </summary>
        private static void Level(string name, Type rules, Type rulesView)
        {
            Host.RegisterScene(name, typeof(UnityEngine.Camera), typeof(UI.Battle.BattleUi), rules, rulesView,
                typeof(UI.LocalPlayerHpBar), typeof(UI.LocalPLayerActiveSlotView), typeof(UI.Battle.Reticle),
                typeof(UI.EmojiDlg), typeof(UI.MiniMap.RadarView), typeof(UI.Radar),
                typeof(LevelObjects.EnterToWorldListener), typeof(LevelFill));
        }
    }
}
