using LevelObjects;
using MMO.Client.Unity.World.Objects;
using MMO.DbProxy.StaticData;
using MMO.Server.World.Objects;
using UI;
using UI.Battle;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Utils.UiAnim;

namespace GameStart
{
    /// <summary>
    /// What a battle level's scene file holds besides its roots' references, put in when the
    /// level is built: the ground (a box on the Default layer whose top is y = 0, 100 x 100 round
    /// the room's middle at 50, 50), a crate that breaks when a player walks into it and a
    /// lighting area that tints the ambient light round 50, 80 while it is in view; the HUD's
    /// animated labels (each text with its own effects player), its overlays and dialogs hidden
    /// until needed, the minimap's layer and marker, the radar's size, the emoji picker's items and
    /// a weapon slot button (with its drop button) for each slot type; and the objects of the
    /// level's game mode: the teams' flags, or their bases (6 units wide, to be shot at), or the
    /// capture points A, B and C with the two teams' score bars.
    /// </summary>
    public class LevelFill : MonoBehaviour
    {
        private void Awake()
        {
            Transform ground = new GameObject("Ground", typeof(BoxCollider)).transform;
            ground.position = new Vector3(50, -0.5f, 50);
            ground.localScale = new Vector3(100, 1, 100);

            GameObject crate = new GameObject("Crate", typeof(Rigidbody), typeof(BoxCollider));
            crate.SetActive(false);
            crate.transform.position = new Vector3(50, 0.5f, 60);
            crate.GetComponent<BoxCollider>().isTrigger = true;
            DestructibleEnv env = crate.AddComponent<DestructibleEnv>();
            env.m_eMoveMode = MMO.Utility.MoveMode.TRASH;
            env.m_deathEffect = new GameObject("CrateBreak", typeof(Utils.ObjectInPool)).transform;
            env.m_deathEffect.gameObject.SetActive(false);
            crate.SetActive(true);

            LightingArea lighting = Scenes.Add<LightingArea>(transform, "LightingArea");
            lighting.transform.position = new Vector3(50, 0, 80);
            lighting.m_fRadius = 10;
            lighting.m_color = new Color(0.2f, 0.3f, 0.6f);
            lighting.m_fChangeTime = 2;

            BattleUi ui = FindObjectOfType<BattleUi>();
            Hud(ui);
            ModeObjects(ui);
        }

        private static void Hud(BattleUi ui)
        {
            ui.m_xpInfoView.gameObject.SetActive(true);
            ui.m_xpInfoView.m_effect = Effects(ui.m_xpInfoView.m_text);
            ui.m_xpInfoView.m_text.name = "reward";
            ui.m_hitPrefab.m_damage = Effects(ui.m_hitPrefab.m_text);
            ui.m_hitPrefab.m_text.name = "damage";
            UI.Battle.DM.RulesInfoView dm = FindObjectOfType<UI.Battle.DM.RulesInfoView>();
            if (dm != null)
            {
                dm.m_rank = Effects(Scenes.Add<Text>(dm.transform, "m_rank"));
                Effects(dm.m_roundTime);
            }
            UI.Battle.TeamDM.RulesInfoView team = FindObjectOfType<UI.Battle.TeamDM.RulesInfoView>();
            if (team != null)
            {
                team.m_myScore = Effects(Scenes.Add<Text>(team.transform, "m_myScore"));
                team.m_enamyScore = Effects(Scenes.Add<Text>(team.transform, "m_enamyScore"));
                Effects(team.m_roundTime);
            }
            foreach (Component hidden in new Component[] { ui.m_sniperReticle, ui.m_blood, ui.m_bloodTarget, ui.m_connectionLostDlg, ui.m_map })
                hidden.gameObject.SetActive(false);
            Widget<SniperAutoAttackIndicator>(ui.m_sniperReticle, "SniperAim");

            UI.MiniMap.View map = FindObjectOfType<Rules.GameRules>().m_miniMap;
            Transform layer = new GameObject("MapLayer").transform;
            layer.SetParent(map.transform, false);
            map.m_layers = new[] { (RectTransform)layer };
            map.m_arPrefabs = new[] { (RectTransform)Host.CreatePrefab<Transform>("MapMarker") };
            map.gameObject.SetActive(true);
            FindObjectOfType<UI.MiniMap.RadarView>().m_size = 100;
            EmojiDlg emoji = FindObjectOfType<EmojiDlg>();
            foreach (EmojiInfo info in Factory.Instance.m_emoji)
                Scenes.Add<EmojiItemView>(emoji.m_dialogView, "Emoji-" + info.m_tag).m_name = info.m_tag;

            for (EWeaponSlotType type = EWeaponSlotType.AUTO1; type <= EWeaponSlotType.AUTO2; type++)
            {
                LocalPlayerWeaponSlot slot = Widget<LocalPlayerWeaponSlot>(ui.m_inGameGui, "Slot" + type);
                slot.m_weaponSlotType = type;
                slot.gameObject.AddComponent<Button>().onClick.AddListener(slot.OnActivate);
                slot.m_dropWeapon.name = "Drop" + type;
                slot.m_dropWeapon.onClick.AddListener(slot.DropWeapon);
            }
        }

        private static void ModeObjects(BattleUi ui)
        {
            Rules.CTFView ctf = FindObjectOfType<Rules.CTFView>();
            if (ctf != null)
            {
                Place(ctf.m_flagTeam1, 1).teamId = 1;
                Place(ctf.m_flagTeam2, 2).teamId = 2;
            }
            Rules.DestroyBase bases = FindObjectOfType<Rules.DestroyBase>();
            if (bases != null)
            {
                foreach (Destroyable teamBase in new[] { bases.m_redFlag, bases.m_blueFlag })
                {
                    teamBase.gameObject.AddComponent<BoxCollider>();
                    teamBase.transform.localScale = new Vector3(6, 6, 6);
                }
                Place(bases.m_redFlag, 1).teamId = 1;
                Place(bases.m_blueFlag, 2).teamId = 2;
            }
            Rules.Domination domination = FindObjectOfType<Rules.Domination>();
            if (domination != null)
            {
                string[] names = { "A", "B", "C" };
                for (int i = 0; i < names.Length; i++)
                {
                    DominationPoint point = Scenes.Add<DominationPoint>(domination.transform, "Point" + names[i]);
                    point.m_name = names[i];
                    point.transform.position = new Vector3(35 + 15 * i, 0, 35 + 15 * i);
                }
                Widget<TeamScoreProgressView>(ui.transform, "MyScore").m_isFriend = true;
                Widget<TeamScoreProgressView>(ui.transform, "EnemyScore");
            }
        }

        /// <summary>A team's flag or base, shown at the team's base: x 30 for team 1, 70 for team 2.</summary>
        private static T Place<T>(T teamObject, int team) where T : Component
        {
            teamObject.transform.position = new Vector3(team == 1 ? 30 : 70, 0, 50);
            teamObject.gameObject.SetActive(true);
            return teamObject;
        }

        /// <summary>The effects player of a label, on the label.</summary>
        private static TextEffectsPlayer Effects(Text text)
        {
            return text.gameObject.AddComponent<TextEffectsPlayer>();
        }

        /// <summary>A widget of the HUD with blank parts of its own, under a parent.</summary>
        private static T Widget<T>(Transform parent, string name) where T : Component
        {
            T widget = Instantiate(Host.CreatePrefab<T>(name), parent);
            widget.name = name;
            return widget;
        }
    }
}
