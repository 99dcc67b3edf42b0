using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Core;
using Core.Weapon;
using LevelObjects;
using StaticData;
using MMO.Client.Unity.Reseption;
using MMO.Client.Unity.Operations;
using System;
using MMO.Common;
using MMO.Common.NetData;
using MMO.Common.Operations;
using System.Threading.Tasks;
using UI.Boxes;

namespace UI
{
	public class SelectCharacterScreen : MonoBehaviour
	{
		StartButtonsState m_buttonsState = StartButtonsState.START;
		public Text m_playerName;
		public Transform m_optionsDlgPref;
		public UserProfileDlg m_changeNameDlg;
		public BuyCoinsDlg m_buyGoldsDlgPref;
		public Social.SocialDlg m_social;
		public Transform m_header;
		public UI.Arsenal.ArsenalView m_arsenal;
		public UI.Garage.GarageView m_garage;
		public UI.MechSetup.SetupWeapons m_weaponsPage;
		public Transform m_mainPage;
		public Transform m_garagePage;
		public Transform m_tankPivot;
		public Transform m_socialDlg;
		public Transform m_rateUsDlg;
		public Transform m_customGameDlg;
		public Transform m_clansDlg;
		public Transform m_ourAdsBanner;
		public Button m_startBtn;
		public Button m_readyBtn;
		public Button m_notReadyBtn;
		public GameObject x2bonus;

		public ServerQuestionMessage m_serverQuestionDlg;
		public BundleDlg dlgBundle;
		public Bundles pnlBundles;
		public UI.Boxes.OpenBoxDlg.Dialog m_openBox;
		public Transform m_uiLocalGameReviw;
		public Tutorial.UiTutorial m_tutorialBuyArmor;

		bool m_bShowOptions = false;
		Transform m_optionsDlg = null;
		Utils.IAP m_inapp;
		EGarageScreenState m_eState = EGarageScreenState.eMAIN;
		public LevelObjects.TankView CurrVehicleView { get { return m_currSelectedTankView; } }
		public int CurrVehicleId { get; private set; }
		public int SelectedVehicle
		{
			get { return LocalStorage.Instance.m_selectedMech; }
			set
			{
				LocalStorage.Instance.m_selectedMech = value;
				LocalStorage.Instance.Save();
			}
		}
		TankView m_currSelectedTankView = null;
		float m_idleAnimation = 0;
		public void ChangePreviewTank(int iId)
		{
			if (m_currSelectedTankView != null)
				Destroy(m_currSelectedTankView.gameObject);
			m_currSelectedTankView = Factory.Instance.InstanceTankView(iId, m_tankPivot);
			CurrVehicleId = iId;
			m_currSelectedTankView.transform.localScale = Vector3.one;

			// init animator
			m_currSelectedTankView.m_animator.SetInteger("WeaponType_int", 0);
			m_currSelectedTankView.m_animator.SetLayerWeight(1, 0.0f);

			foreach (WeaponSlot slot in m_currSelectedTankView.m_weaponSlots)
			{
				int eqInSlotId = Reseption.RcClient.Instance.Rc.TryGetEquipSlotValue(slot.Type);
				if (eqInSlotId == -1)
					continue;

				if (!slot.m_visual)
					continue;

				item info = Reseption.RcClient.Instance.Rc.FindItem(eqInSlotId);
				WeaponView view = Instantiate(Factory.Instance.m_weapons[info.weapon_id.Value].m_viewPref);
				slot.Attach(view.transform, Factory.Instance.m_weapons[info.weapon_id.Value].m_attackPointIndex);
				view.transform.localPosition = view.m_slotOffset;
				view.transform.localRotation = Quaternion.identity;
				view.Init(false);
			}

			m_currSelectedTankView.SetHat(LocalStorage.Instance.m_hatId);
		}

		bool IsValid(int id)
		{
			if (id < 0)
				return false;

			if (!StaticDb.Instance.weapon.ContainsKey(id))
				return false;
			return true;
		}
		public void OnPressBack()
		{
			m_mainPage.gameObject.SetActive(true);
			m_rateUsDlg.gameObject.SetActive(false);
			m_socialDlg.gameObject.SetActive(false);
			m_garagePage.gameObject.SetActive(false);

			m_garage.gameObject.SetActive(false);
			m_weaponsPage.gameObject.SetActive(false);
			m_eState = EGarageScreenState.eMAIN;
			ChangePreviewTank(LocalStorage.Instance.m_selectedMech);
		}
		public void OnOpenGarageAndSelectVehicle(int id)
		{
			OnOpenGarage();
			UI.Garage.GarageView view = m_garagePage.GetComponent<UI.Garage.GarageView>();
		}

		public void OnOpenGarage()
		{
			m_rateUsDlg.gameObject.SetActive(false);
			m_socialDlg.gameObject.SetActive(false);

			m_mainPage.gameObject.SetActive(false);
			m_garagePage.gameObject.SetActive(true);

			m_eState = EGarageScreenState.eGARAGE;
		}

		public void OnOpenCastomize()
		{
			m_mainPage.gameObject.SetActive(false);
			m_garagePage.gameObject.SetActive(false);


			m_eState = EGarageScreenState.eCASTOMIZE;
		}

		public void OnPressOpenBuyWeapons()
		{
			m_mainPage.gameObject.SetActive(false);
			m_weaponsPage.gameObject.SetActive(true);
		}

		public void OnPressOpenFb()
		{
			m_socialDlg.gameObject.SetActive(true);
		}

		public void OnOpenChangeNameDlg()
		{
			m_changeNameDlg.gameObject.SetActive(true);
		}

		public void OnCloseChangeNameDlg()
		{
			m_changeNameDlg.gameObject.SetActive(false);
		}

		public void OnShowOptionsDlg()
		{
			m_optionsDlg = Instantiate(m_optionsDlgPref);
			m_optionsDlg.SetParent(this.transform, false);
			m_bShowOptions = true;
		}

		public void OnPressShowSocialBtn()
		{
			m_social.gameObject.SetActive(!m_social.gameObject.activeInHierarchy);
		}

		public void OnPressBackSocialBtn()
		{
			m_header.gameObject.SetActive(true);
			m_social.gameObject.SetActive(false);
		}

		public void OnPressStartReady()
		{
			if (null != Reseption.RcClient.Instance.Rc.Group)
			{
				MMO.Client.Unity.Reseption.Group.MemberInfo[] members = Reseption.RcClient.Instance.Rc.Group.Members;
				foreach (MMO.Client.Unity.Reseption.Group.MemberInfo member in members)
				{
					if (null == member)
						continue;
					if (member.accountId != Reseption.RcClient.Instance.Rc.AccountId)
						continue;

					if (member.ready)
					{
						Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, MMO.Common.Operations.EGroupAction.NOT_READY);
					}
					else
					{
						Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, MMO.Common.Operations.EGroupAction.READY);
					}
				}
			}
		}

		public void OnChangeGroupState(Rc2Cl_ChangeGroupState data)
		{
			if (data.m_state == 6)
				Application.LoadLevel("Lobby");
		}
		public void OnPressStartBtn()
		{
			OnPressStartDeathmatch();
		}
		private void LoadMapDelayed()
		{
			Application.LoadLevel("Map_3");
		}

		public void Developer_RunBattle(string param)
		{
			Cl2Rc_DeveloperHack.SendRequest(Rc.Instance, param, (handler, retCode) =>
			{
				Application.LoadLevel(0);
			});
		}

		public void OnPressStartDeathmatch()
		{
			MMO.Client.Unity.NetSettings.IsLocalGame = false;
			if (Game.Instance.IsAppleReviw())
			{
				GameSettings p_settings = new GameSettings();
				MMO.Client.Unity.NetSettings.IsLocalGame = true;
				p_settings.ServerAddress = "localhost";
				p_settings.ApplicationName = "MMO";
				Core.Game.Instance.Init(p_settings);

				Invoke("LoadMapDelayed", 1.0f);
				m_startBtn.interactable = false;
				m_uiLocalGameReviw.gameObject.SetActive(true);
				return;
			}

			if (null == Reseption.RcClient.Instance.Rc.Group) //нету группы создаем ее
			{
				Application.LoadLevel("SelectGameRules");
			}
			else
			{
				bool bIsCreator = false;
				MMO.Client.Unity.Reseption.Group.MemberInfo[] members = Reseption.RcClient.Instance.Rc.Group.Members;
				if (members[0].accountId == Reseption.RcClient.Instance.Rc.AccountId)
					bIsCreator = true;

				if (!bIsCreator)
					return;

				int iNumReady = 0;
				bool bStartGame = false;
				foreach (MMO.Client.Unity.Reseption.Group.MemberInfo member in members)
				{
					if (null == member)
						continue;
					if (member.ready)
					{
						bStartGame = true;
					}
					iNumReady++;
				}
				if (bStartGame)
				{
					Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, MMO.Common.Operations.EGroupAction.START);
				}
			}
		}

		public void OnChangePlayerName()
		{
			m_playerName.text = Game.Instance.LocalizeString(Rc.Instance.UserName);
		}

		BuyCoinsDlg m_buydlg = null;
		public void OnPressShowBuyGoldsDlg()
		{
			if (m_buydlg == null)
			{
				m_buydlg = GameObject.Instantiate(m_buyGoldsDlgPref);
				m_buydlg.transform.SetParent(this.transform, false);
			}
			m_buydlg.gameObject.SetActive(true);
		}

		public void OnPressShowBuyGoldsDlgBuyVIP()
		{
			OnPressShowBuyGoldsDlg();
			m_buydlg.OnPressOpenVipPage();
		}
		public void OnPressShowBuyGoldsDlgBox()
		{
			OnPressShowBuyGoldsDlg();
			m_buydlg.OnPressOpenBoxPage();
		}
		public void OnPressOpenCustomGameDlg()
		{
			m_customGameDlg.gameObject.SetActive(true);
		}
		public void OnPressOpenClansDlg()
		{
			m_clansDlg.gameObject.SetActive(true);
		}
		public void OnPressArsenal()
		{
			m_mainPage.gameObject.SetActive(false);
			m_arsenal.gameObject.SetActive(true);
		}
		public void OnPressGarage()
		{
			m_mainPage.gameObject.SetActive(false);
			m_garage.gameObject.SetActive(true);
		}
		private IEnumerator InitIAP()
		{
#if UNITY_EDITOR
			Utils.IAP.Instance.Init();
#else
			Utils.IAP.Instance.Init();
#endif
			m_inapp = Utils.IAP.Instance;
			while (true)
			{
				if (!m_inapp.IsInitialized())
				{
					yield return new WaitForSeconds(0.1f);
					continue;
				}

				m_inapp.CompliteAllPurchase();
				break;
			}
		}

		private IEnumerator ShowADS()
		{
			if (Utils.IAP.IsVipUser())
				Debug.Log("IsVipUser");
			bool show = RemoteSettings.GetBool("AdsShowOnStart", false);
			if (show && !Utils.IAP.IsVipUser())
			{
				float startTime = Time.time;
				while (true)
				{
					if (Utils.AdsManager.Instance.IsReady() && Utils.AdsManager.Instance.ShowInStart())
						break;
					yield return new WaitForSeconds(0.1f);
					if (Time.time - startTime > 1.0f)
					{
						if (Utils.AdsManager.Instance.NoAdsCount > 2)
						{
							bool show_banner = RemoteSettings.GetBool("AdsOurBanners", true);
							if (show_banner)
							{
								m_ourAdsBanner.gameObject.SetActive(true);
								Utils.Analytics.AnalyticsManager.Instance.OnShowOurBanner();
							}

							break;
						}
					}
				}
			}
		}

		void Start()
		{
			Debug.Log("Init AnalyticsManager: " + Reseption.RcClient.Instance.Rc.AccountId.ToString());
			Utils.Analytics.AnalyticsManager.Instance.Init(Reseption.RcClient.Instance.Rc.AccountId.ToString());
			Reseption.RcClient.Instance.Rc.OnChangeGroupState += OnChangeGroupState;

			if (null != Reseption.RcClient.Instance.Rc.Group)
			{
				Cl2Rc_GroupAction.SendRequest(Reseption.RcClient.Instance.Rc, MMO.Common.Operations.EGroupAction.NOT_READY);
			}

			System.GC.Collect();

			Application.targetFrameRate = 60;

			ChangePreviewTank(LocalStorage.Instance.m_selectedMech);
			m_playerName.text = Game.Instance.LocalizeString(Rc.Instance.UserName);

			Debug.Log("Factory Cleanup");
			Factory.Instance.Cleanup();

			System.GC.Collect();
			Utils.Analytics.AnalyticsManager.Instance.SetCurrentScreen("SelectCharacterScreen", "SelectCharacterScreen:MAIN");

			//RATE US
			int rateus = PlayerPrefs.GetInt("rateus", 0);
			if (rateus > 6)
			{
				m_rateUsDlg.gameObject.SetActive(true);
				rateus = -100;
			}
			rateus++;
			PlayerPrefs.SetInt("rateus", rateus);
			PlayerPrefs.Save();

			//SERVER TASK
			if (Reseption.RcClient.Instance.Rc.Tasks != null && Reseption.RcClient.Instance.Rc.Tasks.Count > 0)
			{
				Rc2Cl_QuestionTask qtask = Reseption.RcClient.Instance.Rc.Tasks[0];
				Reseption.RcClient.Instance.Rc.Tasks.Remove(qtask);
				Debug.Log("Task activate:" + qtask.m_text);
				OnServerQuestionTask(qtask);
			}
			//SERVER TASK
			Reseption.RcClient.Instance.Rc.OnServerQuestionTask += OnServerQuestionTask;

			//BOXES
			Reseption.RcClient.Instance.Rc.onReleaseBox += OnReleaseBox;

			//BUNDLE
			if (dlgBundle.gameObject.activeSelf)
				dlgBundle.gameObject.SetActive(false);

			Debug.Log("Init bundles");
			pnlBundles.Init(-1, DateTime.MinValue, -1, DateTime.MinValue);

			Debug.Log("InitIAP");
			StartCoroutine(InitIAP());

			Debug.Log("ShowADS");
			StartCoroutine(ShowADS());

			Debug.Log("Init x2bonus");
			x2bonus.SetActive(!(
				Reseption.RcClient.Instance.Rc.Sales.small_x20 && 
				Reseption.RcClient.Instance.Rc.Sales.medium_x20 && 
				Reseption.RcClient.Instance.Rc.Sales.big_x20 && 
				Reseption.RcClient.Instance.Rc.Sales.big2_x20 && 
				Reseption.RcClient.Instance.Rc.Sales.ultra_x20)
				);

			Debug.Log("Load bundles from RC...");
			Rc.Instance.GetBundles((handler, retCode) =>
			{
				Debug.Log("Load bundles from RC - finish");
				Cl2Rc_GetBundles.Handler h = handler as Cl2Rc_GetBundles.Handler;
				pnlBundles.Init(Reseption.RcClient.Instance.Rc.StarterBundle.id, Reseption.RcClient.Instance.Rc.StarterBundle.endtime,
								Reseption.RcClient.Instance.Rc.RotateBundle.id, Reseption.RcClient.Instance.Rc.RotateBundle.endtime);
			});

			Debug.Log("SynchAccWithCloud");
			m_changeNameDlg.SynchAccWithCloud();

			Utils.Analytics.AnalyticsManager.Instance.PlayerLevel = "unknown";

			Firebase.Invites.FirebaseInvites.InviteReceived += OnInviteReceived;
			Firebase.Invites.FirebaseInvites.InviteNotReceived += OnInviteNotReceived;
			Firebase.Invites.FirebaseInvites.ErrorReceived += OnErrorReceived;
		}

		public void SendFriendsInvite()
		{
			var invite = new Firebase.Invites.Invite
			{
				TitleText = "Guns and Pixel",
				MessageText = "It's awesome!",
				CallToActionText = "Download it for FREE",
				DeepLinkUrl = new System.Uri("https://invite.example/qL6j"),
				GoogleAnalyticsTrackingId = "firebase_invite",
			};
			Firebase.Invites.FirebaseInvites.SendInviteAsync(invite);
		}

		private void OnInviteReceived(object sender, Firebase.Invites.InviteReceivedEventArgs e)
		{
			if (e.InvitationId != string.Empty)
			{
				Debug.Log($"Invite received: Invitation ID: { e.InvitationId}");
				Firebase.Invites.FirebaseInvites.ConvertInvitationAsync(e.InvitationId)
					.ContinueWith(HandleConversionResult);
			}

			if (e.DeepLink.ToString() != string.Empty)
				Debug.Log($"Invite received: Deep Link: { e.DeepLink}");
		}

		private void HandleConversionResult(Task convertTask)
		{
			if (convertTask.IsCanceled)
			{
				Debug.Log("Conversion canceled.");
			}
			else if (convertTask.IsFaulted)
			{
				Debug.Log("Conversion encountered an error:");
				Debug.Log(convertTask.Exception.ToString());
			}
			else if (convertTask.IsCompleted)
			{
				Debug.Log("Conversion completed successfully!");
				Debug.Log("ConvertInvitation: Successfully converted invitation");
			}
		}

		private void OnInviteNotReceived(object sender, System.EventArgs e)
		{
			Debug.Log("No Invite or Deep Link received on start up");
		}

		private void OnErrorReceived(object sender, Firebase.Invites.InviteErrorReceivedEventArgs e)
		{
			Debug.Log($"Error occurred received the invite: { e.ErrorMessage}");
		}

		public void OnLevelUp()
		{
			int player_level = StaticData.Player.PlayerUtils.Xp2Level(Reseption.RcClient.Instance.Rc.Xp);
			if (player_level == 2 && UnityEngine.RemoteSettings.GetBool("Tutorial_BuyArmor", false) && PlayerPrefs.GetInt("Tutorial_BuyArmor", 0) == 0)
			{
				Tutorial.UiTutorial uiTutorial = Instantiate(m_tutorialBuyArmor, transform);
				uiTutorial.Init(transform);
				PlayerPrefs.SetInt("Tutorial_BuyArmor", 1);

			}
		}

		private void OnServerQuestionTask(Rc2Cl_QuestionTask obj)
		{
			m_serverQuestionDlg.Show(obj.m_text, obj.m_guid);
		}
		void OnReleaseBox(MMO.Common.Operations.Cl2Rc_TryReleaseBox.Response responce)
		{
			m_openBox.Init(responce);
			m_openBox.gameObject.SetActive(true);
		}
		private void OnDestroy()
		{
			Reseption.RcClient.Instance.Rc.OnChangeGroupState -= OnChangeGroupState;
			Reseption.RcClient.Instance.Rc.OnServerQuestionTask -= OnServerQuestionTask;
			Reseption.RcClient.Instance.Rc.onReleaseBox -= OnReleaseBox;
		}
		void SetButtonsState(StartButtonsState state)
		{
			if (state != m_buttonsState)
			{
				m_buttonsState = state;
				m_startBtn.gameObject.SetActive(false);
				m_readyBtn.gameObject.SetActive(false);
				m_notReadyBtn.gameObject.SetActive(false);


				switch (m_buttonsState)
				{
					case StartButtonsState.START:
						m_startBtn.gameObject.SetActive(true);
						break;
					case StartButtonsState.READY:
						m_readyBtn.gameObject.SetActive(true);
						break;
					case StartButtonsState.NOT_READY:
						m_notReadyBtn.gameObject.SetActive(true);
						break;
					case StartButtonsState.MEMBERS_NOT_READY:
						break;
				}

			}
		}
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.T))
			{
				Tutorial.UiTutorial uiTutorial = Instantiate(m_tutorialBuyArmor, transform);
				uiTutorial.Init(transform);
			}

			if (Reseption.RcClient.Instance.Rc.ConnectState == ERcConnectState.Disconnected)
			{
				Application.LoadLevel("Start");
			}

			if (null != Reseption.RcClient.Instance.Rc.Group)
			{
				if (Reseption.RcClient.Instance.Rc.Group.Members[0].accountId == Reseption.RcClient.Instance.Rc.AccountId)
				{
					if (!Reseption.RcClient.Instance.Rc.Group.Members[0].ready)
					{
						SetButtonsState(StartButtonsState.READY);
						return;
					}
					else
					{
						int iNumMembers = 0;
						bool bAllMembersReady = true;

						MMO.Client.Unity.Reseption.Group.MemberInfo[] members = Reseption.RcClient.Instance.Rc.Group.Members;
						foreach (MMO.Client.Unity.Reseption.Group.MemberInfo member in members)
						{
							if (null == member)
								continue;

							iNumMembers++;
							if (!member.ready)
							{
								bAllMembersReady = false;
							}
						}

						if (bAllMembersReady)
						{
							SetButtonsState(StartButtonsState.START);
						}
						else
						{
							SetButtonsState(StartButtonsState.MEMBERS_NOT_READY);
						}
					}
				}
				else
				{
					MMO.Client.Unity.Reseption.Group.MemberInfo[] members = Reseption.RcClient.Instance.Rc.Group.Members;
					foreach (MMO.Client.Unity.Reseption.Group.MemberInfo member in members)
					{
						if (null == member)
							continue;
						if (member.accountId == Reseption.RcClient.Instance.Rc.AccountId)
						{
							if (!member.ready)
							{
								SetButtonsState(StartButtonsState.READY);
							}
							else
							{
								SetButtonsState(StartButtonsState.NOT_READY);
							}
						}
					}
				}
			}
			else
			{
				SetButtonsState(StartButtonsState.START);
			}

			if (m_bShowOptions && m_optionsDlg == null)
				m_bShowOptions = false; //уже закрыт

			m_idleAnimation += Time.deltaTime;
			if (m_idleAnimation > 5.0f)
			{
				m_idleAnimation = -1.0f;
				m_currSelectedTankView.m_animator.SetInteger("Idle_Anim", UnityEngine.Random.Range(0, 5));
			}
			else if (m_idleAnimation < 0.0f && m_idleAnimation > -0.5f)
				m_currSelectedTankView.m_animator.SetInteger("Idle_Anim", 0);
		}
	}
}
