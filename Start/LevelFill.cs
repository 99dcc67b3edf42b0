using LevelObjects;
using MMO.DbProxy.StaticData;
using UI;
using UI.Battle;
using UnityEngine;
using UnityEngine.StandIn;
using Utils.UiAnim;

namespace GameStart
{
    /// <summary>
    /// What a battle level's scene file holds besides its roots' references, put in when the
    /// level is built: the ground (a box on the Default layer whose top is y = 0, 100 x 100 round
    /// the room's middle at 50, 50) and a crate that breaks when a player walks into it; the HUD's labels shown from the start, each text with its
    /// effects player on it; in the HUD, a weapon slot button for each slot type; and the objects of
    /// the level's game mode where the room has them: the teams' flags, or their bases (6 units wide, to be shot at), the capture points
    /// A, B and C with the two teams' score bars.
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

            BattleUi ui = FindObjectOfType<BattleUi>();
            ui.m_xpInfoView.gameObject.SetActive(true);
            ui.m_xpInfoView.m_effect = Effects(ui.m_xpInfoView.m_text);
            ui.m_hitPrefab.m_damage = Effects(ui.m_hitPrefab.m_text);
            UI.Battle.DM.RulesInfoView dm = FindObjectOfType<UI.Battle.DM.RulesInfoView>();
            if (dm != null)
            {
                dm.m_rank = Effects(Label(dm.transform, "m_rank"));
                Effects(dm.m_roundTime);
            }
            UI.Battle.TeamDM.RulesInfoView team = FindObjectOfType<UI.Battle.TeamDM.RulesInfoView>();
            if (team != null)
            {
                team.m_myScore = Effects(Label(team.transform, "m_myScore"));
                team.m_enamyScore = Effects(Label(team.transform, "m_enamyScore"));
                Effects(team.m_roundTime);
            }

            for (EWeaponSlotType type = EWeaponSlotType.AUTO1; type <= EWeaponSlotType.AUTO2; type++)
                Widget<LocalPlayerWeaponSlot>(ui.m_inGameGui, "Slot" + type).m_weaponSlotType = type;

            Rules.CTFView ctf = FindObjectOfType<Rules.CTFView>();
            if (ctf != null)
            {
                Place(ctf.m_flagTeam1, 1).teamId = 1;
                Place(ctf.m_flagTeam2, 2).teamId = 2;
            }
            Rules.DestroyBase bases = FindObjectOfType<Rules.DestroyBase>();
            if (bases != null)
            {
                foreach (MMO.Client.Unity.World.Objects.Destroyable teamBase in new[] { bases.m_redFlag, bases.m_blueFlag })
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
                    MMO.Server.World.Objects.DominationPoint point = new GameObject("Point" + names[i]).AddComponent<MMO.Server.World.Objects.DominationPoint>();
                    point.m_name = names[i];
                    point.transform.SetParent(domination.transform, false);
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

        private static UnityEngine.UI.Text Label(Transform parent, string name)
        {
            UnityEngine.UI.Text text = new GameObject(name, typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
            text.transform.SetParent(parent, false);
            return text;
        }

        /// <summary>The effects player of a label, on the label.</summary>
        private static TextEffectsPlayer Effects(UnityEngine.UI.Text text)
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
