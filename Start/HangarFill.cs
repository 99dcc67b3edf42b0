using UI;
using UI.Clan;
using UI.Social;
using UI.Tutorial;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Utils.UiControls;

namespace GameStart
{
    /// <summary>
    /// What the hangar's scene file holds besides its roots' references, put in when the scene is
    /// built: the options dialog prefab with its localized title, the caption of the profile's
    /// account button, the rows of the top players board (made before the board wakes), the
    /// buy-armor tutorial's steps with the buttons they point at (the main page's Weapons button and
    /// the weapon info's buy button), the clans tab of the social window with its buttons grid, and
    /// the briefing's blank slides, the first shown.
    /// </summary>
    public class HangarFill : MonoBehaviour
    {
        public TopPlayerView m_top;
        public BrifingScreen m_briefing;

        private void Awake()
        {
            m_top.m_itemsTop5 = Rows(m_top.m_content.transform, "Top1", "Top2", "Top3", "Top4", "Top5");
            m_top.m_itemsMyPos = Rows(m_top.m_content.transform, "Above", "Me", "Below");

            SelectCharacterScreen screen = FindObjectOfType<SelectCharacterScreen>();
            OptionsDlg options = Host.CreatePrefab<OptionsDlg>("OptionsDlg");
            Scenes.Add<Text>(options.transform, "Title").gameObject.AddComponent<LocalizedText>().m_strKey = "settings";
            screen.m_optionsDlgPref = options.transform;
            screen.m_changeNameDlg.m_accountListPref.gameObject.AddComponent<Text>();

            Button weapons = Scenes.Add<Button>(screen.m_mainPage, "Weapons");
            weapons.onClick.AddListener(screen.OnPressOpenBuyWeapons);
            weapons.gameObject.AddComponent<TutorialButton>().m_id = "weapons";
            screen.m_weaponsPage.m_selectWeapon.m_infoView.m_buyBtn.gameObject.AddComponent<TutorialButton>().m_id = "buy";
            UiTutorial tutorial = screen.m_tutorialBuyArmor;
            tutorial.m_name = "BuyArmor";
            tutorial.m_steps = new[] { Scenes.Add<TutorialStep>(tutorial.transform, "weapons"), Scenes.Add<TutorialStep>(tutorial.transform, "buy") };
            foreach (TutorialStep step in tutorial.m_steps)
                step.m_buttonId = step.name;

            SocialClansTab clans = Scenes.Add<SocialClansTab>(screen.m_social.m_clanPage, "Clans");
            clans.m_buttons = Scenes.Add<ButtonsGrid>(clans.transform, "ClanTabs");
            clans.m_buttons.m_buttons = new[] { Scenes.Add<Button>(clans.m_buttons.transform, "TopClans"), Scenes.Add<Button>(clans.m_buttons.transform, "MyClan"), Scenes.Add<Button>(clans.m_buttons.transform, "CreateClan") };
            clans.m_topClans = Scenes.Add<Transform>(clans.transform, "TopClansList");
            clans.m_clanInfo = Scenes.Add<MyClanInfo>(clans.transform, "MyClanInfo");
            clans.m_createClan = Scenes.Add<CreateClanDlg>(clans.transform, "CreateClanDlg");
            clans.m_header = Scenes.Add<Text>(clans.transform, "ClansHeader");

            m_briefing.m_arSlides = new Transform[3];
            for (int i = 0; i < m_briefing.m_arSlides.Length; i++)
            {
                m_briefing.m_arSlides[i] = Scenes.Add<Text>(m_briefing.transform, "Slide" + (i + 1)).transform;
                m_briefing.m_arSlides[i].gameObject.SetActive(i == 0);
            }
        }

        /// <summary>Board rows, each with its place, name and xp texts named after the row.</summary>
        private static TopPlayerViewItem[] Rows(Transform parent, params string[] names)
        {
            TopPlayerViewItem[] rows = new TopPlayerViewItem[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                rows[i] = Scenes.Add<TopPlayerViewItem>(parent, names[i]);
                rows[i].m_position = Scenes.Add<Text>(rows[i].transform, names[i] + " place");
                rows[i].m_name = Scenes.Add<Text>(rows[i].transform, names[i] + " name");
                rows[i].m_xp = Scenes.Add<Text>(rows[i].transform, names[i] + " xp");
            }
            return rows;
        }

    }
}
