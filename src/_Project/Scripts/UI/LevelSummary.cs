/*
 * Builds and runs the end-of-level results screen, choosing a multiplayer tally, a victory banner
 * or a defeat banner from the level's outcome and reporting the player's choice and score through
 * the OnDismissed callback. On a single-player victory the constructor first works out the
 * penalties, total bonus and star rating, folding in results stored from earlier levels of the
 * chapter 1 group, and records the best score before the victory page is created. The defeat and
 * victory pages animate from Update through a list of timed stages measured in real time. Tapping
 * the victory page replaces it with the breakdown page, which reads this object's penalty fields
 * and previous best score. Destroy releases both buttons and whichever page is current.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Summary of the results of a level.
/// </summary>
public class LevelSummary
{
    // The delegate for notification of dismissal of the summary display.
    public delegate void OnDismissed(bool replayLevel, long score);

    // Animation parameters.
    private const float FadeInTime = 0.5f;
    /// <summary>
    /// Used for both the Open stage, where the ornaments spread, and the RollIn stage, where the
    /// victory body slides into place.
    /// </summary>
    private const float RollInTime = 0.5f;
    private const float RevealTime = 0.5f;
    /// <summary>
    /// Length of the TapMessage stage, in which the tap-for-details text and any challenge-unlocked
    /// label fade from clear to opaque.
    /// </summary>
    private const float TextFadeInTime = 2.0f;

    // Details layout.
    private const int TitleToBodySpacing = 40;

    // Victory token parameters:
    private const int TokenSpacing = 20;
    /// <summary>
    /// Seconds one victory token takes to bounce. The victory page's TokenPing stage lasts this
    /// times the star count, so 3 stars give 2.25 seconds, and the breakdown page bounces each
    /// newly awarded token for this long.
    /// </summary>
    private const float TokenBounceTime = 0.75f;

    // The level whose results are being summarised.
    private readonly Level m_level = Level.TheLevel;

    // Penalties.
    private readonly int m_deadUnitsPenalty;
    /// <summary>
    /// Like m_deadUnitsPenalty and m_totalBonus, this is assigned only on a scored single-player
    /// victory and otherwise stays 0. LevelSummaryDetails reads both penalties directly to work out
    /// how much of each allowance the player kept.
    /// </summary>
    private readonly int m_secondsOverPenalty;

    // Total bonus.
    private readonly int m_totalBonus;

    // The previous best score.
    private readonly long m_replacedScore;
    
    // The page currently being displayed.
    private LevelSummaryPage m_summaryPage;
    
    // Called when this display is dismissed so that the
    // level can be told to return to the shop or replay.
    private readonly OnDismissed m_onDismissed;

    // The button that completes the presentation.
    private readonly UIButton m_nextButton;
    /// <summary>
    /// Always created, but enabled only for a single-player defeat.
    /// </summary>
    private readonly UIButton m_replayButton;

    /// <summary>
    /// Builds the buttons, logs the result and picks the first page. Multiplayer is checked before
    /// victory, so a multiplayer win never goes through scoring. A single-player victory scores
    /// here, before its page exists, so the best score is already saved and the previous best is
    /// kept for the breakdown page.
    /// </summary>
    public LevelSummary(OnDismissed onDismissed, AudioClip dismissedButtonSound, float dismissedButtonSoundVolume, AudioClip replayButtonSound, float replayButtonSoundVolume, AudioClip detailsButtonSound, float detailsButtonSoundVolume)
    {
        m_onDismissed = onDismissed;

        // A single-player defeat shows the shop art anchored top-left. Every other case shows the
        // next art anchored bottom-right.
        bool showShopButton = !m_level.Victory && !m_level.Multiplayer;
        m_nextButton = new UIButton(0, 0,
                                 UISortDepth.MenuFront,
                                 showShopButton ? ManagedTextureID.level_shop_menu : ManagedTextureID.level_next,
                                 Level.TheLevel.UIManager) {
                                 Origin = showShopButton ? OriginType.TopLeft : OriginType.BottomRight,
                                 ClickedSound = dismissedButtonSound,
                                 ClickedSoundVolume = dismissedButtonSoundVolume,
                                 Enabled = true,
                                 UIGroupMask = UIGroups.GamePaused };
        // Both buttons report through m_onDismissed, so only the replay flag tells the owner which
        // one was pressed.
        m_nextButton.OnClicked += OnNextButtonClicked;

        m_replayButton = new UIButton(0, 0,
                                 UISortDepth.MenuFront,
                                 ManagedTextureID.level_restart_blue,
                                 Level.TheLevel.UIManager) {
                                 Origin = OriginType.BottomRight,
                                 ClickedSound = replayButtonSound,
                                 ClickedSoundVolume = replayButtonSoundVolume,
                                 UIGroupMask = UIGroups.GamePaused,
                                 Enabled = !m_level.Multiplayer && !m_level.Victory };
        m_replayButton.OnClicked += OnReplayButtonClicked;
        
        // For example, with a difficulty set the suffix is the enum's name followed by a space,
        // and with Difficulty.None it is "Campaign ".
        string difficulty = (Level.Difficulty == Difficulty.None) ? "Campaign " : (Level.Difficulty + " ");
        string name = Application.loadedLevelName;
        // Only skirmish levels get the difficulty appended to the logged name. Every other level
        // is logged by its bare loaded name.
        if (LevelBase.IsSkirmishLevel(name))
        {
            name += " : " + difficulty;
        }

        // Logged whenever a summary is constructed, with the text built just above.
        GameMetricsInterface.LogEvent( "Level victory : " + name );
        
        if (m_level.Multiplayer)
        {
            m_summaryPage = new LevelSummaryMultiplayer(m_level.Victory);
        }
        else if (m_level.Victory)
        {
            // These are the results that will be reported on this level, which may differ from the raw results.
            int unitLosses = m_level.UnitLossesCountPlayer1;
            // Flooring means a level won after 59.9 seconds counts as 59 seconds for the time
            // penalty.
            int secondsUsed = Mathf.FloorToInt(m_level.VictoryConditionTimer);

            // Is this a level-group in which accrual across the level group results is enabled?
            int levelIndexInGroup;
            bool lastInGroup;
            // A non-group level yields false with lastInGroup false, so it falls through to normal
            // scoring. A group level reports its slot in levelIndexInGroup.
            bool inLevelGroup = LevelBelongsToChapter1Group(Application.loadedLevelName, out lastInGroup, out levelIndexInGroup);
            if (inLevelGroup)
            {
                // Only the final group level is scored. Earlier group levels store their own raw
                // losses and floored seconds under their group index and score nothing here.
                if (lastInGroup)
                {
                    // Fold in the accruals from the previous levels in the group.
                    ApplicationProfile.SummaryResults previousStats = ProfileManager.ApplicationProfile.GetChapterWideSummaryResults(1);
                    // Example: 2 losses on the final level plus 5 stored from earlier group levels
                    // give 7 losses for the penalty. Seconds accrue the same way.
                    unitLosses += previousStats.UnitsLost;
                    secondsUsed += previousStats.SecondsUsed;
                }
                else
                {
                    // This is just a stat accrual for future levels, and not a score or reward level.
                    ProfileManager.ApplicationProfile.StoreChapterWideSummaryResults(1, levelIndexInGroup, m_level.UnitLossesCountPlayer1, secondsUsed);
                }
            }

            // Don't show stats unless there will be a score calculation.
            int starRating = 1;
            // Equivalent to IsScoreLevel for the loaded level. Non-final group levels skip this
            // block, keep starRating at 1 and leave penalties, bonus and replaced score at 0.
            if (!inLevelGroup || lastInGroup)
            {
                // Calculate the results.
                m_deadUnitsPenalty = Level.GamePlaySetup.DeadUnitPenalty * Mathf.Min(Level.GamePlaySetup.MaxCompletionDeaths, unitLosses);
                // Each penalty caps its count before multiplying. With 200 points per death and a
                // cap of 3, five losses cost 600, the same as three. The seconds penalty is capped
                // by MaxCompletionSeconds in the same way.
                m_secondsOverPenalty = Level.GamePlaySetup.PerSecondPenalty * Mathf.Min(Level.GamePlaySetup.MaxCompletionSeconds, secondsUsed);
            
                // Calculate the total bonus.
                m_totalBonus = m_level.LevelCompletionBonus();

                starRating = m_level.LevelCompletionStarRating();
                // The returned previous best is kept for the breakdown page, which compares it
                // with the newly stored best to decide whether to show the improved-score message.
                m_replacedScore = ProfileManager.ApplicationProfile.UpdateBestLevelScore(Application.loadedLevelName, m_totalBonus, starRating);
            }

            // Applied after scoring, so skirmish wins still update the best score. The -1 tells
            // the victory page to add no token stages, create no tokens and jump straight to the
            // breakdown once its body has rolled in.
            if ((LevelBase.LevelDescriptionForLevel(Application.loadedLevelName)).IsSkirmish)
            {
                // This is a victory in a skirmish circuit, and not in any campaign.
                starRating = -1;
            }

            // OnVictoryBackgroundClicked is handed down as the tap handler, which is how the
            // victory page later gets swapped for LevelSummaryDetails.
            m_summaryPage = new LevelSummaryVictory(starRating, OnVictoryBackgroundClicked, detailsButtonSound, detailsButtonSoundVolume);

        }
        else
        {
            // The defeat page takes no arguments. Dismissal then comes only from the next and
            // replay buttons, with m_totalBonus left at 0.
            m_summaryPage = new LevelSummaryDefeat();
        }
    }

    // The levels that are grouped together to contribute a combined player score.
    private static readonly string[] ms_chapter1SummaryGroupingLevels = {
        "Chap1_10_GP",
        "Chap1_11_GP",
        "Chap1_12_GP",
        "Chap1_13_GP",
        "Chap1_20_GP"
    };

    /// <summary>
    /// Returns the final entry of the grouping list, the only group level that produces a score.
    /// </summary>
    public static string LastLevelInChapter1Group()
    {
        return ms_chapter1SummaryGroupingLevels[ms_chapter1SummaryGroupingLevels.Length - 1];
    }

    /// <summary>
    /// Hands out the grouping array itself rather than a copy.
    /// </summary>
    public static string[] TutorialLevelNames
    {
        get { return ms_chapter1SummaryGroupingLevels; }
    }

    /// <summary>
    /// True for any level outside the group and for the group's final level. For example, the last
    /// listed name gives true and the first gives false.
    /// </summary>
    public static bool IsScoreLevel(string levelName)
    {
        int levelIndex;
        bool lastInGroup;
        bool inLevelGroup = LevelBelongsToChapter1Group(levelName, out lastInGroup, out levelIndex);

        return !inLevelGroup || lastInGroup;
    }

    /// <summary>
    /// Trace for "Chap1_13_GP": it contains the prefix, so the index starts at 0 and the loop
    /// climbs to 3 at the match. lastInGroup is then 3 == 4, which is false, and the method returns
    /// true. For the final listed name the index is 4 and lastInGroup is true. A name with the
    /// prefix that matches no entry returns false with levelIndex left at the array length.
    /// </summary>
    public static bool LevelBelongsToChapter1Group(string levelName, out bool lastInGroup, out int levelIndex)
    {
        lastInGroup = false;
        levelIndex = -1;

        // Without the prefix the loop never runs, so such names return false with levelIndex at
        // -1.
        if (levelName.Contains("Chap1_"))
        {
            // Include this level in the tutorial group, searching for the particular index.
            levelIndex = 0;
            foreach (string groupLevel in ms_chapter1SummaryGroupingLevels)
            {
                // Substring matching, so a level name that merely contains a listed entry also
                // counts as that group member.
                if (levelName.Contains(groupLevel))
                {
                    // Membership alone is not enough for scoring; only the entry at the last index
                    // marks the level as the scored one.
                    lastInGroup = levelIndex == ms_chapter1SummaryGroupingLevels.Length - 1;
                    return true;
                }
                ++levelIndex;
            }
        }

        return false;
    }

    /// <summary>
    /// Releases the two buttons this object owns and whichever page is current. After a tap on the
    /// victory page, that is the breakdown page.
    /// </summary>
    public void Destroy()
    {
        // Dispose of the UI elements.
        m_nextButton.Destroy();
        m_replayButton.Destroy();

        // Destroy the page.
        m_summaryPage.Destroy();
    }

    /// <summary>
    /// Clears any achievement display before reporting, then asks the owner to move on with
    /// replayLevel false and the bonus calculated in the constructor.
    /// </summary>
    private void OnNextButtonClicked(UIElement element, Vector2 position)
    {
        LevelBase.ClearAchievementDisplay();
        m_onDismissed(false, m_totalBonus);
    }

    /// <summary>
    /// Reports replayLevel true with the same bonus. The bonus is 0 unless the level was a scored
    /// victory.
    /// </summary>
    private void OnReplayButtonClicked(UIElement element, Vector2 position)
    {
        m_onDismissed(true, m_totalBonus);
    }

    /// <summary>
    /// Forwards the frame to the current page. Pages with nothing to animate use the base no-op.
    /// </summary>
    public void Update()
    {
        if (m_summaryPage != null)
        {
            m_summaryPage.Update();
        }
    }

    /// <summary>
    /// Runs on a tap of the victory body, or directly from BodySection when a skirmish body
    /// finishes rolling in. The old page's elements are destroyed before the breakdown page builds
    /// its own.
    /// </summary>
    private void OnVictoryBackgroundClicked(UIElement element, Vector2 position)
    {
        // Swap the victory page for the detailed breakdown.
        m_summaryPage.Destroy();
        m_summaryPage = new LevelSummaryDetails(this, m_replacedScore);
    }

    // -- Summary Pages --

    // The base class for all summary pages.
    private abstract class LevelSummaryPage
    {
        /// <summary>
        /// Captured once when the page is constructed, so every page reads the level that was
        /// current at that moment.
        /// </summary>
        protected readonly Level m_level = Level.TheLevel;
        /// <summary>
        /// Elements registered through AddElement are destroyed by the base Destroy. Subclasses
        /// that hold elements in other fields destroy those themselves.
        /// </summary>
        private readonly List<UIElement> m_uiElements = new List<UIElement>();

        protected LevelSummaryPage()
        {
        }
        
        /// <summary>
        /// Overrides call this and then release their extra fields: sections, stat lines, drift
        /// text or rounds displays.
        /// </summary>
        public virtual void Destroy()
        {
            foreach (UIElement element in m_uiElements)
            {
                element.Destroy();
            }
        }
        
        public virtual void Update()
        {
        }

        /// <summary>
        /// Subclasses call this for every element that has no other owner, so it is released with
        /// the page.
        /// </summary>
        protected void AddElement(UIElement element)
        {
            m_uiElements.Add(element);
        }
    }

    // A very simple summary page shown on defeat.
    private class LevelSummaryDefeat : LevelSummaryPage
    {
        /// <summary>
        /// The time the current stage began, and its index into m_animationStages. Both advance
        /// together in AdvanceStage.
        /// </summary>
        private float m_stageTimeStart;
        private int m_stageIndex;
        private readonly List<AnimationStage> m_animationStages = new List<AnimationStage>();

        private readonly TitleSection m_titleSection;

        /// <summary>
        /// Three stages: the banner fades in, then the ornaments open while the text fades in, then
        /// Complete holds the final state.
        /// </summary>
        public LevelSummaryDefeat()
        {
            m_titleSection = new TitleSection();

            m_animationStages.Add(new AnimationStage(AnimationStageType.FadeIn, LevelSummary.FadeInTime));
            m_animationStages.Add(new AnimationStage(AnimationStageType.Open, LevelSummary.RollInTime));
            // With float.MaxValue as the length, progress stays near zero and never reaches 1, so
            // the page never tries to advance past the end of the list.
            m_animationStages.Add(new AnimationStage(AnimationStageType.Complete, float.MaxValue));

            m_stageTimeStart = Time.realtimeSinceStartup;
        }

        public override void Destroy()
        {
            base.Destroy();

            m_titleSection.Destroy();
        }

        /// <summary>
        /// Progress is the elapsed time over the stage length, capped at 1. For example, 0.25
        /// seconds into the 0.5-second FadeIn gives 0.5, which the title section eases to an alpha
        /// of about 0.71.
        /// </summary>
        public override void Update()
        {
            // Deployment.
            float progress = Mathf.Min(1, (Time.realtimeSinceStartup - m_stageTimeStart) / m_animationStages[m_stageIndex].Length);
            switch (m_animationStages[m_stageIndex].Type)
            {
                case AnimationStageType.FadeIn:
                    m_titleSection.RevealBackground = progress;
                    break;

                case AnimationStageType.Open:
                    // One progress value drives both the text fade and the ornament spread, so the
                    // two finish together.
                    m_titleSection.RevealText = m_titleSection.Open = progress;
                    break;
            }

            // A capped progress of 1 ends the stage. The same frame has already applied the final
            // value, so the stage's end state is shown before moving on.
            if (progress >= 1.0f)
            {
                AdvanceStage();
            }            
        }

        /// <summary>
        /// Restarts the clock for the next stage. Complete is never left, which keeps m_stageIndex
        /// inside the list.
        /// </summary>
        private void AdvanceStage()
        {
            if (m_animationStages[m_stageIndex].Type != AnimationStageType.Complete)
            {
                m_stageTimeStart = Time.realtimeSinceStartup;
                ++m_stageIndex;
            }
        }

        /// <summary>
        /// The defeat banner: a central header label flanked by two ornament labels, all starting
        /// clear. The page's stages fade them in and spread the ornaments.
        /// </summary>
        private class TitleSection
        {
            private UILabel
                m_background,
                m_leftOrnate,
                m_rightOrnate;

            public TitleSection
                ()
            {
                // Each section reads the current level's UI manager for screen size and texture
                // sizes.
                Level level = Level.TheLevel;

                // Full-screen title banner (mostly clear).
                m_background = new UILabel(0, 0,
                                         UISortDepth.MenuFront + 1,
                                         ManagedTextureID.defeatHeader,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.TopLeft,
                                         Text = string.Empty,
                                         TextAnchor = TextAnchor.MiddleCenter,
                                         TextSkin = UISkins.ChineseRocksBigger,
                                         TextColour = Color.clear,
                                         Colour = Color.clear,
                                         Enabled = false,
                                         UIGroupMask = UIGroups.GamePaused
                };
                // Centred once at its texture size. It may be resized and centred again below.
                m_background.SetScreenCentrePosition();

                // Ornate lines from the edges to the central text.
                float y = m_background.Y + (m_background.Height - level.UIManager.GetTextureHeight(ManagedTextureID.victory_waves)) * 0.5f;
                // Both ornaments are vertically centred on the banner, using the victory wave
                // texture's height for the offset.
                m_leftOrnate = new UILabel(-level.UIManager.UIWindowRect.x, y,
                                        UISortDepth.MenuFront,
                                        ManagedTextureID.defeat_waves,
                                        true,
                                        level.UIManager) {
                                        Origin = OriginType.TopLeft,
                                        Colour = Color.clear,
                                        Enabled = true,
                                        UIGroupMask = UIGroups.GamePaused};
                
                // The right ornament is the flipped copy anchored by its top-right corner, and it
                // shares the left ornament's X.
                m_rightOrnate = new UILabel(-level.UIManager.UIWindowRect.x, y,
                                         UISortDepth.MenuFront,
                                         ManagedTextureID.defeat_waves,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.TopRight,
                                         Colour = Color.clear,
                                         XFlipped = true,
                                         Enabled = true,
                                         UIGroupMask = UIGroups.GamePaused
                };

                // The banner is enabled early only when there is room for it between the two
                // ornaments. For example, a 1136-wide screen with 300-wide ornaments gives a
                // 536-wide banner. Otherwise it stays hidden until RevealBackground reaches 1.
                if (level.UIManager.UIScreenWidth > 2 * m_leftOrnate.Width)
                {
                    m_background.SetSize(level.UIManager.UIScreenWidth - 2 * m_leftOrnate.Width, m_background.Height);
                    m_background.Enabled = true;
                    m_background.SetScreenCentrePosition();
                }
            }

            public void Destroy()
            {
                // Each field is nulled after destruction, so calling Destroy a second time does
                // nothing.
                if (m_background != null)
                {
                    m_background.Destroy();
                    m_background = null;
                }

                if (m_leftOrnate != null)
                {
                    m_leftOrnate.Destroy();
                    m_leftOrnate = null;
                }

                if (m_rightOrnate != null)
                {
                    m_rightOrnate.Destroy();
                    m_rightOrnate = null;
                }
            }

            /// <summary>
            /// Eases the banner and ornaments from clear to white with sin(pi/2 * value). At 1 it
            /// widens the banner to the full screen and sets the defeat text, left clear for the
            /// Open stage to fade in.
            /// </summary>
            public float RevealBackground
            {
                set
                {
                    // Quarter sine: 0 maps to 0, 0.5 to about 0.71 and 1 to 1, so the fade starts
                    // fast and settles.
                    float alpha = Mathf.Sin(Mathf.PI / 2 * value);
                    Color color = new Color(1, 1, 1, alpha);

                    m_background.Colour = color;
                    m_leftOrnate.Colour = color;
                    m_rightOrnate.Colour = color;

                    // Fade the text in.
                    if (value >= 1)
                    {
                        Level level = Level.TheLevel;

                        m_background.TextColour = Color.white;
                        m_leftOrnate.Colour = Color.white;
                        m_rightOrnate.Colour = Color.white;

                        // Adjust the banner size.
                        m_background.X = -level.UIManager.UIWindowRect.x;
                        m_background.SetSize(level.UIManager.UIScreenWidth, m_background.Height);

                        // Add text.
                        m_background.TextRect = new Rect(0, 0, m_background.Width, m_background.Height);
                        // Leaves the text fully clear even though it was set to white a few lines
                        // up; only RevealText makes it visible.
                        m_background.TextColour = Color.clear;
                        m_background.Text = level.LanguageManager.GetLocalizedString(LocalizedStringID.Defeat);
                        m_background.Enabled = true;
                    }
                }
            }

            /// <summary>
            /// Same quarter-sine ease as the background, applied to the banner text's alpha only.
            /// </summary>
            public float RevealText
            {
                set
                {
                    float alpha = Mathf.Sin(Mathf.PI / 2 * value);
                    Color color = new Color(1, 1, 1, alpha);
                    m_background.TextColour = color;
                }
            }

            /// <summary>
            /// Slides both ornaments outward by up to half their width.
            /// </summary>
            public float Open
            {
                set
                {
                    if (m_leftOrnate != null && m_rightOrnate != null)
                    {
                        float exented = Mathf.Sin(Mathf.PI / 2 * value);
                        // For example, a 400-wide ornament at value 1 ends at X = -200 -
                        // UIWindowRect.x, half of it beyond the window edge.
                        m_leftOrnate.X = -m_leftOrnate.Width * 0.5f * exented - Level.TheLevel.UIManager.UIWindowRect.x;
                        m_rightOrnate.X = m_leftOrnate.X;
                    }
                }
            }
        }
    }

    // A victory summary page. This is more complicated as it shows the full list of metrics.
    private class LevelSummaryDetails : LevelSummaryPage
    {
        /// <summary>
        /// Counting ticks play at most once per 0.125 seconds, and each stat line waits 0.5 seconds
        /// before it starts counting.
        /// </summary>
        private const float CountingSoundRepeatDelay = 0.125f;
        private const float InitialCountDelay = 0.5f;
        
        /// <summary>
        /// Stat-row geometry relative to the body: each row is 140 wide and 56 high, and rows are
        /// 63 apart counting the 7-unit spacing.
        /// </summary>
        private const int StatLinesStartX = 240;
        private const int StatLinesStartY = 30;
        private const int StatLinesWidth = 140;
        private const int StatLinesHeight = 56;
        private const int StatLinesSpacing = 7;
        private const int TokenBounceScale = 2;
        /// <summary>
        /// Each stat line counts from zero to its final value over 2 seconds.
        /// </summary>
        private const int BonusCountSeconds = 2;
        private const float DriftTextPeriod = 0.5f;
        private const float DriftTextSpeed = 30.0f;

        /// <summary>
        /// True only when a previous best existed and the best saved by this victory beats it. It
        /// picks the score-bar message and makes the bar text flash.
        /// </summary>
        private readonly bool m_improvedScore;

        private float m_lastCountingSoundTime;

        /// <summary>
        /// A value of -1 marks that counting has not started. The first Update sets the real start
        /// time.
        /// </summary>
        private float m_startCountTime = -1;
        private float m_countDelay;
        /// <summary>
        /// Counting phase: 0 counts dead units, 1 counts time, and 2 or more shows the score bar.
        /// Update adds each finished line's saving to the total.
        /// </summary>
        private int m_statUpdateIndex;

        private float m_driftTextStartTime = 0;
        /// <summary>
        /// The label the drift-text copy is currently sliding from. Starts null, so the first
        /// anchor set counts as a change.
        /// </summary>
        private UILabel m_driftTextAnchor;

        private readonly UILabel m_body;
        private readonly UILabel m_bodyBackground;
        private readonly UILabel m_middleSection;
        private readonly UILabel m_totalBonus;
        private readonly UILabel m_driftText;
        private readonly UILabel m_scoreBar;

        private readonly LevelSummary m_summary;

        /// <summary>
        /// Three slots for three victory tokens. m_statLines holds the time row, the deaths row and
        /// the total row, in that order.
        /// </summary>
        private readonly float[] m_tokenAwardedTimes = new float[3];
        private readonly StatLine[] m_statLines = new StatLine[3];
        private readonly UILabel[] m_tokens = new UILabel[3];

        /// <summary>
        /// Builds the full breakdown: heading, body, star or difficulty text, wings, stat rows,
        /// tokens, total and score bar. Counting is left to Update. The summary reference gives
        /// access to the outer penalties, and replacedScore is the best score from before this
        /// victory.
        /// </summary>
        public LevelSummaryDetails
            (LevelSummary summary,
             long replacedScore)
        {
            // Log this fact.
            GameMetricsInterface.LogEvent( "Summary breakdown inspected" );

            // For easy access.
            Level level = Level.TheLevel;
            m_summary = summary;

           // What the score was is important if it was the best score for this level ...
            long bestScore = ProfileManager.ApplicationProfile.BestLevelScore(Application.loadedLevelName);
            // Example: a replaced score of 1200 and a stored best of 1500 give true. A replaced
            // score of 0, which is what non-scored levels keep, always gives false.
            m_improvedScore = replacedScore > 0 && bestScore > replacedScore;

            // A 1-by-1 placeholder. UpdateDriftText resizes it and copies the anchor's text, skin
            // and layout every frame it is shown.
            m_driftText = new UILabel(0, 0,
                                     UISortDepth.MenuFront,
                                     1, 1,
                                     Level.TheLevel.UIManager) {UIGroupMask = UIGroups.GamePaused};

            // "VICTORY!" heading at the top.
            UILabel victoryLabel = new UILabel(-level.UIManager.UIWindowRect.x, 0,
                                               UISortDepth.MenuFront + 1,
                                               ManagedTextureID.victoryHeader,
                                               Level.TheLevel.UIManager) {
                                               Text = m_level.LanguageManager.GetLocalizedString(LocalizedStringID.Victory),
                                               TextAnchor = TextAnchor.MiddleCenter,
                                               TextSkin = UISkins.ChineseRocksBig,
                                               TextColour = Color.white,
                                               Enabled = true,
                                               UIGroupMask = UIGroups.GamePaused };
            // Stretched to the full screen width, with the text rectangle covering the whole label
            // so the heading is centred.
            victoryLabel.SetSize(m_level.UIManager.UIScreenWidth, victoryLabel.Height);
            victoryLabel.TextRect = new Rect(0, 0, victoryLabel.Width, victoryLabel.Height);
            AddElement(victoryLabel);

            // The body shows the stats and some other stuff.
            m_body = new UILabel(0, 0,
                               UISortDepth.MenuFront + 1,
                               ManagedTextureID.statsBody,
                               Level.TheLevel.UIManager) {
                               Enabled = true,
                               UIGroupMask = UIGroups.GamePaused
            };
            // Centres a 960-unit span horizontally in the UI width. All body-relative offsets,
            // such as 152, 240 and 100, are measured from this X.
            m_body.X = 0.5f * (m_level.UIManager.UIWidth - 960);
            AddElement(m_body);

            // Establish the location of the elements.
            int nextButtonHeight = m_level.UIManager.GetTextureHeight(ManagedTextureID.level_next);
            // The layout height counts the heading, the spacing and the body, minus the next
            // button's height. For example, with a UI height of 640, a heading of 100, a body of
            // 300 and a button of 60, the total is 380 and y = 130 + 340 = 470, which puts the
            // body at 470 - 40 - 300 = 130.
            float totalHeight = victoryLabel.Height + TitleToBodySpacing + m_body.Height - nextButtonHeight;
            float y = (m_level.UIManager.UIHeight - totalHeight) * 0.5f + m_body.Height + TitleToBodySpacing;
            victoryLabel.Y = y;
            m_body.Y = y - TitleToBodySpacing - m_body.Height;

            // The star waves - visible when easy.
            if(Level.Difficulty == Difficulty.None)
            {
                // Centred on body.X + 152 and drawn just behind the body by taking one less than
                // the body's depth.
                UILabel bodyStar = new UILabel(m_body.X + 152 - 0.5f * level.UIManager.GetTextureWidth(ManagedTextureID.statsBodyStar),
                                               m_body.Y + 157,
                                               m_body.Depth - 1.0f,
                                               ManagedTextureID.statsBodyStar,
                                               Level.TheLevel.UIManager) { Enabled = true };
            
                AddElement(bodyStar);
            }
            else
            {
                // The diffuculty level.
                UILabel difficultyText = new UILabel(m_body.X + 152 - 200,
                                                     m_body.Y + 159,
                                                     m_body.Depth - 1.0f,
                                                     400,
                                                     52,
                                                     Level.TheLevel.UIManager) {
                                                     Text = LevelBase.GetDifficultyString(Level.Difficulty, m_level.LanguageManager),
                                                     TextSkin = UISkins.ChineseRocksBig,
                                                     TextColour = Color.white,
                                                     UIGroupMask = UIGroups.GamePaused,
                                                     Enabled = true
                };
                // Without Difficulty.None, a 400-wide text label centred on the same body.X + 152
                // shows the difficulty name in place of the star.
                AddElement(difficultyText);

            }

            // The bar that takes the player to the shop screen.
            m_bodyBackground = new UILabel(-level.UIManager.UIWindowRect.x, m_body.Y,
                                         UISortDepth.MenuFront + 1,
                                         ManagedTextureID.statsBodyBackground,
                                         Level.TheLevel.UIManager) {
                                         Enabled = true,
                                         UIGroupMask = UIGroups.GamePaused
            };
            // Spans the full screen width at the body's Y, behind the centred body.
            m_bodyBackground.SetSize(m_level.UIManager.UIScreenWidth, m_bodyBackground.Height);
            AddElement(m_bodyBackground);

            // Wings.
            int waveWidth = m_level.UIManager.GetTextureWidth(ManagedTextureID.victory_waves);
            // Both wings sit on the heading's Y, so they move with it.
            float waveY = victoryLabel.Y;
            // Starts half a wave width beyond the window's left edge.
            UILabel waveLeft = new UILabel(-level.UIManager.UIWindowRect.x - waveWidth * 0.5f,
                                         waveY,
                                         UISortDepth.MenuFront,
                                         ManagedTextureID.victory_waves,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.BottomLeft,
                                         UIGroupMask = UIGroups.GamePaused,
                                         Enabled = true
            };
            AddElement(waveLeft);

            // The flipped right wing reuses the left wing's X, with a bottom-right origin.
            UILabel waveRight = new UILabel(waveLeft.X,
                                         waveY,
                                         UISortDepth.MenuFront,
                                         ManagedTextureID.victory_waves,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.BottomRight,
                                         XFlipped = true,
                                         UIGroupMask = UIGroups.GamePaused,
                                         Enabled = true
            };
            AddElement(waveRight);

            // Assemble the elements to display the metrics.
            int bodyHeight = level.UIManager.GetTextureHeight(ManagedTextureID.statsBody);

            // The equals label between statistics.
            m_middleSection = new UILabel(m_body.X + StatLinesStartX + StatLinesWidth * 2, m_body.Y,
                                        UISortDepth.MenuFront + 1,
                                        StatLinesWidth,
                                        bodyHeight,
                                        m_level.UIManager) {
                                        Text = " = ",
                                        TextAnchor = TextAnchor.MiddleCenter,
                                        TextSkin = UISkins.ChineseRocksBig,
                                        TextColour = Color.white,
                                        UIGroupMask = UIGroups.GamePaused,
                                        Enabled = true
                                        };
            // The " = " column sits at body.X + 520. TokenPosition measures the token row from
            // this label's right edge, so it must exist before CreateVictoryTokens and the total
            // label are built.
            AddElement(m_middleSection);

            // The score bar at the bottom, telling the player their best score (or if it was improved).
            string bestScoreString = m_improvedScore ? string.Format(level.LanguageManager.GetLocalizedString(LocalizedStringID.ImprovedBestScore), bestScore, replacedScore) : string.Format(level.LanguageManager.GetLocalizedString(LocalizedStringID.BestScore), bestScore);
                
            // The bar's Y overlaps the body by one unit so no gap shows between them.
            int barHeight = m_level.UIManager.GetTextureHeight(ManagedTextureID.victoryScore);
            m_scoreBar = new UILabel(-level.UIManager.UIWindowRect.x,
                                     m_body.Y - (barHeight - 1),
                                     UISortDepth.MenuFront + 1,
                                     ManagedTextureID.victoryScore,
                                     m_level.UIManager) {
                                     Text = bestScoreString,
                                     TextAnchor = TextAnchor.MiddleCenter,
                                     TextSkin = UISkins.ChineseRocksBig,
                                     TextColour = Color.white,
                                     UIGroupMask = UIGroups.GamePaused,
                                     Enabled = false
            };
            // Hidden until counting reaches phase 2. The text is limited to the middle 80% of the
            // bar's height.
            m_scoreBar.SetSize(m_level.UIManager.UIScreenWidth, m_scoreBar.Height);
            m_scoreBar.TextRect = new Rect(0, m_scoreBar.Height * 0.1f, m_scoreBar.Width, m_scoreBar.Height * 0.8f);
            AddElement(m_scoreBar);

            // The stat lines: the amount of time used, and the dead units.
            CreateStatLines();

            // The victory tokens, but not if hard or insane.
            CreateVictoryTokens();
            
            int counterWidth = m_level.UIManager.GetTextureWidth(ManagedTextureID.blankCounterSmall);
            // Three token widths: the span from the first token's left edge to the last token's
            // right edge. The total label is centred over this span.
            int totalWidth = Mathf.RoundToInt(TokenPosition(2).x - TokenPosition(0).x + counterWidth);

            // The total line - move this if there aren't victory tokens.
            m_totalBonus = new UILabel(TokenPosition(0).x,
                                       m_body.Y + (Level.Difficulty == Difficulty.None ? StatLinesStartY : 0),
                                       UISortDepth.MenuFront,
                                       totalWidth,
                                       Level.Difficulty == Difficulty.None ? StatLinesHeight : (int)m_body.Height,
                                       m_level.UIManager) {
                                       Text = Level.CompletionBonus.ToString(),
                                       TextAnchor = TextAnchor.MiddleCenter,
                                       TextSkin = UISkins.ChineseRocksBig,
                                       TextColour = Color.white,
                                       UIGroupMask = UIGroups.GamePaused,
                                       Enabled = true
                                       };
            // The total sits on the first stat row when tokens are shown, that is with
            // Difficulty.None. Otherwise it fills the body's full height. Update rewrites its text
            // as each line finishes counting.
            AddElement(m_totalBonus);

            // The first counting phase waits this long after the first Update before starting.
            m_countDelay = InitialCountDelay;
        }
        
        /// <summary>
        /// The stat lines and the drift text are not registered with AddElement, so they are
        /// released here before the base class releases the registered elements.
        /// </summary>
        public override void Destroy()
        {
            if (m_driftText != null)
            {
                m_driftText.Destroy();
            }

            foreach (StatLine statLine in m_statLines)
            {
                statLine.Destroy();
            }

            base.Destroy();
        }
        
        /// <summary>
        /// Rows start at body.X + 240 and stack by 63 units from body.Y + 30. Left cells start at
        /// zero and right cells show the full penalty allowance. Update then counts the left cells
        /// up and the right cells down.
        /// </summary>
        private void CreateStatLines()
        {
            // Populate:
            // Time over par. At 2s per second over.
            Rect statRect = new Rect(m_body.X + StatLinesStartX, m_body.Y + StatLinesStartY, StatLinesWidth, StatLinesHeight);
            // The full time allowance, PerSecondPenalty times MaxCompletionSeconds, is what the
            // row shows before any seconds are counted.
            int totalSecondsOverPenalty = Level.GamePlaySetup.PerSecondPenalty * Level.GamePlaySetup.MaxCompletionSeconds;
            // Index 0 is the time row even though it is counted second. FormatTime(0) gives
            // "0:00".
            m_statLines[0] = new StatLine(statRect, FormatTime(0) + " =", totalSecondsOverPenalty.ToString());

            // 3 deaths. At 200 points each.
            statRect.y += (StatLinesHeight + StatLinesSpacing);
            int totalDeadUnitsPenalty = Level.GamePlaySetup.DeadUnitPenalty * Level.GamePlaySetup.MaxCompletionDeaths;
            // Index 1 is the deaths row, shown as "0 =" with the full death allowance on the
            // right.
            m_statLines[1] = new StatLine(statRect, 0 + " =", totalDeadUnitsPenalty.ToString());
            
            // The total.
            statRect.y += (StatLinesHeight + StatLinesSpacing);
            // Index 2 is the total row, with an empty left cell and the completion bonus on the
            // right. Its right cell is the first drift-text anchor.
            m_statLines[2] = new StatLine(statRect, string.Empty, Level.CompletionBonus.ToString());
        }
        
        /// <summary>
        /// Tokens exist only for Difficulty.None. Otherwise every m_tokens slot stays null, and
        /// UpdateVictoryTokens checks the same condition before touching them.
        /// </summary>
        private void CreateVictoryTokens()
        {
            if (Level.Difficulty == Difficulty.None)
            {
                // The victory levels. No bouncy token effect.
                for (int tokenIndex = 0; tokenIndex < m_tokens.Length; ++tokenIndex)
                {
                    Vector2 tokenPosition = TokenPosition(tokenIndex);
                    UILabel token = new UILabel(tokenPosition.x, tokenPosition.y,
                                                     UISortDepth.MenuFront,
                                                     ManagedTextureID.blankCounterSmall,
                                                     Level.TheLevel.UIManager) {
                                                     UIGroupMask = UIGroups.GamePaused,
                                                     Enabled = true
                    };
                    m_tokens[tokenIndex] = token;

                    AddElement(token);
                }
                // Starts with one token lit. Update later raises the level as the total passes
                // each star threshold.
                UpdateVictoryTokens(1);
            }            
        }
        
        /// <summary>
        /// Lights tokens below victoryDisplayLevel with the counter art and blanks the rest. A
        /// token whose art changes gets a fresh award time, and token 0 never bounces.
        /// </summary>
        private void UpdateVictoryTokens(int victoryDisplayLevel)
        {
            if (Level.Difficulty == Difficulty.None)
            {
                int counterWidth = m_level.UIManager.GetTextureWidth(ManagedTextureID.victoryCounterSmall);
                int counterHeight = m_level.UIManager.GetTextureHeight(ManagedTextureID.victoryCounterSmall);
                for (int tokenIndex = 0; tokenIndex < m_tokens.Length; ++tokenIndex)
                {
                    // Use the real counter art, not the placeholders.
                    ManagedTextureID tn = (tokenIndex < victoryDisplayLevel) ? ManagedTextureID.victoryCounterSmall : ManagedTextureID.blankCounterSmall;
                    // Comparing the current art means repeated calls at the same level do not
                    // restart a bounce.
                    bool isTokenChanged = (m_tokens[tokenIndex].BackgroundTextureID != tn);
                    if (isTokenChanged)
                    {
                        m_tokenAwardedTimes[tokenIndex] = Time.realtimeSinceStartup;
                        m_tokens[tokenIndex].BackgroundTextureID = tn;
                    }

                    // Discount the initial time burst.
                    if (tokenIndex != 0)
                    {
                        // Animate the square count tokens.
                        if (Time.realtimeSinceStartup < m_tokenAwardedTimes[tokenIndex] + TokenBounceTime)
                        {
                            // p goes from 0 to 1, peaks at p = 0.5, down to 0 at 1.
                            float progress = Mathf.Min(1.0f, (Time.realtimeSinceStartup - m_tokenAwardedTimes[tokenIndex]) / TokenBounceTime);

                            // Sin. Peaks at 1 when parameter = 0.5.
                            float sinProgress = Mathf.Sin(Mathf.PI * progress);
                            // A scale of 1 lets a token grow to at most twice its size at the peak
                            // of the bounce.
                            int sinScale = 1;
                            // The mask clears the lowest bit so the growth is even and half of it
                            // is a whole number. For example, a 40-wide counter at the peak grows
                            // by 40 to 80, and a growth of 27 becomes 26.
                            Vector2 growth = new Vector2
                                                 (counterWidth + (Mathf.RoundToInt(counterWidth * sinScale * sinProgress) & 0xFFFFFFFE),      // evens only
                                                  counterHeight + (Mathf.RoundToInt(counterHeight * sinScale * sinProgress) & 0xFFFFFFFE));     // evens only

                            m_tokens[tokenIndex].SetSize(growth);
                            Vector2 renderPosition = TokenPosition(tokenIndex);
                            // Shifts left and down by half the growth so the token stays centred
                            // on its resting spot. For example, 80-wide art on a 40-wide slot
                            // moves 20 units left.
                            renderPosition.x = Mathf.RoundToInt(renderPosition.x) - Mathf.RoundToInt(growth.x - counterWidth) / 2;
                            renderPosition.y = Mathf.RoundToInt(renderPosition.y) - Mathf.RoundToInt(growth.y - counterHeight) / 2;
                            
                            m_tokens[tokenIndex].X = Mathf.RoundToInt(renderPosition.x);
                            m_tokens[tokenIndex].Y = Mathf.RoundToInt(renderPosition.y);
                            // Fades from half to full alpha over the bounce.
                            m_tokens[tokenIndex].Colour = new Color(1, 1, 1, LerpClamped(0.5f, 1.0f, progress));
                            // A fixed depth of 60 while bouncing. The resting state puts the token
                            // back at MenuFront.
                            m_tokens[tokenIndex].Depth = 60.0f;
                        }
                        else
                        {
                            // Once the bounce time has passed, the token is restored to its base
                            // size, position, colour and depth every call.
                            m_tokens[tokenIndex].SetSize(new Vector2(counterWidth, counterHeight));
                            Vector2 renderPosition = TokenPosition(tokenIndex);
                            m_tokens[tokenIndex].X = Mathf.RoundToInt(renderPosition.x);
                            m_tokens[tokenIndex].Y = Mathf.RoundToInt(renderPosition.y);
                            m_tokens[tokenIndex].Colour = Color.white;
                            m_tokens[tokenIndex].Depth = UISortDepth.MenuFront;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Tokens sit side by side, with no spacing, from the right edge of the " = " column at
        /// body.Y + 100. Widths come from the blank counter texture.
        /// </summary>
        private Vector2 TokenPosition(int tokenIndex)
        {
            // Position.
            float leftPosition = m_middleSection.X + m_middleSection.Width;
            int tokenWidth = m_level.UIManager.GetTextureWidth(ManagedTextureID.blankCounterSmall);
            float tokenRowY = m_body.Y + 100;
            return new Vector2(leftPosition + tokenIndex * tokenWidth, tokenRowY);
        }

        /// <summary>
        /// Runs the counting sequence: wait, count deaths, wait, count time, then show the score
        /// bar. Each frame it also rebuilds the running total, moves the drift text and updates the
        /// tokens from that total.
        /// </summary>
        public override void Update()
        {
            UILabel driftTextAnchor = m_driftTextAnchor;

            // The completion bonus may be updated as we scroll the stats.
            int totalBonus = Level.CompletionBonus;
            // Each finished line adds its kept allowance. For example, with 200 points per death,
            // a cap of 3 and one counted loss, m_deadUnitsPenalty is 200, so the total grows by
            // 600 - 200 = 400 once the deaths line is done.
            if(m_statUpdateIndex >= 1)
            {
                totalBonus += Level.GamePlaySetup.DeadUnitPenalty * Level.GamePlaySetup.MaxCompletionDeaths - m_summary.m_deadUnitsPenalty;
                if(m_statUpdateIndex >= 2)
                {
                    totalBonus += Level.GamePlaySetup.PerSecondPenalty * Level.GamePlaySetup.MaxCompletionSeconds - m_summary.m_secondsOverPenalty;
                }
            }

            // First, update the statistics.
            if (m_startCountTime < 0)
            {
                // Hold the label line for a beat at the start.
                driftTextAnchor = m_statLines[2].RightElement;
                // On the first frame only the start time is recorded and the drift anchor is set
                // to the total row. Counting begins once m_countDelay has passed.
                m_startCountTime = Time.realtimeSinceStartup;
            }
            else if (Time.realtimeSinceStartup - m_startCountTime > m_countDelay)
            {
                // Phases 0 and 1 count a stat line. Any later phase shows and flashes the score
                // bar.
                if(m_statUpdateIndex <= 1)
                {
                    // Immediately make the final word opaque.
                    m_statLines[2].RightElement.TextColour = Color.white;

                    // Time since the delay ended. Divided by BonusCountSeconds and capped at 1, it
                    // is exactly 1.0 once 2 seconds have passed.
                    float statRollingProgress = Time.realtimeSinceStartup - (m_startCountTime + m_countDelay);
                    // Ramp up to full count, but not too quickly ...
                    float normalisedProgress = Math.Min(1.0f, statRollingProgress / BonusCountSeconds);

                    int chapter;
                    bool lastInGroup;
                    // Repeats the constructor's group check, so the final group level's rows
                    // include losses and seconds stored by earlier group levels.
                    bool inLevelGroup = LevelSummary.LevelBelongsToChapter1Group(Application.loadedLevelName, out lastInGroup, out chapter);
                    if(m_statUpdateIndex == 0)
                    {
                        int lossesCount = m_level.UnitLossesCountPlayer1;
                        if (inLevelGroup && lastInGroup)
                        {
                            // Bonus is on final level, and is available based on earlier levels in the chapter.
                            ApplicationProfile.SummaryResults previousStats = ProfileManager.ApplicationProfile.GetChapterWideSummaryResults(1);
                            lossesCount += previousStats.UnitsLost;
                        }
                        // The shown count is capped at 99, so three-digit losses never display.
                        int unitLosses = Mathf.Min(99, lossesCount);

                        // Lerp won't work here as we need integers, hence the other floats.
                        int currentUnitLosses = Mathf.RoundToInt(LerpClamped(0, unitLosses, normalisedProgress));
                        m_statLines[1].LeftString = currentUnitLosses + " =";
                        
                        int totalDeadPenalty = Level.GamePlaySetup.DeadUnitPenalty * Level.GamePlaySetup.MaxCompletionDeaths;
                        // For example, at 200 per death with a 600 allowance, 2 counted losses
                        // show 200, and 4 show max(-200, 0) = 0.
                        int deadPenalty = Mathf.Max(totalDeadPenalty - Level.GamePlaySetup.DeadUnitPenalty * currentUnitLosses, 0);
                        string currentDeadUnits = deadPenalty.ToString();

                        // Only re-evaluate when there's a change.
                        if (m_statLines[1].RightString != currentDeadUnits)
                        {
                            // The tick sound is throttled to one every CountingSoundRepeatDelay,
                            // even when the shown value changes on consecutive frames.
                            if (Time.realtimeSinceStartup - m_lastCountingSoundTime >= LevelSummaryDetails.CountingSoundRepeatDelay)
                            {
                                m_lastCountingSoundTime = Time.realtimeSinceStartup;
                            
                                m_level.PlayUISound(Level.SoundTuningValues2D.LevelSummaryCountingSound, Level.SoundTuningValues2D.LevelSummaryCountingSoundVolume);
                            }
                            // The right cell is written only when the value changes, which is also
                            // the only case that can play a tick.
                            m_statLines[1].RightString = currentDeadUnits;
                        }
                    }
                    else
                    {
                        // Immediately make the final word opaque.
                        m_statLines[1].RightElement.TextColour = Color.white;

                        // Move drift text to time box.
                        driftTextAnchor = m_statLines[1].RightElement;

                        // Seconds are floored as in the constructor, and for the final group level
                        // the stored chapter seconds are added.
                        int totalSeconds = Mathf.FloorToInt(m_level.VictoryConditionTimer);
                        if (inLevelGroup && lastInGroup)
                        {
                            // Bonus is on final level, and is available based on earlier levels in the chapter.
                            ApplicationProfile.SummaryResults previousStats = ProfileManager.ApplicationProfile.GetChapterWideSummaryResults(1);
                            totalSeconds += previousStats.SecondsUsed;
                        }
                        // Capped at 99 minutes, that is 5940 seconds, so FormatTime shows at most
                        // "99:00".
                        int biggestChapter = Mathf.Min(totalSeconds, 60 * 99);

                        // Lerp won't work here as we need integers, hence the other floats.
                        int currentSeconds = Mathf.RoundToInt(LerpClamped(0, biggestChapter, normalisedProgress));
                        m_statLines[0].LeftString = FormatTime(currentSeconds);
                        m_statLines[0].LeftString += " =";
                        int totalOverTimePenalty = Level.GamePlaySetup.PerSecondPenalty * Level.GamePlaySetup.MaxCompletionSeconds;
                        // For example, with 2 points per second and a 600-point allowance, 250
                        // counted seconds leave 100, and anything over 300 leaves 0.
                        int secondsOverPar = Mathf.Max(totalOverTimePenalty - Level.GamePlaySetup.PerSecondPenalty * currentSeconds, 0);
                        string currentSecondsOverPar = secondsOverPar.ToString();
                        
                        // Only re-evaluate when there's a change.
                        if (m_statLines[0].RightString != currentSecondsOverPar)
                        {
                            // Uses the same throttle and last-sound time as the deaths line, so
                            // ticks never overlap across the switch from one line to the other.
                            if(Time.realtimeSinceStartup - m_lastCountingSoundTime >= LevelSummaryDetails.CountingSoundRepeatDelay)
                            {
                                m_lastCountingSoundTime = Time.realtimeSinceStartup;

                                m_level.PlayUISound(Level.SoundTuningValues2D.LevelSummaryDismissButtonSound, Level.SoundTuningValues2D.LevelSummaryDismissButtonSoundVolume);                        
                            }
                            m_statLines[0].RightString = currentSecondsOverPar;
                        }
                    }

                    // Animation done?
                    if (normalisedProgress == 1.0f)
                    {
                        // Moves to the next phase and restarts the wait, so the next line begins
                        // InitialCountDelay seconds later.
                        m_statUpdateIndex++;
                        
                        m_startCountTime = Time.realtimeSinceStartup;
                        m_countDelay = InitialCountDelay;
                    }
                }
                else
                {
                    // Immediately make the final word opaque.
                    m_statLines[0].RightElement.TextColour = Color.white;

                    // Show the score bar after a brief pause.
                    m_scoreBar.Enabled = true;

                    // Flash the score bar if it's the top score.                    
                    float cycleProgress = m_improvedScore ? Time.realtimeSinceStartup % 1.5f : 0;
                    // In each 1.5-second cycle the text is fully opaque for the first second. It
                    // then follows sin over the last half second: near 0 just after 1.0, peak 1 at
                    // 1.25 and back to 0 at 1.5. Without an improved score the cycle value is 0,
                    // so the text stays opaque.
                    float normalisedIntensity = cycleProgress <= 1 ? 1 : Mathf.Sin(Mathf.PI * (1 - (cycleProgress - 1) / 0.5f));
                    m_scoreBar.TextColour = new Color(1, 1, 1, normalisedIntensity);

                    driftTextAnchor = m_statLines[0].RightElement;
                }
                // Written every frame once counting has begun, so the total steps up as soon as
                // the phase index passes each line.
                m_totalBonus.Text = totalBonus.ToString();
            }

            // Called every frame. A changed anchor restarts the slide and plays the completion
            // sound.
            UpdateDriftText(driftTextAnchor);

            // Update victory tokens.
            int victoryLevel = 1 + (totalBonus >= Level.GamePlaySetup.TwoStarThreshold ? 1 : 0) + (totalBonus >= Level.GamePlaySetup.ThreeStarThreshold ? 1 : 0);
            // The level is 1 plus one for each star threshold the running total has reached. For
            // example, with thresholds of 1000 and 2000, a total of 1500 lights two tokens. Tokens
            // light as the count passes each threshold.
            UpdateVictoryTokens(victoryLevel);
        }

        /// <summary>
        /// Shows a fading copy of the anchor's text sliding right by one anchor width over 0.5
        /// seconds, then hides it. A new anchor restarts the effect with a sound.
        /// </summary>
        private void UpdateDriftText(UILabel anchor)
        {
            if (anchor != m_driftTextAnchor)
            {
                m_driftTextStartTime = Time.realtimeSinceStartup;
                m_driftTextAnchor = anchor;
                Level.TheLevel.PlayUISound(Level.SoundTuningValues2D.LevelSummaryCountingCompleteSound, Level.SoundTuningValues2D.LevelSummaryCountingCompleteSoundVolume);
            }

            if (anchor != null)
            {
                const float period = 0.5f;
                // Quarter-sine ease of the elapsed fraction. After 0.25 seconds the fraction is
                // 0.5 and the result is about 0.71.
                float sinProgress = Mathf.Sin(Mathf.PI / 2 * Mathf.Clamp((Time.realtimeSinceStartup - m_driftTextStartTime) / period, 0, 1));

                // Hidden as soon as the ease reaches 1, and shown again only when the anchor
                // changes.
                m_driftText.Enabled = sinProgress < 1;
                if (m_driftText.Enabled)
                {
                    // Continuing the example, the copy sits about 0.71 anchor widths to the right
                    // of the anchor.
                    m_driftText.X = Mathf.RoundToInt(anchor.X + anchor.Width * sinProgress);
                    m_driftText.Y = anchor.Y;
                    m_driftText.SetSize(anchor.Width, anchor.Height);
                    m_driftText.Text = anchor.Text;
                    m_driftText.TextSkin = anchor.TextSkin;
                    m_driftText.TextAnchor = anchor.TextAnchor;
                    m_driftText.TextRect = new Rect(anchor.TextRect);

                    Color color = anchor.TextColour;
                    color = new Color(color.r, color.g, color.b);
                    // Alpha falls from 0.5 to 0 as the copy slides. At 0.71 it is about 0.15. The
                    // anchor's own alpha is replaced.
                    color.a = 0.5f - 0.5f * sinProgress;
                    m_driftText.TextColour = color;
                }
            }
        }
        
        /// <summary>
        /// A lerp whose factor is clamped to 0 through 1. For example, from 0 to 7 at 0.4 it gives
        /// 2.8, which the callers round to 3.
        /// </summary>
        private static float LerpClamped(float a, float b, float c)
        {
            return a + (b - a) * Mathf.Clamp(c, 0, 1);
        }

        /// <summary>
        /// Minutes and zero-padded seconds. For example, 75 gives "1:15" and 5 gives "0:05".
        /// </summary>
        private static string FormatTime(int seconds)
        {
            return string.Format("{0:D1}:{1:D2}", seconds / 60, seconds % 60);
        }

        /// <summary>
        /// One row of the breakdown: a right-aligned left cell and a right cell of equal size
        /// placed directly after it. Only the text and the right element are exposed.
        /// </summary>
        private class StatLine
        {
            private readonly UILabel m_leftElement;
            private readonly UILabel m_rightElement;

            public StatLine(Rect statRect, string leftString, string rightString)
            {
                m_leftElement = new UILabel(statRect.x, statRect.y,
                                            UISortDepth.MenuFront,
                                            Mathf.RoundToInt(statRect.width),
                                            Mathf.RoundToInt(statRect.height),
                                            Level.TheLevel.UIManager) {
                                            Text = leftString,
                                            TextAnchor = TextAnchor.MiddleRight,
                                            TextSkin = UISkins.ChineseRocksBig,
                                            TextAutoResize = false,
                                            TextColour = Color.white,
                                            Enabled = true,
                                            UIGroupMask = UIGroups.GamePaused };
                
                // The right cell starts half grey. Update turns it white when its line finishes
                // or, for the total row, as counting starts.
                m_rightElement = new UILabel(statRect.x + statRect.width, statRect.y,
                                             UISortDepth.MenuFront,
                                             Mathf.RoundToInt(statRect.width),
                                             Mathf.RoundToInt(statRect.height),
                                             Level.TheLevel.UIManager) {
                                             Text = rightString,
                                             TextAnchor = TextAnchor.MiddleRight,
                                             TextSkin = UISkins.ChineseRocksBig,
                                             TextAutoResize = false,
                                             TextColour = Color.Lerp(Color.white, Color.grey, 0.5f),
                                             Enabled = true,
                                             UIGroupMask = UIGroups.GamePaused};
            }

            public void Destroy()
            {
                m_leftElement.Destroy();
                m_rightElement.Destroy();
            }

            public string LeftString
            {
                get { return m_leftElement.Text; }
                set { m_leftElement.Text = value; }
            }

            public string RightString
            {
                get { return m_rightElement.Text; }
                set { m_rightElement.Text = value; }
            }

            public UILabel RightElement
            {
                get { return m_rightElement; }
            }
        }
    }
        
    // The multiplayer victory tally.
    private class LevelSummaryMultiplayer : LevelSummaryPage
    {

        private RoundsDisplay m_player1RoundsDisplay;
        private RoundsDisplay m_player2RoundsDisplay;

        /// <summary>
        /// Counts this game toward the multiplayer achievement, then shows either the final winner
        /// and loser banners, once someone has won at least half the rounds, or the round-progress
        /// banners for each side.
        /// </summary>
        public LevelSummaryMultiplayer
            (bool player1Wins)
        {
            // Achievements.
            const ApplicationProfile.AchievementID achievementIdMultiPlayerExperience = ApplicationProfile.AchievementID.Veteran_Multiplayer_General;
            const int achievementMaxMultiPlayerExperience = 5;

            // The pre-increment stores one more game played before the percentage is taken. For
            // example, the third game gives 3 / 5 * 100 = 60, and from the fifth game on the value
            // is capped at 100.
            ProfileManager.UpdateAchievement
                (achievementIdMultiPlayerExperience,
                 Mathf.Min(100,
                           Mathf.RoundToInt(++ProfileManager.ActivePlayerProfile.MultiplayerGamesPlayed / (float)achievementMaxMultiPlayerExperience * 100.0f)));

            // Nothing special is going down here yet, but it does show the end of the game.
            int halfRounds = (Level.MultiplayerGameInfo.Rounds + 1) / 2;
            // Half the rounds, rounded up. For example, 3 or 4 rounds both give 2, so winning 2
            // rounds ends the display as a final result.
            bool showBinaryProgress = Level.MultiplayerGameInfo.RoundsWonPlayer1 >= halfRounds || Level.MultiplayerGameInfo.RoundsWonPlayer2 >= halfRounds;

            if (showBinaryProgress)
            {
                // Display the game winner only, based on who won the last round.
                int labelHeight = m_level.UIManager.GetTextureHeight(ManagedTextureID.victoryHeader);
                // The winner's label goes near the top, at UI height minus two label heights, and
                // the loser's at one label height. The final constructor flag gets opposite values
                // for the two labels.
                int y = player1Wins ? m_level.UIManager.UIHeight - labelHeight * 2: labelHeight;
                UILabel victoryLabel = new UILabel(0, y,
                                                 UISortDepth.MenuFront + 1,
                                                 ManagedTextureID.victoryHeader,
                                                 m_level.UIManager,
                                                 !player1Wins) {
                                                 Origin = OriginType.TopLeft,
                                                 Text = m_level.LanguageManager.GetLocalizedString(LocalizedStringID.Victory),
                                                 TextAnchor = TextAnchor.MiddleCenter,
                                                 TextSkin = UISkins.ChineseRocksBigger,
                                                 TextColour = Color.white,
                                                 Enabled = true };
                victoryLabel.SetSize(m_level.UIManager.UIWidth, victoryLabel.Height);
                victoryLabel.TextRect = new Rect(0, 0, victoryLabel.Width, victoryLabel.Height);
                AddElement(victoryLabel);

                // The opposite position to the victory label, so the two labels always occupy
                // different rows.
                y = !player1Wins ? m_level.UIManager.UIHeight - labelHeight * 2: labelHeight;
                UILabel defeatLabel = new UILabel(0, y,
                                                 UISortDepth.MenuFront + 1,
                                                 ManagedTextureID.defeatHeader,
                                                 m_level.UIManager,
                                                 player1Wins) {
                                                 Origin = OriginType.TopLeft,
                                                 Text = m_level.LanguageManager.GetLocalizedString(LocalizedStringID.Defeat),
                                                 TextAnchor = TextAnchor.MiddleCenter,
                                                 TextSkin = UISkins.ChineseRocksBigger,
                                                 TextColour = Color.white,
                                                 Enabled = true };
                defeatLabel.SetSize(m_level.UIManager.UIWidth, defeatLabel.Height);
                defeatLabel.TextRect = new Rect(0, 0, defeatLabel.Width, defeatLabel.Height);
                AddElement(defeatLabel);
            }
            else
            {
                // Show progress between victories.
                ManagedTextureID texture;

                // Player 1 progress (on bottom).
                texture = player1Wins ? ManagedTextureID.victory_banner_left : ManagedTextureID.defeat_banner_left;
                UILabel victoryLabel = new UILabel(0, 0,
                                                UISortDepth.MenuFront + 1,
                                                texture,
                                                m_level.UIManager) {
                                                Origin = OriginType.BottomLeft,
                                                Enabled = true};
                // Centred first for X, then Y is set to 0.
                victoryLabel.SetScreenCentrePosition();
                victoryLabel.Y = 0;
                AddElement(victoryLabel);

                // Player 2 progress (on top).
                texture = player1Wins ? ManagedTextureID.defeat_banner_left : ManagedTextureID.victory_banner_right;
                UILabel defeatLabel = new UILabel(0, 0,
                                               UISortDepth.MenuFront + 1,
                                               texture,
                                               m_level.UIManager, true) {
                                               Origin = OriginType.TopRight,
                                               Enabled = true};
                defeatLabel.SetScreenCentrePosition();
                defeatLabel.Y = 0;
                AddElement(defeatLabel);

                if (m_player1RoundsDisplay != null)
                {
                    m_player1RoundsDisplay.Destroy();
                }
                // Each side's rounds display is tied to that side's units menu bar and the banner
                // just built for it.
                m_player1RoundsDisplay = new RoundsDisplay(Level.TheLevel.UnitsMenuBarForSide(Side.Left), victoryLabel);

                if (m_player2RoundsDisplay != null)
                {
                    m_player2RoundsDisplay.Destroy();
                }
                m_player2RoundsDisplay = new RoundsDisplay(Level.TheLevel.UnitsMenuBarForSide(Side.Right), defeatLabel);
            }
        }
                
        /// <summary>
        /// The rounds displays are not registered with AddElement, so they are destroyed and nulled
        /// here after the base elements.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            if (m_player1RoundsDisplay != null)
            {
                m_player1RoundsDisplay.Destroy();
                m_player1RoundsDisplay = null;
            }

            if (m_player2RoundsDisplay != null)
            {
                m_player2RoundsDisplay.Destroy();
                m_player2RoundsDisplay = null;
            }
        }
    }
    
    // A victory summary page with the banner, the victory tokens and the tap-for-details prompt.
    private class LevelSummaryVictory : LevelSummaryPage
    {
        private float m_stageTimeStart;
        private int m_stageIndex;
        private readonly List<AnimationStage> m_animationStages = new List<AnimationStage>();

        private readonly TitleSection m_titleSection;
        private readonly BodySection m_bodySection;
        private readonly UIButton.Clicked m_onClicked;

        /// <summary>
        /// Builds the victory stage list. With a non-zero completion bonus the body rolls in, and,
        /// unless victoryLevel is negative for a skirmish, tokens bounce and the tap message fades
        /// in. The title stages always run first and Complete is always last.
        /// </summary>
        public LevelSummaryVictory(
            int victoryLevel,
            UIButton.Clicked onClicked,
            AudioClip bodyClickSound,
            float bodyClickSoundVolume)
        {
            m_titleSection = new TitleSection();

            // Animation calculations.
            m_animationStages.Add(new AnimationStage(AnimationStageType.FadeIn, LevelSummary.FadeInTime));
            m_animationStages.Add(new AnimationStage(AnimationStageType.Open, LevelSummary.RollInTime));
            
            // With no completion bonus there is no body section at all, and only the stages that
            // touch the title are added, so Update never reaches a null body.
            if (Level.CompletionBonus != 0)
            {
                m_animationStages.Add(new AnimationStage(AnimationStageType.RollIn, LevelSummary.RollInTime));

                if(victoryLevel >= 0)
                {
                    // One TokenBounceTime per earned token, matching the token count BodySection
                    // creates. For example, 2 stars give a 1.5-second stage.
                    m_animationStages.Add(new AnimationStage(AnimationStageType.TokenPing, victoryLevel * TokenBounceTime));
                    m_animationStages.Add(new AnimationStage(AnimationStageType.TapMessage, LevelSummary.TextFadeInTime));
                }

                // Achievements are checked only when there is a completion bonus, at the same time
                // the body is built.
                UpdateLevelCompletionAchievements(victoryLevel);
                m_bodySection = new BodySection(m_titleSection, victoryLevel, onClicked, bodyClickSound, bodyClickSoundVolume);
            }

            // The last stage doesn't change the screen.
            m_animationStages.Add(new AnimationStage(AnimationStageType.Complete, float.MaxValue));

            m_stageTimeStart = Time.realtimeSinceStartup;
        }

        public override void Destroy()
        {
            base.Destroy();

            m_titleSection.Destroy();
            if (m_bodySection != null)
            {
                m_bodySection.Destroy();
            }
        }

        /// <summary>
        /// Maps the current stage to the section property it drives. Each stage receives a progress
        /// from 0 to 1 and ends when it reaches 1.
        /// </summary>
        public override void Update()
        {
            // Deployment update .
            float progress = Mathf.Min(1, (Time.realtimeSinceStartup - m_stageTimeStart) / m_animationStages[m_stageIndex].Length);
            switch (m_animationStages[m_stageIndex].Type)
            {
                case AnimationStageType.FadeIn:
                    m_titleSection.RevealBackground = progress;
                    break;

                case AnimationStageType.Open:
                    m_titleSection.RevealText = m_titleSection.Open = progress;
                    break;

                // RollIn, TokenPing and TapMessage are only added when m_bodySection was created.
                case AnimationStageType.RollIn:
                    m_bodySection.Reveal = progress;
                    break;

                case AnimationStageType.TokenPing:
                    m_bodySection.TokenDisplay = progress;
                    break;

                case AnimationStageType.TapMessage:
                    m_bodySection.RevealText = progress;
                    break;
            }

            if (progress >= 1.0f)
            {
                AdvanceStage();
            }
            
        }

        private void AdvanceStage()
        {
            if (m_animationStages[m_stageIndex].Type != AnimationStageType.Complete)
            {
                m_stageTimeStart = Time.realtimeSinceStartup;
                ++m_stageIndex;
            }
        }

        /// <summary>
        /// A campaign three-star win sets one achievement and recomputes the share of scoring
        /// campaign levels with three stars. A campaign or skirmish TimedSurvival win with the left
        /// side's general under attack sets another.
        /// </summary>
        private static void UpdateLevelCompletionAchievements(int victoryLevel)
        {
            // Three stars on a campaign level.
            if (LevelBase.IsCampaignLevel(Application.loadedLevelName) && victoryLevel == 3)
            {
                ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Stubborn_Pursuer_Of_Victory, 100);

                // Progress towards three stars on every scoring campaign level.
                int threeStarLevels = 0;
                int scoreLevels = 0;
                foreach (LevelBase.LevelDescription description in LevelBase.LevelDescriptions)
                {
                    if (LevelBase.IsCampaignLevel(description.FileName) && LevelSummary.IsScoreLevel(description.FileName))
                    {
                        ++scoreLevels;
                        if (ProfileManager.StarCount(description.FileName) == 3)
                        {
                            ++threeStarLevels;
                        }
                    }
                }
                // For example, 6 three-star levels out of 8 scoring campaign levels gives 75. Only
                // levels that pass IsScoreLevel are counted.
                int percentage = Mathf.RoundToInt((float)threeStarLevels / (float)scoreLevels * 100.0f);
                ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Against_All_Odds, percentage);
            }

            // Surviving a timed level while the general is under attack.
            if (LevelBase.IsCampaignLevel(Application.loadedLevelName) || LevelBase.IsSkirmishLevel(Application.loadedLevelName))
            {
                // Checked at summary time, so the general must still be under attack when the
                // victory page is built.
                if (Level.TheLevel.ConditionType == VictoryConditionType.TimedSurvival && Level.TheLevel.BattleField.IsGeneralUnderAttack(Side.Left, false))
                {
                    ProfileManager.UpdateAchievement(ApplicationProfile.AchievementID.Narrow_Escape, 100);
                }
            }
        }

        /// <summary>
        /// The victory banner section. It matches the defeat one apart from textures and text, and
        /// adds a settable Y and a Height so BodySection can lay out against it and push it aside.
        /// </summary>
        private class TitleSection
        {
            private UILabel
                m_background,
                m_leftOrnate,
                m_rightOrnate;

            public TitleSection
                ()
            {
                Level level = Level.TheLevel;

                // Full-screen title banner (mostly clear).
                m_background = new UILabel(0, 0,
                                         UISortDepth.MenuFront + 1,
                                         ManagedTextureID.victoryHeader,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.TopLeft,
                                         Text = string.Empty,
                                         TextAnchor = TextAnchor.MiddleCenter,
                                         TextSkin = UISkins.ChineseRocksBig,
                                         TextColour = Color.clear,
                                         Colour = Color.clear,
                                         UIGroupMask = UIGroups.GamePaused,
                                         Enabled = false
                                         };
                m_background.SetScreenCentrePosition();

                // Ornate lines from the edges to the central text.
                float y = m_background.Y + (m_background.Height - level.UIManager.GetTextureHeight(ManagedTextureID.victory_waves)) * 0.5f;
                m_leftOrnate = new UILabel(-level.UIManager.UIWindowRect.x, y,
                                        UISortDepth.MenuFront,
                                        ManagedTextureID.victory_waves,
                                        true,
                                        level.UIManager) {
                                        Origin = OriginType.TopLeft,
                                        Colour = Color.clear,
                                        UIGroupMask = UIGroups.GamePaused,
                                        Enabled = true };
                
                m_rightOrnate = new UILabel(-level.UIManager.UIWindowRect.x, y,
                                         UISortDepth.MenuFront,
                                         ManagedTextureID.victory_waves,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.TopRight,
                                         Colour = Color.clear,
                                         XFlipped = true,
                                         UIGroupMask = UIGroups.GamePaused,
                                         Enabled = true};

                if (level.UIManager.UIScreenWidth > 2 * m_leftOrnate.Width)
                {
                    m_background.SetSize(level.UIManager.UIScreenWidth - 2 * m_leftOrnate.Width, m_background.Height);
                    m_background.Enabled = true;
                    m_background.SetScreenCentrePosition();
                }
            }

            public void Destroy()
            {
                if (m_background != null)
                {
                    m_background.Destroy();
                    m_background = null;
                }

                if (m_leftOrnate != null)
                {
                    m_leftOrnate.Destroy();
                    m_leftOrnate = null;
                }

                if (m_rightOrnate != null)
                {
                    m_rightOrnate.Destroy();
                    m_rightOrnate = null;
                }
            }

            /// <summary>
            /// Setting Y moves the banner and both ornaments by the same amount. The getter reads
            /// the banner directly.
            /// </summary>
            public float Y
            {
                get
                {
                    return m_background.Y;
                }
                set
                {
                    if (m_background != null)
                    {
                        // The shift is measured from the banner's Y as actually stored after the
                        // assignment, so the ornaments follow exactly.
                        float originalY = m_background.Y;
                        m_background.Y = value;
                        float yTranslation = m_background.Y - originalY;
                        m_leftOrnate.Y += yTranslation;
                        m_rightOrnate.Y += yTranslation;
                    }
                }
            }

            public float RevealBackground
            {
                set
                {
                    float alpha = Mathf.Sin(Mathf.PI / 2 * value);
                    Color color = new Color(1, 1, 1, alpha);

                    m_background.Colour = color;
                    m_leftOrnate.Colour = color;
                    m_rightOrnate.Colour = color;

                    // Fade the text in.
                    if (value >= 1)
                    {
                        Level level = Level.TheLevel;

                        m_background.TextColour = Color.white;
                        m_leftOrnate.Colour = Color.white;
                        m_rightOrnate.Colour = Color.white;

                        // Adjust the banner size.
                        m_background.X = -level.UIManager.UIWindowRect.x;
                        m_background.SetSize(level.UIManager.UIScreenWidth, m_background.Height);

                        // Add text.
                        m_background.TextRect = new Rect(0, 0, m_background.Width, m_background.Height);
                        m_background.TextColour = Color.clear;
                        m_background.Text = level.LanguageManager.GetLocalizedString(LocalizedStringID.Victory);
                        m_background.Enabled = true;
                    }
                }
            }

            public float RevealText
            {
                set
                {
                    float alpha = Mathf.Sin(Mathf.PI / 2 * value);
                    Color color = new Color(1, 1, 1, alpha);

                    m_background.TextColour = color;
                }
            }

            public float Open
            {
                set
                {
                    if (m_leftOrnate != null && m_rightOrnate != null)
                    {
                        float exented = Mathf.Sin(Mathf.PI / 2 * value);
                        m_leftOrnate.X = -m_leftOrnate.Width * 0.5f * exented - Level.TheLevel.UIManager.UIWindowRect.x;
                        m_rightOrnate.X = m_leftOrnate.X;
                    }
                }
            }

            /// <summary>
            /// The banner's current height, which BodySection adds to TitleToBodySpacing when
            /// placing itself.
            /// </summary>
            public float Height
            {
                get
                {
                    return m_background.Height;
                }
            }
        }

        /// <summary>
        /// The victory body: a full-width tappable banner with the tap-for-details text, up to
        /// three token slots and an optional challenge-unlocked label. The page's RollIn, TokenPing
        /// and TapMessage stages drive it through its properties.
        /// </summary>
        private class BodySection
        {
            private const int TokenBounceScale = 2;
            private const int BonusCountSeconds = 2;

            private UIButton m_background;
            private UILabel m_challengeUnlockedLabel;

            private readonly TitleSection m_titleSection;
            private readonly UIButton.Clicked m_onClickedCallback;
            private int m_activeTokenCount;
            private readonly List<UILabel>
                m_tokens = new List<UILabel>(),
                m_darkTokens = new List<UILabel>();

            /// <summary>
            /// With victoryLevel 0 or more, the tap handler is wired to the button and tokens are
            /// built. A negative level instead stores the handler so Reveal can call it
            /// automatically.
            /// </summary>
            public BodySection(
                // Layout.
                TitleSection titleSection,
                // Display.
                int victoryLevel,
                UIButton.Clicked onClicked,
                AudioClip clickSound,
                float clickSoundVolume)
            {
                m_titleSection = titleSection;

                // Background.
                Level level = Level.TheLevel;  
                // Starts at Y = UIHeight, clear and inactive, so it can neither be seen nor tapped
                // before RevealText.
                m_background = new UIButton(-level.UIManager.UIWindowRect.x, level.UIManager.UIHeight,
                                         UISortDepth.MenuFront + 1,
                                         ManagedTextureID.victoryBody,
                                         true,
                                         level.UIManager) {
                                         Origin = OriginType.TopLeft,
                                         Text = level.LanguageManager.GetLocalizedString(LocalizedStringID.TapForDetails),
                                         TextAnchor = TextAnchor.MiddleCenter,
                                         TextSkin = UISkins.ChineseRocksNormal,
                                         TextColour = Color.clear,
                                         Colour = Color.clear,
                                         Enabled = true,
                                         ClickedSound = clickSound,
                                         ClickedSoundVolume = clickSoundVolume,
                                         DarkenWhenInactive = false,
                                         Active = false,
                                         UIGroupMask = UIGroups.GamePaused};
                m_background.SetSize(level.UIManager.UIScreenWidth, m_background.Height);
                // The text sits in a 40-high strip starting 50 units below the banner's full
                // height.
                m_background.TextRect = new Rect(0, m_background.Height - 50, m_background.Width, 40);
                m_background.SetScreenCentrePosition();
                // After centring for X, Y is put back to UIHeight, the start point of Reveal's
                // lerp.
                m_background.Y = level.UIManager.UIHeight;

                // Callbacks.
                if (victoryLevel >= 0)
                {
                    // The summary's background handler is called on tap, which replaces the whole
                    // page with the breakdown.
                    m_background.OnClicked += onClicked;
                    CreateVictoryTokens(victoryLevel);
                }
                else
                {
                    // Kept only for the skirmish case, where Reveal calls it once the roll-in
                    // reaches exactly 1.
                    m_onClickedCallback = onClicked;
                }

                // Challenge unlocked.
                if (level.WasNewlyCompleteLevel
                    && LevelBase.LevelDescriptionForLevel(Application.loadedLevelName).Challenge != Challenge.None)
                {
                    // Built only on a first-time completion of a level that has a challenge.
                    // RevealText places it and fades it in.
                    m_challengeUnlockedLabel = new UILabel(-level.UIManager.UIWindowRect.x, 0,
                                                UISortDepth.MenuFront + 1,
                                                ManagedTextureID.victoryHeader,
                                                true,
                                                level.UIManager) {
                                                Origin = OriginType.TopLeft,
                                                Text = level.LanguageManager.GetLocalizedString(LocalizedStringID.ChallengeUnlocked),
                                                TextAnchor = TextAnchor.MiddleCenter,
                                                TextSkin = UISkins.ChineseRocksNormal,
                                                TextColour = Color.clear,
                                                Colour = Color.clear,
                                                Enabled = true,
                                                UIGroupMask = UIGroups.GamePaused};
                    m_challengeUnlockedLabel.SetSize(level.UIManager.UIScreenWidth, 40);
                    m_challengeUnlockedLabel.MaximizeTextRectangle();
                }
            }

            /// <summary>
            /// Each list is cleared after its labels are destroyed, and each single field is
            /// nulled, so a second call does nothing.
            /// </summary>
            public void Destroy()
            {
                if (m_background != null)
                {
                    m_background.Destroy();
                    m_background = null;
                }

                if (m_challengeUnlockedLabel != null)
                {
                    m_challengeUnlockedLabel.Destroy();
                    m_challengeUnlockedLabel = null;
                }

                foreach (UILabel darkLabel in m_darkTokens)
                {
                    if (darkLabel != null)
                    {
                        darkLabel.Destroy();
                    }
                }
                m_darkTokens.Clear();

                foreach (UILabel tokenLabel in m_tokens)
                {
                    if (tokenLabel != null)
                    {
                        tokenLabel.Destroy();
                    }
                }
                m_tokens.Clear();
            }
            
            /// <summary>
            /// Slides the banner from Y = UIHeight to its resting Y while fading it in, drags the
            /// title along if they would overlap, and keeps every token slot on the banner. A
            /// skirmish body then triggers the breakdown at value 1.
            /// </summary>
            public float Reveal
            {
                set
                {
                    Level level = Level.TheLevel;

                    float alpha = Mathf.Sin(Mathf.PI / 2 * value);
                    Color color = new Color(1, 1, 1, alpha);

                    m_background.Colour = color;
                    m_background.TextColour = Color.clear;

                    // Just the important parts are shown at first - the banner (background) and the tokens.
                    int shopButtonHeight = level.UIManager.GetTextureHeight(ManagedTextureID.level_next);
                    // Layout height counts the title, the spacing, the banner and the next button.
                    // The resting Y places the title's height plus the spacing before the banner
                    // within that centred block.
                    float totalHeight = m_titleSection.Height + TitleToBodySpacing + m_background.Height + shopButtonHeight;
                    float y = (level.UIManager.UIHeight - totalHeight) * 0.5f + m_titleSection.Height + TitleToBodySpacing;
                    // The Y follows the eased alpha rather than the raw value, so it moves fastest
                    // at the start.
                    m_background.Y = Mathf.Lerp(level.UIManager.UIHeight, y, alpha);

                    // If the button is overlapping the title, lift the title.
                    if (m_background.Y < m_titleSection.Y + m_titleSection.Height + TitleToBodySpacing)
                    {
                        // Resets the title so its Y sits TitleToBodySpacing plus its own height
                        // from the banner's Y, keeping the same gap as the banner moves.
                        m_titleSection.Y = m_background.Y - (TitleToBodySpacing + m_titleSection.Height);
                    }

                    // Dark slots become visible here and fade with the banner. The lit tokens are
                    // only repositioned, and stay hidden until TokenDisplay enables them.
                    for (int tokenIndex = 0; tokenIndex < m_darkTokens.Count; ++tokenIndex)
                    {
                        m_darkTokens[tokenIndex].Enabled = true;
                        m_darkTokens[tokenIndex].Position = TokenPosition(tokenIndex);
                        m_darkTokens[tokenIndex].Colour = color;
                    }
                    for(int tokenIndex = 0; tokenIndex < m_tokens.Count; ++tokenIndex)
                    {
                        m_tokens[tokenIndex].Position = TokenPosition(tokenIndex);
                    }

                    // Progress is capped at exactly 1.0 on the stage's last frame, so this fires
                    // once, as the RollIn stage ends.
                    if (m_onClickedCallback != null && value == 1.0f)
                    {
                        m_onClickedCallback(null, Vector2.zero);
                    }
                }
            }
            
            /// <summary>
            /// Takes the TokenPing stage's progress straight through to the token animation.
            /// </summary>
            public float TokenDisplay
            {
                set
                {
                    UpdateVictoryTokens(value);
                }
            }

            public float RevealText
            {
                set
                {
                    float alpha = Mathf.Sin(Mathf.PI / 2 * value);
                    Color color = new Color(1, 1, 1, alpha);

                    m_background.TextColour = color;
                    // The button becomes tappable only from the TapMessage stage on.
                    m_background.Active = true;

                    if (m_challengeUnlockedLabel != null)
                    {
                        m_challengeUnlockedLabel.Enabled = true;
                        // Placed 20% of its own 40-unit height past the banner's far edge, that is
                        // 8 units.
                        m_challengeUnlockedLabel.Y = m_background.Y + m_background.Height + m_challengeUnlockedLabel.Height * 0.2f;
                        m_challengeUnlockedLabel.Colour = color;
                        m_challengeUnlockedLabel.TextColour = color;
                    }
                }
            }

            /// <summary>
            /// Creates all three dark slots, and a lit token over each slot whose index is below
            /// victoryLevel. For example, 2 stars give three slots and two lit tokens, all hidden
            /// until revealed.
            /// </summary>
            private void CreateVictoryTokens(int victoryLevel)
            {
                // Add a re-usable victory token interface to the bottom of the bar.
                Level level = Level.TheLevel;

                // The victory levels.
                for (int tokenIndex = 0; tokenIndex < 3; ++tokenIndex)
                {
                    Vector2 tokenPosition = TokenPosition(tokenIndex);
                    UILabel darkToken = new UILabel(tokenPosition.x, tokenPosition.y,
                                                     UISortDepth.MenuFront,
                                                     ManagedTextureID.victoryCounterBlank,
                                                     true,
                                                     level.UIManager) {
                                                     Origin = OriginType.TopLeft,
                                                     Enabled = false,
                                                     UIGroupMask = UIGroups.GamePaused
                    };

                    m_darkTokens.Add(darkToken);

                    if (tokenIndex < victoryLevel)
                    {
                        // One step in front of the dark slot by depth, starting hidden.
                        UILabel token = new UILabel(tokenPosition.x, tokenPosition.y,
                                                     UISortDepth.MenuFront - 1,
                                                     ManagedTextureID.victoryCounter_alpha,
                                                     true,
                                                     level.UIManager) {
                                                     Origin = OriginType.TopLeft,
                                                     Enabled = false,
                                                     UIGroupMask = UIGroups.GamePaused
                        };

                        m_tokens.Add(token);
                    }
                }
            }

            /// <summary>
            /// Splits the progress into one bounce per lit token. Tokens before the current one are
            /// settled, the current one bounces, and later ones stay hidden.
            /// </summary>
            private void UpdateVictoryTokens(float progress)
            {
                Level level = Level.TheLevel;

                int counterWidth = level.UIManager.GetTextureWidth(ManagedTextureID.victoryCounter_alpha);
                int counterHeight = level.UIManager.GetTextureHeight(ManagedTextureID.victoryCounter_alpha);

                float totalAnimationTime = LevelSummary.TokenBounceTime * m_tokens.Count;
                float anmationTime = totalAnimationTime * progress;
                // Example with 2 tokens at progress 0.6: the total time is 1.5 seconds, the
                // elapsed time 0.9, so the active count is 2 and token 1 is at (0.9 % 0.75) / 0.75
                // = 0.2 of its bounce. At progress 1 the count exceeds the token count and every
                // token settles.
                int activeTokenCount = Mathf.FloorToInt(anmationTime / LevelSummary.TokenBounceTime) + 1;

                // When the count increases play a sound.
                if(activeTokenCount != m_activeTokenCount + 1)
                {
                    // m_activeTokenCount trails the active count by one. Each frame where they
                    // differ it plays the award sound and catches up by one, so a jump of several
                    // tokens in a single frame plays over several frames.
                    level.PlayUISound(Level.SoundTuningValues2D.LevelSummaryDetailsStarAwardSound, Level.SoundTuningValues2D.LevelSummaryDetailsStarAwardSoundVolume);
                    ++m_activeTokenCount;
                }

                for (int tokenIndex = 0; tokenIndex < m_tokens.Count; ++tokenIndex)
                {
                    m_tokens[tokenIndex].Enabled = tokenIndex < activeTokenCount;
                    if (m_tokens[tokenIndex].Enabled)
                    {
                        // p goes from 0 to 1, peaks at p = 0.5, down to 0 at 1.
                        float tokenProgress = (tokenIndex == activeTokenCount - 1) ? (anmationTime % LevelSummary.TokenBounceTime) / LevelSummary.TokenBounceTime : 1;

                        // Only the token currently bouncing has progress below 1. Earlier tokens
                        // get 1 and take the settled branch.
                        if(tokenProgress < 1.0f)
                        {
                            // Sin. Peaks at 1 when parameter = 0.5.
                            float sinProgress = Mathf.Sin(Mathf.PI * tokenProgress);
                            int sinScale = 1;
                            // The same even-only growth as the breakdown page. At the peak, sin =
                            // 1 doubles the counter's size, and the position is shifted back by
                            // half the growth to stay centred.
                            Vector2 growth = new Vector2(counterWidth + (Mathf.RoundToInt(counterWidth * sinScale * sinProgress) & 0xFFFFFFFE),      // evens only
                                                    counterHeight + (Mathf.RoundToInt(counterHeight * sinScale * sinProgress) & 0xFFFFFFFE));     // evens only

                            m_tokens[tokenIndex].SetSize(growth);
                            Vector2 renderPosition = TokenPosition(tokenIndex);
                            renderPosition.x = Mathf.RoundToInt(renderPosition.x) - Mathf.RoundToInt(growth.x - counterWidth) / 2;
                            renderPosition.y = Mathf.RoundToInt(renderPosition.y) - Mathf.RoundToInt(growth.y - counterHeight) / 2;
                            
                            m_tokens[tokenIndex].X = Mathf.RoundToInt(renderPosition.x);
                            m_tokens[tokenIndex].Y = Mathf.RoundToInt(renderPosition.y);
                            m_tokens[tokenIndex].Colour = new Color(1, 1, 1, Mathf.Lerp(0.5f, 1.0f, tokenProgress));
                            m_tokens[tokenIndex].Depth = 60.0f;
                        }
                        else
                        {
                            m_tokens[tokenIndex].SetSize(new Vector2(counterWidth, counterHeight));
                            Vector2 renderPosition = TokenPosition(tokenIndex);
                            m_tokens[tokenIndex].X = Mathf.RoundToInt(renderPosition.x);
                            m_tokens[tokenIndex].Y = Mathf.RoundToInt(renderPosition.y);
                            m_tokens[tokenIndex].Colour = Color.white;
                            m_tokens[tokenIndex].Depth = UISortDepth.MenuFront - 1;
                        }
                    }
                }
            }

            /// <summary>
            /// Centres three counters with TokenSpacing between them across the UI width, then
            /// lifts the row 16 units from the banner's vertical centre. Because the Y follows the
            /// banner, tokens track it during the roll-in.
            /// </summary>
            private Vector2 TokenPosition(int tokenIndex)
            {
                // Position - in the middle of the background, split evenly on either side.
                Level level = Level.TheLevel;
                int counterWidth = level.UIManager.GetTextureWidth(ManagedTextureID.victoryCounter_alpha);
                int counterHeight = level.UIManager.GetTextureHeight(ManagedTextureID.victoryCounter_alpha);
                float tokenRowY = m_background.Y + (m_background.Height - counterHeight) * 0.5f - 16;
                // For example, 64-wide counters with spacing 20 span 3 * 84 - 20 = 232. On a
                // 960-wide UI the first token sits at 364 and the second at 448.
                int tokenRowLeftX = (level.UIManager.UIWidth - ((counterWidth + TokenSpacing) * 3 - TokenSpacing)) / 2;
                tokenRowLeftX += tokenIndex * (counterWidth + TokenSpacing);
                return new Vector2(tokenRowLeftX, tokenRowY);
            }
        }
    }

    // An animation element.
    private class AnimationStage
    {
        /// <summary>
        /// A stage type paired with its length in seconds. The pages divide elapsed real time by
        /// Length to get the stage's progress.
        /// </summary>
        public AnimationStage(AnimationStageType type, float length)
        {
            Type = type;
            Length = length;
        }

        public float Length { get; private set; }
        public AnimationStageType Type { get; private set; }
    }

    /// <summary>
    /// Each value names the section property a page's Update drives. The defeat page uses only
    /// FadeIn, Open and Complete, and Complete never ends.
    /// </summary>
    private enum AnimationStageType
    {
        FadeIn,
        Open,
        RollIn,
        TokenPing,
        TapMessage,
        Complete
    }
}
