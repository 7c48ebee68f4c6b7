/*
 * A MonoBehaviour that only holds Inspector-assigned UI assets: GUI skins at several sizes, cursor
 * textures, sprite atlases and shaders, tooltip colours, placement and indicator prefabs,
 * units-bar pieces and popup sounds with their volumes. It has no methods, so nothing here loads,
 * checks or changes these values; other code reads the public fields from an instance in the
 * scene, and any reference left unassigned stays null.
 */
using UnityEngine;

public class UITuningValues : MonoBehaviour
{
	public GUISkin DebugMenuSkin;
	public Texture CursorUp;
    public Texture CursorDown;
    public GUISkin Clarendo;
	public GUISkin Clarendo_50;
	public GUISkin Clarendo_200;
	public GUISkin ChineseRocks;
	public GUISkin ChineseRocks_50;
	public GUISkin ChineseRocks_200;
    public GUISkin ChineseRocksLevel;
    public GUISkin ChineseRocksLevel_50;
    public GUISkin ChineseRocksLevel_200;

    /// <summary>
    /// An array of 2D Toolkit sprite collections; its length and order come only from the
    /// Inspector, and nothing here requires any particular entry to exist.
    /// </summary>
    public tk2dSpriteCollectionData[] UIAtlases;
    public Shader OpaqueSpriteShader;
    public Shader TransparentSpriteShader;
    public Shader DarkenedSpriteShader;
    public Shader ProgressSpriteShader;

    public string _ = string.Empty;

    // Colors.
    public Color DarkGreen = new Color(0.0f, 0.439216852f, 0.0f);
    /// <summary>
    /// Colours use Unity's 0 to 1 channel range, and the three-argument constructor sets alpha to
    /// 1, so these are fully opaque; the initialisers are only defaults that serialised Inspector
    /// values replace.
    /// </summary>
    public Color TooltipHeadingColour = new Color(1.0f, 1.0f, 0.96862745f);
    public Color TooltipBonusColour = new Color(0.0f, 0.141176477f, 0.274509817f);
    public Color TooltipDrawbackColour = new Color(0.678431392f, 0.0784313753f, 0.0f);

    public string __ = string.Empty;
    
	// Building Placement
	public Material BuildingLineMaterial;
    public Texture DebugBarForeground;
    public Texture DebugBarBackground;

    public Transform LeftSpawnBoundaryLines1_3_5;
	public Transform LeftSpawnBoundaryLines2_4;
    public Transform RightSpawnBoundaryLines1_3_5;
    public Transform RightSpawnBoundaryLines2_4;

	public Transform OffensivePowerIndicator;
	public Transform DefensivePowerIndicator;
	public Transform OffensiveBuffIndicator;
	public Transform DefensiveBuffIndicator;
	public Transform BothBuffIndicator;
	public Transform DebuffIndicator;

    public Transform TutorialCellIndicator;
    public Transform PlaceBattleUnitIndicatorRed;
	public Transform PlaceBattleUnitIndicatorGreen;
	public Transform PlaceBattleUnitIndicatorYellow;
	public Transform PlaceBattleUnitIndicatorWhite;
	public Transform PlacePowerIndicatorGreen;
	public Transform PlacePowerIndicatorGrey;
	public Transform PlacePowerIndicatorBlack;
    public Transform PathIndicatorWhite;
    public Transform NonMainBuildingCellIndicatorRed;
	public Transform NonMainBuildingCellIndicatorGreen;
	public Transform NonMainBuildingCellIndicatorBlue;

    public Transform BuildingCellOutline;

    // Units Bar.
    public Transform UnitsBarShelfBackground;
    public Transform[] UnitsBarShelfShadowsDown;
    public Transform[] UnitsBarShelfShadowsUp;

    // Achievements.
    public Material AchievementBackground;

    // Popup dialogs.
    public AudioClip PopupDialogAcceptSound;
    /// <summary>
    /// Each volume is a plain float with no initialiser, so it is 0 unless set in the Inspector,
    /// and nothing here limits it to any range.
    /// </summary>
    public float PopupDialogAcceptSoundVolume;
    public AudioClip PopupDialogRejectSound;
    public float PopupDialogRejectSoundVolume;
    public AudioClip PopupDialogShowSound;
    public float PopupDialogShowSoundVolume;
}
