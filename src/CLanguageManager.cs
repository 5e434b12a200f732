/*
 * Picks the game's text language, loads its id-to-text table from a resource and hands the table
 * to DText. On Awake it takes the saved language from the CApplication settings. When the saved
 * value is out of range it detects a language from the Android default locale, and then it loads
 * the table. LanguageNext cycles through the languages, saves the choice and reloads.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class CLanguageManager : TManagerSingleton<CLanguageManager>
{
	public enum ELanguage
	{
		NONE = -1,
		ENGLISH,
		FRENCH,
		COUNT,
	}
	protected ELanguage m_language = ELanguage.NONE;
	
	private static string[] s_languageNames = new string[]{"English", "French"};

	public void LanguageNext()
	{
		// Wraps modulo COUNT: ENGLISH (0) goes to FRENCH (1), FRENCH goes to 2 % 2 = 0, which is
		// ENGLISH, and NONE (-1) goes to ENGLISH.
		m_language = (ELanguage)(((int)m_language + 1) % (int)ELanguage.COUNT);
		CApplication.SettingsLanguageSet(m_language);
		LanguageLoad();
	}
	
	protected override void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
		base.Awake();
		if (CApplication.SettingsLanguageCheck())
			m_language = CApplication.SettingsLanguageGet();
		if (m_language <= ELanguage.NONE || m_language >= ELanguage.COUNT)
			LanguageDetect();
		LanguageLoad();
	}
	
	/// <summary>
	/// Asks java.util.Locale for the default locale's language name written in US English, such as
	/// French, and parses it as a SystemLanguage name; a name with no matching member gives
	/// Unknown.
	/// </summary>
	private SystemLanguage SystemLanguageGet()
	{
		AndroidJavaClass    pluginClass     = new AndroidJavaClass("java/util/Locale");
		AndroidJavaObject   localeObject    = pluginClass.CallStatic<AndroidJavaObject>("getDefault");
		AndroidJavaObject   USField         = pluginClass.GetStatic<AndroidJavaObject>("US");
		string              languageId      = localeObject.Call<String>("getDisplayLanguage", USField);

		SystemLanguage language;
		try
		{
			language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), languageId);
		}
		catch
		{
			language = SystemLanguage.Unknown;
		}
		return language;
	}
	
	private void LanguageDetect()
	{
		SystemLanguage language = SystemLanguageGet();
		switch (language)
		{
			case SystemLanguage.French: m_language = ELanguage.FRENCH; break;
			default: m_language = ELanguage.ENGLISH; break;
		}
		CApplication.SettingsLanguageSet(m_language);
	}
	
	private void LanguageLoad()
	{
		// Out-of-range values fall back to English so the name lookup below stays in bounds.
		if (m_language <= ELanguage.NONE)
			m_language = ELanguage.ENGLISH;
		else
		if (m_language >= ELanguage.COUNT)
			m_language = ELanguage.ENGLISH;
		string name = "Texts/" + LanguageName();
		TextAsset asset = Resources.Load(name) as TextAsset;
		try
		{
			// Each line is id;text split at the first semicolon, so "TITLE;A;B" maps TITLE to
			// "A;B"; lines with no semicolon are skipped. A duplicate id or a missing asset
			// throws, and the catch only logs, so DText keeps its previous table.
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			StringReader reader = new StringReader(asset.text);
			while (true)
			{
				string id_text = reader.ReadLine();
				if (id_text == null)
					break;
				int i = id_text.IndexOf(';');
				if (i >= 0)
				{
					string id = id_text.Substring(0, i);
					string text = id_text.Substring(i + 1);
					dictionary.Add(id, text);
				}
			}
			DText.DictionarySet(dictionary);
		}
		catch
		{
			Debug.LogError("An error has occured while reading the language file: " + name);
		}
		Resources.UnloadAsset(asset);
	}
	
	private string LanguageName()
	{
		if (m_language != ELanguage.NONE)
			return s_languageNames[(int)m_language];
		return string.Empty;
	}
}
