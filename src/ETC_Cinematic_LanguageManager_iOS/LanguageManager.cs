/*
 * Loads game-text and story strings from text assets into one dictionary per language and returns
 * them for the current language. Lines starting with "**" are headers that name either a language
 * or a string ID. Other lines are text that gathers into the current entry, which is stored when
 * the next header or the end of the file arrives. Setting Language raises the change callback only
 * when the value actually differs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LanguageManager
{
    private Language m_language;
	/// <summary>
	/// Each array is indexed by the integer value of a Language and holds one dictionary per
	/// declared Language value.
	/// </summary>
	private Dictionary<LocalizedStringID, string>[] m_languageGameTextStrings;
	private Dictionary<LocalizedStoryStringID, string>[] m_languageStoryStrings;

	public delegate void OnLanguageChanged();
	private readonly OnLanguageChanged m_onLanguageChanged;

	public LanguageManager(Language language, OnLanguageChanged onLanguageChanged)
	{
		// This runs before the callback field is assigned, so construction never raises the change
		// callback.
		Language = language;
		m_onLanguageChanged = onLanguageChanged;

		int languageCount = System.Enum.GetValues(typeof(Language)).Length;
		m_languageGameTextStrings = new Dictionary<LocalizedStringID, string>[languageCount];
		for (int languageIndex = 0; languageIndex < m_languageGameTextStrings.Length; languageIndex++)
		{
			m_languageGameTextStrings[languageIndex] = new Dictionary<LocalizedStringID, string>();
		}
		m_languageStoryStrings = new Dictionary<LocalizedStoryStringID, string>[languageCount];
		for (int languageIndex = 0; languageIndex < m_languageStoryStrings.Length; languageIndex++)
		{
			m_languageStoryStrings[languageIndex] = new Dictionary<LocalizedStoryStringID, string>();
		}
	}

	public Language Language
	{
		get { return m_language; }
		set
		{
			if (value != m_language)
			{
				m_language = value;
				if (m_onLanguageChanged != null)
				{
					m_onLanguageChanged();
				}
			}
		}
    }

    /// <summary>
    /// A typical layout is "**Title", "**English", "Play", "**French", "Jouer". The French header
    /// stores (English, Title, "Play"), and the ID stays Title for the French text. The entry is
    /// stored only when the language, the ID and the text are all set. Dictionary.Add throws if the
    /// same language and ID appear twice, and the method otherwise always returns true.
    /// </summary>
    public bool LoadLocalizedGameTextStrings(TextAsset textAsset)
    {
        StringReader reader = new StringReader(textAsset.text);

        Language currentLanguage = Language.None;
        LocalizedStringID currentStringID = LocalizedStringID.None;
        string currentString = string.Empty;

		string[] validStringIDNames = System.Enum.GetNames(typeof(LocalizedStringID));

        while (true)
        {
            string line = reader.ReadLine();
            if (line == null)
            {
                // Without this final flush, the last entry in the file would be lost.
                if ((currentLanguage != Language.None) &&
                    (currentStringID != LocalizedStringID.None) &&
                    (currentString != string.Empty))
                {
                    m_languageGameTextStrings[(int)currentLanguage].Add(currentStringID, currentString);
                }

                break;
            }

			if (line.StartsWith("**"))
            {
                if ((currentLanguage != Language.None) &&
					(currentStringID != LocalizedStringID.None) &&
                    (currentString != string.Empty))
                {
					m_languageGameTextStrings[(int)currentLanguage].Add(currentStringID, currentString);
                }

                // Text from the previous entry is discarded at every header, even when nothing was
                // stored, for example text that came before any valid ID.
                currentString = string.Empty;

                line = line.Substring(2);

                // Language names are checked first, so an ID spelled like a language name would be
                // read as a language.
                Language language = GetLanguage(line);
                if (language != Language.None)
                {
                    currentLanguage = language;
                }
                else if (IsValidStringID(validStringIDNames, line))
                {
					currentStringID = (LocalizedStringID)System.Enum.Parse(typeof(LocalizedStringID), line);
                }
                else
                {
                    // An unknown header clears the ID, so the text after it is dropped until a
                    // valid ID header appears.
                    currentStringID = LocalizedStringID.None;
                }
            }
            else
            {
                line = ReplaceLineMetaInformation(line);

                // A newline is added only once text exists, so leading blank lines disappear.
                // Blank lines in the middle survive: "a", "", "b" becomes "a\n\nb".
                if (currentString != string.Empty)
                {
                    currentString += '\n';
                }

                currentString += line;
            }
        }

        reader.Close();
        return true;
	}

	/// <summary>
	/// Parses the same format as LoadLocalizedGameTextStrings but fills the story tables keyed by
	/// LocalizedStoryStringID.
	/// </summary>
	public bool LoadLocalizedStoryStrings(TextAsset textAsset)
	{
		StringReader reader = new StringReader(textAsset.text);

		Language currentLanguage = Language.None;
		LocalizedStoryStringID currentStringID = LocalizedStoryStringID.None;
		string currentString = string.Empty;

		string[] validStringIDNames = System.Enum.GetNames(typeof(LocalizedStoryStringID));

		while (true)
		{
			string line = reader.ReadLine();
			if (line == null)
			{
				if ((currentLanguage != Language.None) &&
					(currentStringID != LocalizedStoryStringID.None) &&
					(currentString != string.Empty))
				{
					m_languageStoryStrings[(int)currentLanguage].Add(currentStringID, currentString);
				}

				break;
			}

			if (line.StartsWith("**"))
			{
				if ((currentLanguage != Language.None) &&
					(currentStringID != LocalizedStoryStringID.None) &&
					(currentString != string.Empty))
				{
					m_languageStoryStrings[(int)currentLanguage].Add(currentStringID, currentString);
				}

				currentString = string.Empty;

				line = line.Substring(2);

				Language language = GetLanguage(line);
				if (language != Language.None)
				{
					currentLanguage = language;
				}
				else if (IsValidStringID(validStringIDNames, line))
				{
					currentStringID = (LocalizedStoryStringID)System.Enum.Parse(typeof(LocalizedStoryStringID), line);
				}
				else
				{
					currentStringID = LocalizedStoryStringID.None;
				}
			}
			else
			{
				line = ReplaceLineMetaInformation(line);

				if (currentString != string.Empty)
				{
					currentString += '\n';
				}

				currentString += line;
			}
		}

		reader.Close();

		return true;
	}

    /// <summary>
    /// Always reads the English table, whatever the current Language is.
    /// </summary>
    public string GetNonLocalizedEnglishString(LocalizedStringID stringID)
    {
        Dictionary<LocalizedStringID, string> languageStrings = m_languageGameTextStrings[(int)Language.English];

        return (languageStrings.ContainsKey(stringID)) ? languageStrings[stringID] : "<Missing English String>";
    }

    /// <summary>
    /// None yields an empty string. An ID with no entry for the current language yields a
    /// placeholder rather than throwing.
    /// </summary>
    public string GetLocalizedString(LocalizedStringID stringID)
    {
        if (stringID == LocalizedStringID.None)
        {
            return string.Empty;
        }

		Dictionary<LocalizedStringID, string> languageStrings = m_languageGameTextStrings[(int)Language];

		return (languageStrings.ContainsKey(stringID)) ? languageStrings[stringID] : "<Missing String>";
    }

	public string GetLocalizedString(LocalizedStoryStringID stringID)
	{
		if (stringID == LocalizedStoryStringID.None)
		{
			return string.Empty;
		}

		Dictionary<LocalizedStoryStringID, string> languageStrings = m_languageStoryStrings[(int)Language];

		string result;
		if(languageStrings.TryGetValue(stringID, out result) == false)
		{
			result = "<Missing String>";
		}
		return result;
	}

    /// <summary>
    /// Matches are exact and case-sensitive, and any unrecognised name returns None.
    /// </summary>
    static Language GetLanguage(string languageName)
    {
        switch (languageName)
        {
            case "English":
                return Language.English;

            case "French":
                return Language.French;

            case "German":
                return Language.German;

		    case "Italian":
                return Language.Italian;

		    case "Spanish":
                return Language.Spanish;

            case "International":
                return Language.International;

            default:
                return Language.None;
        }
    }

	/// <summary>
	/// This exact name check runs before Enum.Parse, so Enum.Parse only ever sees a declared name.
	/// </summary>
	static bool IsValidStringID(IEnumerable<string> validStringIDNames, string stringIDName)
    {
		foreach (string validStringIDName in validStringIDNames)
        {
			if (stringIDName == validStringIDName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Turns "Wave {77} of {88}" into "Wave {0} of {1}", which makes the text usable as a
    /// string.Format pattern.
    /// </summary>
    static string ReplaceLineMetaInformation(string line)
    {
        line = line.Replace("{77}", "{0}");
        line = line.Replace("{88}", "{1}");

        return line;
    }
}
