/*
 * Sets a UI Text or Dropdown from a shared key-to-text table for the selected language. The table
 * is rebuilt from StaticDb only when the selected language differs from the one last loaded, so
 * the first component to refresh fills it and the others reuse it. SelectLanguage saves the choice
 * to PlayerPrefs and notifies every enabled component through a static event, which components
 * join in OnEnable and leave in OnDisable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


namespace UI
{
    public class LocalizedText : MonoBehaviour
	{
		static Dictionary<string, string> s_arDb = new Dictionary<string, string> ();
		
		static ELanguage s_eCurrLanguage = ELanguage.NOT_INITED;
		static ELanguage s_eSelectedLanguage = ELanguage.EN;
		
		public string m_strKey;
		
		public static ELanguage Language
		{
			get { return s_eSelectedLanguage;}
		}
		static Action s_onLanguageChanged;
		
		public static string GetText(string key)
		{
			// Does not load the table itself, so it relies on a component having refreshed first.
			// A key missing from the table throws KeyNotFoundException.
			return s_arDb [key];
		}
		public static void SelectLanguage(ELanguage eLang)
		{
			s_eSelectedLanguage = eLang;
			PlayerPrefs.SetInt("language",(int)s_eSelectedLanguage);
			PlayerPrefs.Save();

            if(s_onLanguageChanged != null)
			    s_onLanguageChanged();
		}

		static void Init()
		{
			if (s_eCurrLanguage != s_eSelectedLanguage) 
			{
				s_eCurrLanguage = s_eSelectedLanguage;
				s_arDb.Clear();
				// Dictionary.Add throws if two rows share a key.
				foreach (var row in StaticDb.Instance.text)
				{
					switch (s_eCurrLanguage) 
					{
					case ELanguage.RU:
						s_arDb.Add (row.Value.key.Value, row.Value.ru.Value);
						break;
					case ELanguage.EN:
						s_arDb.Add (row.Value.key.Value, row.Value.en.Value);
						break;
					case ELanguage.PL:
						s_arDb.Add (row.Value.key.Value, row.Value.pl.Value);
						break;
					}
				}
			}
		}

		void OnEnable()
		{
			OnChangeLanguage ();
			s_onLanguageChanged += OnChangeLanguage;
		}
		void OnChangeLanguage()
		{
			Init ();
			
			if (GetComponent<Text> () != null)
				GetComponent<Text> ().text = s_arDb [m_strKey];

			if (GetComponent<Text> () != null)
				GetComponent<Text> ().text = s_arDb [m_strKey];

			
			if (GetComponent<Dropdown>()!= null) 
			{
				Dropdown dd = GetComponent<Dropdown>();
				// The original option texts are captured once and used as keys, so later language
				// switches translate from the keys and not from text that was already translated.
				if(m_arDDOptions == null)
				{
					m_arDDOptions = new List<string>();
					foreach(Dropdown.OptionData v in dd.options)
					{
						m_arDDOptions.Add(v.text);
					}
				}
				for(int i=0;i<dd.options.Count;i++)
				{
					dd.options[i].text = s_arDb[m_arDDOptions[i]];
				}
				// Changing the value away and then back makes the dropdown refresh the caption it
				// shows, which editing the option texts alone does not do.
				int iVal = dd.value;
				dd.value = 0;
				dd.value = 1;
				dd.value = iVal;
			}
		}
		void OnDisable()
		{
			s_onLanguageChanged -= OnChangeLanguage;
		}
		List<string>  m_arDDOptions;	
		
	}
}
