/*
 * Domination-mode rules: whenever a player is created, every DominationPoint among this object's
 * children gets two copies of one view prefab, a world label and a HUD indicator. Init and
 * OnUpdate do nothing.
 */
using UnityEngine;
using LevelObjects;
using UI.Battle;

namespace Rules
{
	public class Domination : GameRules
	{
        public RectTransform m_uiLableParant;
        public RectTransform m_dominationPointsParentInUi;
        public DominationPointView m_dominationPointsPref;

        public override bool HaveEnamyTeam { get { return true; } }

		protected override void Init()
		{
			
		}

        public override void OnCreatePlayer(Player pl)
        {
            // Views are made on each call, so every created player adds another pair for each
            // point.
            base.OnCreatePlayer(pl);

            // Two views are made for each point: a world label and an indicator in the HUD.
            var dominationPoints = GetComponentsInChildren<MMO.Server.World.Objects.DominationPoint>();
			
            foreach (var dominationPoint in dominationPoints)
            {
				var lable = Instantiate(m_dominationPointsPref);
                lable.DominationPoint = dominationPoint;
                // Passing false keeps the prefab's local layout under the new parent instead of
                // its world position.
                lable.transform.SetParent(m_uiLableParant, false);

                var uiPointIndicator = Instantiate(m_dominationPointsPref);
                uiPointIndicator.DominationPoint = dominationPoint;
                // Only the HUD copy sets UiMode; the label keeps the prefab's value.
                uiPointIndicator.UiMode = true;
                uiPointIndicator.transform.SetParent(m_dominationPointsParentInUi, false);
            }
        }

		protected override void OnUpdate ()
		{
			
		}
	}

}
