/*
 * Keeps a static table of GuiSkin entries, each pairing a GUISkin asset with a font size and a
 * vertical offset, and exposes them through one read-only property per enum slot. SetUISkins fills
 * every slot and must run before the properties are read, since until then they return null. It
 * picks a skin variant from the tuning values by UI scale tier, scales the base font sizes by that
 * tier's factor, and gives the Clarendo-based entries one offset and the ChineseRocks-based
 * entries another.
 */
using UnityEngine;

public static class UISkins
{
    public class GuiSkin
    {
        public GuiSkin(GUISkin skin, int fontSize, int baseSize)
        {
            Skin = skin;
            FontSize = fontSize;
            BaseSize = baseSize;
        }

        public int BaseSize { get; private set; }
        public int FontSize { get; private set; }
        public GUISkin Skin { get; private set; }
    }

    private enum UISkinFonts
    {
        TinySkin,
        SmallSkin,
        NormalSkin,
        LetterSkin,
        BigSkin,
        HugeSkin,
        TooltipHeadingsSkin,

        ChineseRocksSmall,
        ChineseRocksNormal,
        ChineseRocksBig,
        ChineseRocksBigger
    }


    /// <summary>
    /// The array is sized from the enum's member count and indexed by each member's int value, so
    /// adding a member to UISkinFonts grows the table without further edits.
    /// </summary>
    private static readonly GuiSkin[] ms_uiSkins = new GuiSkin[System.Enum.GetValues(typeof(UISkinFonts)).Length];

    public static GuiSkin TinySkin { get { return ms_uiSkins[(int)UISkinFonts.TinySkin]; } }
    public static GuiSkin SmallSkin { get { return ms_uiSkins[(int)UISkinFonts.SmallSkin]; } }
    public static GuiSkin NormalSkin { get { return ms_uiSkins[(int)UISkinFonts.NormalSkin]; } }
    public static GuiSkin LetterSkin { get { return ms_uiSkins[(int)UISkinFonts.LetterSkin]; } }
    public static GuiSkin BigSkin { get { return ms_uiSkins[(int)UISkinFonts.BigSkin]; } }
    public static GuiSkin HugeSkin { get { return ms_uiSkins[(int)UISkinFonts.HugeSkin]; } }
    
    public static GuiSkin ChineseRocksSmall { get { return ms_uiSkins[(int)UISkinFonts.ChineseRocksSmall]; } }
    public static GuiSkin ChineseRocksNormal { get { return ms_uiSkins[(int)UISkinFonts.ChineseRocksNormal]; } }
    public static GuiSkin ChineseRocksBig { get { return ms_uiSkins[(int)UISkinFonts.ChineseRocksBig]; } }
    public static GuiSkin ChineseRocksBigger { get { return ms_uiSkins[(int)UISkinFonts.ChineseRocksBigger]; } }

    /// <summary>
    /// forLevel selects the level-specific ChineseRocks assets and a smaller starting bearing, 58
    /// instead of 80.
    /// </summary>
    public static void SetUISkins(UITuningValues uitv, float uiScale, bool forLevel)
    {
        GUISkin chineseRocksXlSkin, clarendoSkin;

        var chineseRocksXLRockHudYBearing = forLevel ? 58 : 80;
        var chineseRocksXLYBaseOffset = 36;

        float clarendoScale = 1f;
        float chineseRocksScale = 1f;

        // Three tiers apply: 2 or more, above 0.5, and everything else, which includes 0 and
        // negative values. For example, uiScale 2.5 gives scale 2, so NormalSkin's font is 60, the
        // base offset is 72 and the level bearing is 116.
        if (uiScale >= 2f)
        {
            chineseRocksXlSkin = forLevel ? uitv.ChineseRocksLevel_200 : uitv.ChineseRocks_200;
            clarendoSkin = uitv.Clarendo_200;
            clarendoScale = 2f;
            chineseRocksScale = 2f;
        }
        else if (uiScale > 0.5f)
        {
            chineseRocksXlSkin = forLevel ? uitv.ChineseRocksLevel : uitv.ChineseRocks;
            clarendoSkin = uitv.Clarendo;
            clarendoScale = 1f;
            // The middle tier spans (0.5, 2), so scales from 1 up to 2 are capped at 1 for font
            // sizes. For example, uiScale 0.75 gives NormalSkin RoundToInt(22.5), which is 22
            // because Mathf rounds half to even.
            chineseRocksScale = Mathf.Min(1f, uiScale);
        }
        else // .5
        {
            chineseRocksXlSkin = forLevel ? uitv.ChineseRocksLevel_50 : uitv.ChineseRocks_50;
            clarendoSkin = uitv.Clarendo_50;
            clarendoScale = .5f;
            chineseRocksScale = .5f;
        }

        // Offsets follow clarendoScale, not chineseRocksScale, so anywhere in the middle tier they
        // stay at 58 or 80 and 36.
        chineseRocksXLRockHudYBearing = Mathf.RoundToInt(chineseRocksXLRockHudYBearing * clarendoScale);
        chineseRocksXLYBaseOffset = Mathf.RoundToInt(chineseRocksXLYBaseOffset * clarendoScale);
        // LetterSkin's font size starts from 36 on mobile and 33 otherwise before scaling.
        var baseUISkinXBearing = LevelBase.RunMode == RunMode.Mobile ? 36 : 33;

        ms_uiSkins[(int)UISkinFonts.TinySkin] = new UISkins.GuiSkin(clarendoSkin, Mathf.RoundToInt(14 * chineseRocksScale), chineseRocksXLYBaseOffset);
        ms_uiSkins[(int)UISkinFonts.SmallSkin] = new UISkins.GuiSkin(clarendoSkin, Mathf.RoundToInt(25 * chineseRocksScale), chineseRocksXLYBaseOffset);
        ms_uiSkins[(int)UISkinFonts.NormalSkin] = new UISkins.GuiSkin(clarendoSkin, Mathf.RoundToInt(30 * chineseRocksScale), chineseRocksXLYBaseOffset);
        ms_uiSkins[(int)UISkinFonts.LetterSkin] = new UISkins.GuiSkin(clarendoSkin, Mathf.RoundToInt(baseUISkinXBearing * chineseRocksScale), chineseRocksXLYBaseOffset);

        // The ChineseRocks-based entries carry the bearing as their BaseSize, while the Clarendo
        // entries above carry the base offset.
        ms_uiSkins[(int)UISkinFonts.BigSkin] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(50 * chineseRocksScale), chineseRocksXLRockHudYBearing);
        ms_uiSkins[(int)UISkinFonts.HugeSkin] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(80 * chineseRocksScale), chineseRocksXLRockHudYBearing);
        ms_uiSkins[(int)UISkinFonts.TooltipHeadingsSkin] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(80 * chineseRocksScale), chineseRocksXLRockHudYBearing);
        ms_uiSkins[(int)UISkinFonts.ChineseRocksSmall] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(22 * chineseRocksScale), chineseRocksXLRockHudYBearing);
        ms_uiSkins[(int)UISkinFonts.ChineseRocksNormal] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(30 * chineseRocksScale), chineseRocksXLRockHudYBearing);
        ms_uiSkins[(int)UISkinFonts.ChineseRocksBig] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(50 * chineseRocksScale), chineseRocksXLRockHudYBearing);
        ms_uiSkins[(int)UISkinFonts.ChineseRocksBigger] = new UISkins.GuiSkin(chineseRocksXlSkin, Mathf.RoundToInt(58 * chineseRocksScale), chineseRocksXLRockHudYBearing);
    }
}
