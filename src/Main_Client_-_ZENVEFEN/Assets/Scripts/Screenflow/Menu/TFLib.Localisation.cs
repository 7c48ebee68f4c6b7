// The localisation library's namespace, which OptionsMenu imports. The game's own localisation
// (Language, LanguageManager, LocalizedStringID) lives in the global namespace, so nothing else is declared here.
namespace TFLib.Localisation
{
}
