/*
 * Shows one player's row in the in-game team scoreboard, with name, kills, deaths and level read
 * from an Item and kept current through the item's change events. Init stores the item and the two
 * list containers, fills the texts through OnEnable and places the row under the own-team or
 * enemy-team list. Each kills change re-sorts every row under the current parent by descending
 * kills. The row removes itself when the item is destroyed or becomes a server AI, and OnDestroy
 * drops the handlers that Init added.
 */
using EntryPoint;
using MMO.Client.Unity;
using Rules;
using UnityEngine;

namespace UI
{
    public class InGameTeamListElement : MonoBehaviour
    {
        public UnityEngine.UI.Text m_name;
        public UnityEngine.UI.Text m_kills;
        public UnityEngine.UI.Text m_death;
        public UnityEngine.UI.Text m_level;

        Item m_item;
        RectTransform m_myTeamList, m_enamyTeamList;

        /// <summary>
        /// Copy of the avatar's kill count that the sort in OnPropChanged reads on every sibling
        /// row.
        /// </summary>
        public int Kills { get; private set; }

        void OnEnable()
        {
            // Unity can enable the object before Init has set an item, so this returns early then,
            // which is why Init calls OnEnable again.
            if (m_item == null)
            {
                return;
            }

            // Only avatar items carry kill, death and experience stats; any other item type leaves
            // all four texts unchanged.
            MMO.Client.Unity.Items.AvatarItem avatar = m_item as MMO.Client.Unity.Items.AvatarItem;
            if (avatar != null)
            {
                m_name.text = Core.Game.Instance.LocalizeString(m_item.Name);
                Kills = avatar.KillsStats;
                m_kills.text = avatar.KillsStats.ToString();
                m_death.text = avatar.DeathStats.ToString();
                m_level.text = Core.Game.Xp2LevelName(avatar.Xp);
            }
        }

        void OnDestroy()
        {
            // Handlers are removed only while Rules exists. m_item is null after OnItemDestroy, so
            // the item's events are skipped in that case.
            if (Core.Game.Instance.Rules != null)
            {
                Core.Game.Instance.Rules.onChangeLocalPlayerTeam -= OnLocalPlayerChangeTeam;

                if (m_item != null)
                {
                    m_item.OnDestroy -= OnItemDestroy;
                    m_item.PropertyChanged -= OnPropChanged;
                    m_item.SetProperty -= OnSetProperty;
                }
            }
        }

        /// <summary>
        /// Call once after the row is created; OnDestroy removes the handlers added here. Placement
        /// waits until the local player has an item, and until then the row stays where it was
        /// created and a later team-change event moves it.
        /// </summary>
        public void Init(Item item, RectTransform myTeam, RectTransform enamyTeam)
        {
            m_item = item;
            m_item.OnDestroy += OnItemDestroy;
            m_item.PropertyChanged += OnPropChanged;
            m_item.SetProperty += OnSetProperty;

            m_myTeamList = myTeam;
            m_enamyTeamList = enamyTeam;

            OnEnable();
            Core.Game.Instance.Rules.onChangeLocalPlayerTeam += OnLocalPlayerChangeTeam;
            if (Core.Game.Instance.Rules.LocalPlayer != null && Core.Game.Instance.Rules.LocalPlayer.Item != null)
            {
                OnLocalPlayerChangeTeam();
            }
        }

        private void OnSetProperty(Item obj)
        {
            if (obj.IsServerAiUser)
            {
                GameObject.Destroy(gameObject);
            }
        }

        /// <summary>
        /// Reacts only to the properties this row shows, comparing the name with the shared
        /// property-name constants.
        /// </summary>
        private void OnPropChanged(Item item, string name, object val)
        {
            if (MMO.Common.ItemPropertiesName.Xp == name)
            {
                MMO.Client.Unity.Items.AvatarItem avatar = m_item as MMO.Client.Unity.Items.AvatarItem;
                m_level.text = Core.Game.Xp2LevelName(avatar.Xp);
            }
            else if (MMO.Common.ItemPropertiesName.Name == name)
            {
                m_name.text = Core.Game.Instance.LocalizeString(m_item.Name);
            }
            else if (MMO.Common.World.Rules.Base.Property_ItemDeads == name)
            {
                MMO.Client.Unity.Items.AvatarItem avatar = m_item as MMO.Client.Unity.Items.AvatarItem;
                m_death.text = avatar.DeathStats.ToString();
            }
            else if (MMO.Common.World.Rules.Base.Property_ItemTeam == name)
            {
                OnLocalPlayerChangeTeam();
            }
            else if (MMO.Common.World.Rules.Base.Property_ItemKills == name)
            {
                MMO.Client.Unity.Items.AvatarItem avatar = m_item as MMO.Client.Unity.Items.AvatarItem;
                Kills = avatar.KillsStats;
                m_kills.text = avatar.KillsStats.ToString();

                // Reorders every row under the same parent by descending kills, because the key
                // 10000 - Kills reverses OrderBy's ascending order. Kills of 9, 5 and 2 give keys
                // 9991, 9995 and 9998 and land at sibling indexes 0, 1 and 2. OrderBy is stable,
                // so rows with equal kills keep their previous relative order.
                int iSiblingIndex = 0;
                InGameTeamListElement[] members = transform.parent.GetComponentsInChildren<InGameTeamListElement>();
                foreach (var member in System.Linq.Enumerable.OrderBy(members, (el) =>
                {
                    return 10000 - el.Kills;
                }))
                {
                    member.transform.SetSiblingIndex(iSiblingIndex);
                    ++iSiblingIndex;
                }

            }
            else if (MMO.Common.ItemPropertiesName.ServerAi == name)
            {
                GameObject.Destroy(gameObject);
            }
        }

        /// <summary>
        /// With an enemy team, this item's team is compared with the local player's team to choose
        /// the list; otherwise every row goes into the own-team list. Passing false to SetParent
        /// keeps the local position, rotation and scale instead of the world position.
        /// </summary>
        public void OnLocalPlayerChangeTeam()
        {
            if (Core.Game.Instance.Rules.HaveEnamyTeam)
            {
                if (m_item.Team == Core.Game.Instance.Rules.LocalPlayer.Item.Team)
                {
                    transform.SetParent(m_myTeamList, false);
                }
                else
                {
                    transform.SetParent(m_enamyTeamList, false);
                }
            }
            else
            {
                transform.SetParent(m_myTeamList, false);
            }
        }

        void OnItemDestroy(Item item)
        {
            // Cleared first so that OnDestroy does not touch the destroyed item's events.
            m_item = null;
            AppEntry.DestroyGameObject(gameObject);
        }
    }
}
