/// <summary>
/// The languages the game's text is localised into. The values index the LanguageManager's string tables,
/// so None stays first. International is the language a profile starts with before a flag is picked.
/// </summary>
public enum Language
{
	None,
	English,
	French,
	German,
	Italian,
	Spanish,
	/// <summary>
	/// International is 6; adding a language above it changes that value.
	/// </summary>
	International
}
