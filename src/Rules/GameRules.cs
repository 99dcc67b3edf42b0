/*
 * Base MonoBehaviour for a level's game rules. Start registers it as the global
 * Core.Game.Instance.Rules, runs the virtual Init, and only then activates m_activationList
 * objects, so those objects can already find the rules. Update forwards to the virtual OnUpdate.
 * Server ruler events update the round timer here; subclasses add score handling and then call the
 * base handler. OnDestroy clears the global reference only if it still points here.
 */
using Core;

using UnityEngine;

namespace Rules
{

	public class GameRules : MonoBehaviour
	{
		public UI.MiniMap.View m_miniMap;
		public UI.Battle.BattleUi m_canvas;
		public RectTransform m_lablesRoot;
		public Map m_map;
		public Transform[] m_activationList;

		public System.Action onChangeLocalPlayerTeam;

        /// <summary>
        /// Set by OnCreatePlayer and used by subclasses as the local player; null until a player is
        /// created.
        /// </summary>
        public LevelObjects.Player LocalPlayer { get; private set; }

	    public Map Map
	    {
		    get { return m_map; }
	    }

	    public UI.MiniMap.View MiniMap
	    {
		    get { return m_miniMap; }
	    }

	    public virtual bool HaveEnamyTeam { get { return false; } }

        void Start()
		{
			Core.Game.Instance.Rules = this;
			Init();

			foreach (var child in m_activationList)
				child.gameObject.SetActive(true);
		}

		void OnDestroy()
		{
			if (Core.Game.Instance.Rules == this)
				Core.Game.Instance.Rules = null;
		}

        void Update()
        {
			OnUpdate();
        }

		protected virtual void Init()
		{
			
		}

		protected virtual void OnUpdate()
		{
			
		}

        public virtual void OnCreatePlayer(LevelObjects.Player pl)
        {
            LocalPlayer = pl;

			m_canvas.OnCreatePlayer(pl);

        }
        
        public virtual void OnGameRulerEvent(int iEventId, System.Collections.Hashtable param)
		{
			if (iEventId == (int)MMO.Common.EGameEvent.GAME_RULER_EVENT_GLOBAL_TIME_CHANGED)
			{
				if (param.ContainsKey ("timer")) 
				{
					// A timer value that is not a boxed int is ignored and the displayed timer
					// stays unchanged.
					int? iNewTime = param ["timer"] as int?;
					if (iNewTime.HasValue)
					{
						m_canvas.SetRoundTimer(iNewTime.Value);
					}
				}
			}
		}

		public void OnPlayerDamageInfo(MMO.Client.Unity.Item caster, MMO.Common.NetData.Sv2Cl_DamageInfo data)
		{
			m_canvas.OnPlayerDamageInfo(caster, data);
		}

		/// <summary>
		/// Listeners are notified on every call before the minimap's team is updated; the minimap
		/// update is skipped when no minimap is assigned.
		/// </summary>
		public virtual void OnCangePlayerTeam(LevelObjects.Player pl, int iNewTeam)
		{
			if (onChangeLocalPlayerTeam != null)
				onChangeLocalPlayerTeam();

			if (MiniMap)
				MiniMap.SetTeam(iNewTeam);
		}

		/// <summary>
		/// Returns false and leaves value untouched when the key is missing or its value is not an
		/// int. On success it writes value and returns true.
		/// </summary>
		protected bool TryReadValue(string name, System.Collections.Hashtable table, ref int value)
		{
			if (!table.ContainsKey(name))
				return false;
			
			int? found = table [name] as int?;
			if (!found.HasValue)
				return false;
			
			value = found.Value;
			return true;
		}
	}

}
