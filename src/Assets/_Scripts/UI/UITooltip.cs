/// <summary>
/// Holds tooltip text as a title and a message. AspectsStyleUITooltip builds its title by looking
/// up the localized string for the enum member named "&lt;id&gt;_Name" and leaves the message
/// empty. It then gathers two newline-separated lists, positive and negative aspects, from the
/// numbered "&lt;id&gt;_Advantage_i" and "&lt;id&gt;_Drawback_i" members of LocalizedStringID.
/// These lists are kept in separate fields that are read through properties.
/// </summary>
public class UITooltip
{
    public UITooltip(string title, string message)
    {
        Title = title;
        Message = message;
    }

    public string Title { get; set; }
    public string Message { get; set; }
}

public class AspectsStyleUITooltip : UITooltip
{
    private string m_positiveAspects;
    public string PositiveAspects { get { return m_positiveAspects; } }
    private string m_negativeAspects;
    public string NegativeAspects { get { return m_negativeAspects; } }


    /// <summary>
    /// The "_Name" lookup runs in the base call, outside any try block, so an id with no matching
    /// LocalizedStringID member makes Enum.Parse throw and construction fails.
    /// </summary>
    public AspectsStyleUITooltip(string id)
        : base(LevelBase.TheLevelBase.LanguageManager.GetLocalizedString((LocalizedStringID) System.Enum.Parse(typeof(LocalizedStringID), id + "_Name")), string.Empty)
    {
        ComposeTooltipAspects(id);
    }

    private void ComposeTooltipAspects(string id)
    {
        var languageManager = LevelBase.TheLevelBase.LanguageManager;
        // Indices 1 to 9 are tried, and a gap on one side does not stop the scan. For example,
        // with Advantage_1, Advantage_2 and Drawback_1 defined, i=3 finds neither key, so the loop
        // trims and breaks, giving "A1\nA2" and "D1".
        for (int i = 1; i < 10; ++i)
        {
            var advantageInvalid = false;
            var drawbackInvalid = false;
            var advantageKey = id + "_Advantage_" + i;

            var locaStringID = LocalizedStringID.None;
            try
            {
                locaStringID = (LocalizedStringID) System.Enum.Parse(typeof(LocalizedStringID), advantageKey);
            }
            catch
            {
                advantageInvalid = true;
            }

            if (!advantageInvalid)
            {
                var advantage = languageManager.GetLocalizedString(locaStringID);
                // The aspect fields start as null and only grow here, so a side with no found
                // strings stays null rather than empty.
                if (advantage != null)
                    m_positiveAspects += advantage + "\n";

            }

            var drawbackKey = id + "_Drawback_" + i;

            locaStringID = LocalizedStringID.None;
            try
            {
                locaStringID = (LocalizedStringID) System.Enum.Parse(typeof(LocalizedStringID), drawbackKey);
            }
            catch
            {
                drawbackInvalid = true;
            }

            if (!drawbackInvalid)
            {
                var drawback = languageManager.GetLocalizedString(locaStringID);
                if (drawback != null)
                    m_negativeAspects += drawback + "\n";
            }

            // Only the first index where both keys fail ends the scan, and each trailing "\n" is
            // cut off before leaving.
            if (advantageInvalid && drawbackInvalid)
            {
                if (!string.IsNullOrEmpty(m_positiveAspects))
                    m_positiveAspects = m_positiveAspects.Remove(m_positiveAspects.Length - 1);

                if (!string.IsNullOrEmpty(m_negativeAspects))
                    m_negativeAspects = m_negativeAspects.Remove(m_negativeAspects.Length - 1);
                break;
            }
        }
    }
}
