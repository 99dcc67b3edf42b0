using UI;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace GameStart
{
    /// <summary>
    /// What the hangar's scene file gives SelectCharacterScreen beyond blank placeholders: the
    /// options dialog prefab with its localized title, and the caption of the profile dialog's
    /// account button. A root of "MechAngar" after SelectCharacterScreen.
    /// </summary>
    public class HangarScene : MonoBehaviour
    {
        void Awake()
        {
            SelectCharacterScreen screen = FindObjectOfType<SelectCharacterScreen>();
            OptionsDlg options = Host.CreatePrefab<OptionsDlg>("OptionsDlg");
            GameObject title = new GameObject("Title", typeof(Text));
            title.transform.SetParent(options.transform, false);
            title.AddComponent<LocalizedText>().m_strKey = "settings";
            screen.m_optionsDlgPref = options.transform;
            screen.m_changeNameDlg.m_accountListPref.gameObject.AddComponent<Text>();
        }
    }
}
