/*
 * Customization panel for the mech preview of a SelectCharacterScreen. Next and previous step the
 * preview through the factory tank indices with wraparound and skip vehicles hidden in the table.
 * Cancel restores the vehicle that was selected when the panel opened. Save stores the previewed
 * vehicle for VIP players and opens the gold purchase dialog for everyone else.
 */
using UnityEngine;
using UnityEngine.UI;
using LevelObjects;
using UI;
using StaticData;
using Core;


namespace UI.MechSetup
{
	public class Customize : MonoBehaviour 
	{
		public ChangeColor m_primaryColor;
		public ChangeColor m_secondaryColor;
		public SelectCharacterScreen m_owner;

        int m_startVehicelId;
        /// <summary>
        /// Remembers the vehicle selected on opening so that Cancel can return the preview to it.
        /// </summary>
        public void OnEnable()
        {
            m_startVehicelId = m_owner.SelectedVehicle;
           
        }

		public void OnPressNextMech(int add = 0)
		{
			// add counts the hidden entries skipped so far. From id 3 with 5 tanks and id 4
			// hidden: 3 + 1 + 0 = 4 is hidden, then 3 + 1 + 1 = 5 wraps to 0.
			int id = m_owner.CurrVehicleId + 1 + add;
			if(id >= Factory.Instance.m_tanks.Length)
				id -= Factory.Instance.m_tanks.Length;
			if(StaticDb.Instance.vehicle[id].show_in_game.Value == 0)
			{
				OnPressNextMech(add+1);
				return;
			}
			
			m_owner.ChangePreviewTank(id);
		}
		public void OnPressPrevMech(int add = 0)
		{
			int id = m_owner.CurrVehicleId - 1 + add;
			// The index wraps to the end of the list. The table has to have an entry for every
			// factory tank index.
			if(id < 0)
				id += Factory.Instance.m_tanks.Length;
			if(StaticDb.Instance.vehicle[id].show_in_game.Value == 0)
			{
				OnPressPrevMech(add-1);
				return;
			}
			
			m_owner.ChangePreviewTank(id);
		}
		void Update()
		{
		}
        public void OnPressCancel()
        {
            m_owner.ChangePreviewTank(m_startVehicelId);
            m_owner.OnPressBack();
        }
		public void OnPressSave()
		{
            if (MMO.Client.Unity.Reseption.Rc.Instance.IsVip)
            {
                LocalStorage.Instance.m_selectedMech = m_owner.CurrVehicleId;
                LocalStorage.Instance.Save();
                m_owner.OnPressBack();
            }
            else
            {
                m_owner.OnPressShowBuyGoldsDlg();
            }
		}
	}

}
