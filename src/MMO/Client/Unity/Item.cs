using System;
using System.Collections;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.World.Rules;
using UnityEngine;

namespace MMO.Client.Unity
{
    /// <summary>
    /// An item of the battle world as the server sends it: its state, place and properties, the
    /// events its views follow, and, for the player's own mech, the requests that move it.
    /// </summary>
    public class Item
    {
        protected readonly NetGame m_game;

        public event Action<Item, ItemMoved> Moved;
        public event Action<Item, Vector3> LookingTo;
        /// <summary>New state, old state.</summary>
        public event Action<EItemStates, EItemStates> StateChanged;
        public event Action<Item> Teleported;
        public event Action<ItemSynchPos> onItemSynchPos;
        /// <summary>All properties at once, after the item is made.</summary>
        public event Action<Item> SetProperty;
        public event Action<Item, string, object> PropertyChanged;
        public event Action<Item, bool> VisibilityChanged;
        public event Action<string> OnShowEmoji;
        public event Action onJump;
        /// <summary>Item, interactor id, instance id.</summary>
        public event Action<Item, int, int> AddInteractor;
        /// <summary>Item, instance id.</summary>
        public event Action<Item, int> RemoveInteractor;
        public event Action<Item> OnDestroy;

        public Item(NetGame game, ItemReplicationSnapshot snapshot, Hashtable properties)
        {
            m_game = game;
            Replication = snapshot;
            Property = properties;
            Id = snapshot.m_id;
            Type = snapshot.m_type;
            State = (EItemStates)snapshot.m_state;
            Position = NetGame.ToVector(snapshot.m_position);
            Rotation = snapshot.m_rotation;
            IsMine = snapshot.m_isMine;
            Team = snapshot.m_team;
        }

        public int Id { get; private set; }
        public EItemType Type { get; private set; }
        /// <summary>The item as it was first sent.</summary>
        public ItemReplicationSnapshot Replication { get; private set; }
        /// <summary>Properties by name; a missing one reads as null.</summary>
        public Hashtable Property { get; private set; }
        public EItemStates State { get; private set; }
        public Vector3 Position { get; private set; }
        /// <summary>Yaw in degrees.</summary>
        public float Rotation { get; private set; }
        /// <summary>This client drives the item.</summary>
        public bool IsMine { get; set; }
        public int Team { get; private set; }
        /// <summary>Set by the view: a Core.ItemUserData with its object.</summary>
        public object UserData { get; set; }

        public string Name { get { return Property[ItemPropertiesName.Name] as string; } }

        public int Xp { get { return (int)Property[ItemPropertiesName.Xp]; } }

        /// <summary>A player the server drives.</summary>
        public bool IsServerAiUser { get { return Property.ContainsKey(ItemPropertiesName.ServerAi); } }

        /// <summary>An AI item a player's client drives.</summary>
        public bool IsAiUser { get { return Property.ContainsKey(ItemPropertiesName.AiOwnerId); } }

        /// <summary>
        /// Sends the mech's position and the seconds since the last one; the server answers each.
        /// </summary>
        public void RequestMove(float dt, float moveTime, Vector3 position)
        {
            Position = position;
            m_game.SendItemRequest(EItemRequestCode.ItemMove, new ItemMoved { m_position = NetGame.ToVec3(position), m_dt = dt });
        }

        public void RequestLookToPoint(Vector3 point)
        {
            m_game.SendItemRequest(EItemRequestCode.ItemLook, NetGame.ToVec3(point));
        }

        public void RequestJump()
        {
            m_game.SendItemRequest(EItemRequestCode.ItemJump, new object());
        }

        internal void ApplyProperties()
        {
            if (SetProperty != null)
                SetProperty(this);
        }

        internal void ChangeProperty(string name, object value)
        {
            Property[name] = value;
            if (name == Base.Property_ItemTeam)
                Team = (int)value;
            if (PropertyChanged != null)
                PropertyChanged(this, name, value);
        }

        internal void ChangeState(EItemStates state)
        {
            EItemStates old = State;
            State = state;
            if (StateChanged != null)
                StateChanged(state, old);
        }

        internal void Move(ItemMoved moved)
        {
            Position = NetGame.ToVector(moved.m_position);
            if (Moved != null)
                Moved(this, moved);
        }

        internal void SynchPos(ItemSynchPos pos)
        {
            Position = NetGame.ToVector(pos.m_position);
            Rotation = pos.m_rotation;
            if (onItemSynchPos != null)
                onItemSynchPos(pos);
            if (Teleported != null)
                Teleported(this);
        }

        internal void Jump()
        {
            if (onJump != null)
                onJump();
        }

        internal void LookTo(Vector3 point)
        {
            if (LookingTo != null)
                LookingTo(this, point);
        }

        internal void ShowEmoji(string emoji)
        {
            if (OnShowEmoji != null)
                OnShowEmoji(emoji);
        }

        internal void AddInteractorInstance(int interactorId, int instanceId)
        {
            if (AddInteractor != null)
                AddInteractor(this, interactorId, instanceId);
        }

        internal void RemoveInteractorInstance(int instanceId)
        {
            if (RemoveInteractor != null)
                RemoveInteractor(this, instanceId);
        }

        internal void Destroy()
        {
            if (OnDestroy != null)
                OnDestroy(this);
        }
    }
}
