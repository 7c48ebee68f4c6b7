/*
 * Shows one achievement banner that slides in, holds, then slides back out, and looks up
 * achievement titles in a static table. The constructor records the start time, builds three timed
 * stages and creates the banner label. Each Update turns elapsed real time into a stage index and
 * a 0–1 progress, moves the label, and returns true once the last stage is complete. DrawGUI draws
 * the banner at its current position, and Destroy releases the label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AchievementsDisplay {
	private readonly List<StageInfo> m_stages = new List<StageInfo>();

	private UILabel m_background;
	private UILabel m_title;
	private UILabel m_description;
	private UILabel m_points;
	private UILabel m_icon;

	/// <summary>
	/// Taken from Time.realtimeSinceStartup, which ignores Time.timeScale, so the banner keeps
	/// moving even while game time is slowed or paused.
	/// </summary>
	private readonly float m_timeStart;

	private readonly UIManager m_uiManager;

	public AchievementsDisplay( String name, UIManager uiManager ) {
		m_timeStart = Time.realtimeSinceStartup;
		m_uiManager = uiManager;
		// The hidden position is offset from the shown position (0,0) by the full texture height.
		// The stages are a 0.5 s slide in, a 4 s hold and a 0.5 s slide back to the hidden
		// position, 5 s in all.
		var startPosition = new Vector2( 0, -uiManager.GetTextureHeight( ManagedTextureID.Achievement ) );
		var shownPosition = Vector2.zero;
		var endPosition = startPosition;
		m_stages.Add( new StageInfo( 0.5f, startPosition, shownPosition ) );
		m_stages.Add( new StageInfo( 4, shownPosition, shownPosition ) );
		m_stages.Add( new StageInfo( 0.5f, shownPosition, endPosition ) );
		CreateAchievementBar( startPosition, name );
	}

	public void Destroy() {
		if ( m_background!=null ) {
			m_background.Destroy();
			m_background = null;
		}
	}

	/// <summary>
	/// Compares each entry's ID in table order and returns the first match's Title; an identifier
	/// that matches nothing yields string.Empty.
	/// </summary>
	public static string AchievementNameFromIDentifier( string identifier ) {
		foreach ( AchievementDescription achieveDescription in ms_achievementsInfo ) {
			if ( achieveDescription.ID==identifier ) {
				return achieveDescription.Title;
			}
		}
		return string.Empty;
	}

	private void CreateAchievementBar( Vector2 startPosition, String achievementName ) {
		m_background = new UILabel( startPosition.x, startPosition.y, 10f, ManagedTextureID.Achievement, m_uiManager ) {
			Origin=OriginType.TopLeft,
			Text=achievementName,
			TextSkin=UISkins.NormalSkin,
			TextColour=Color.black,
			Enabled=false,
		};
		// Text is inset 80 on the left, 10 on the right and 12 at top and bottom. A 400 by 100 bar
		// gets a 310 by 76 text area.
		m_background.TextRect = new Rect( 80, 12, m_background.Width-90, m_background.Height-24 );	// Neater fit
	}

	/// <summary>
	/// Reads m_background directly, so it needs the label to still exist. The position is
	/// multiplied by the UI scale and rounded to pixels. The size comes from the tuning material's
	/// texture, so a 512x128 texture at scale 1.5 covers 768x192 pixels.
	/// </summary>
	public void DrawGUI() {
		float uiScale = LevelBase.TheLevelBase.UIManager.UIScale;
		Material backgroundMat = LevelBase.TheLevelBase.UITuningValues.AchievementBackground;
		GUI.DrawTexture( new Rect( Mathf.RoundToInt(m_background.X*uiScale), Mathf.RoundToInt(m_background.Y*uiScale), Mathf.RoundToInt(backgroundMat.mainTexture.width*uiScale), Mathf.RoundToInt(backgroundMat.mainTexture.height*uiScale) ), backgroundMat.mainTexture );
		m_background.DrawText();
	}

	public bool Update() {
		if ( m_background!=null ) {
			float progress = 0;
			int stageIndex = StagePosition( Time.realtimeSinceStartup, ref progress );
			if ( stageIndex>=m_stages.Count-1 && progress>=1 )  {
				return true;
			}
			Vector2 position = m_stages[stageIndex].Position( progress );
			m_background.X = Mathf.RoundToInt( position.x );
			m_background.Y = Mathf.RoundToInt( position.y );
		}
		return false;
	}

	/// <summary>
	/// Subtracts each period from the elapsed time. The first stage that drives the remainder below
	/// zero is the current one, and progress is the time since that stage began divided by its
	/// period. At 2.0 s, stage 0 leaves 1.5 and stage 1 leaves -2.5, so the index is 1 and progress
	/// is 1.5/4 = 0.375. From 5.0 s on, no remainder goes negative, so the index 3 is clamped to 2
	/// with progress 1.
	/// </summary>
	private int StagePosition( float time, ref float progress ) {
		int stageIndex = 0;
		float diffTime = time-m_timeStart;
		float nextStageTime = m_timeStart;
		for ( ; stageIndex<m_stages.Count; ++stageIndex ) {
			diffTime -= m_stages[stageIndex].Period;
			if ( diffTime<0 ) {
				break;
			} else {
				nextStageTime += m_stages[stageIndex].Period;
			}
		}
		if ( stageIndex>m_stages.Count-1 ) {
			stageIndex = m_stages.Count - 1;
			progress = 1;
		} else {
			progress = ( time-nextStageTime )/m_stages[stageIndex].Period;
		}

		return stageIndex;
	}

	/// <summary>
	/// One timed segment of the movement. Vector2.Lerp clamps progress to 0–1, so a stage whose two
	/// endpoints are equal holds the banner still.
	/// </summary>
	private class StageInfo {
		private readonly Vector2 m_startPosition;
		private readonly Vector2 m_targetPosition;

		public float Period { get; private set; }

		public StageInfo( float timeLength, Vector2 startPosition, Vector2 targetPosition ) {
			Period = timeLength;
			m_startPosition = startPosition;
			m_targetPosition = targetPosition;
		}

		public Vector2 Position( float progress ) {
			return Vector2.Lerp( m_startPosition, m_targetPosition, progress );
		}
	}

	/// <summary>
	/// Each entry is built from five strings; the lookup searches entries in order, so a repeated
	/// ID would resolve to its first entry.
	/// </summary>
	private static readonly AchievementDescription[] ms_achievementsInfo = {
		new AchievementDescription( new List<string>{ "A_Promising_Beginning",       "10",  "A Fresh Start",                 "", "" } ),
		new AchievementDescription( new List<string>{ "The_Crane_And_The_Wolf",      "20",  "Cranes and Wolves",             "", "" } ),
		new AchievementDescription( new List<string>{ "The_Head_Of_Akira_Kinsai",    "30",  "The Dragon's Head",             "", "" } ),
		new AchievementDescription( new List<string>{ "A_New_Shogunate",             "50",  "A New Shogun",                  "", "" } ),
		new AchievementDescription( new List<string>{ "Uniter_Of_Japan",             "10",  "Revered Sensei",                "", "" } ),
		new AchievementDescription( new List<string>{ "Stubborn_Pursuer_Of_Victory", "100", "Perfect Strategy",              "", "" } ),
		new AchievementDescription( new List<string>{ "Against_All_Odds",            "10",  "Legendary Sensei",              "", "" } ),
		new AchievementDescription( new List<string>{ "Carve_A_Path",                "10",  "Carve a Path",                  "", "" } ),
		new AchievementDescription( new List<string>{ "Forged_In_The_Hottest_Flame", "30",  "Forged",                        "", "" } ),
		new AchievementDescription( new List<string>{ "Zen_Like_Dedication",         "20",  "Sharpened",                     "", "" } ),
		new AchievementDescription( new List<string>{ "Head_Hunter",                 "10",  "Head Hunter",                   "", "" } ),
		new AchievementDescription( new List<string>{ "Spreading_Like_Wildfire",     "10",  "Friendly Heads",                "", "" } ),
		new AchievementDescription( new List<string>{ "Living_For_Battle",           "10",  "Living for Battle",             "", "" } ),
		new AchievementDescription( new List<string>{ "Agent_Of_The_Stealthy_Blade", "20",  "Shinobi",                       "", "" } ),
		new AchievementDescription( new List<string>{ "Legendary_Sohei",             "20",  "Wise Sohei",                    "", "" } ),
		new AchievementDescription( new List<string>{ "Exceptional_Warriors",        "10",  "Diehard Warriors",              "", "" } ),
		new AchievementDescription( new List<string>{ "Enter_The_Tiger_Cave",        "10",  "Geijin Tactics",                "", "" } ),
		new AchievementDescription( new List<string>{ "Cannon_Ball",                 "20",  "Fall of the Samurai",           "", "" } ),
		new AchievementDescription( new List<string>{ "Narrow_Escape",               "20",  "Narrow Escape",                 "", "" } ),
		new AchievementDescription( new List<string>{ "Ji_Samurai",                  "10",  "Ji Samurai",                    "", "" } ),
		new AchievementDescription( new List<string>{ "Shugodai",                    "20",  "Shugodai",                      "", "" } ),
		new AchievementDescription( new List<string>{ "Shugo_Daimyo",                "50",  "Shugo Daimyo",                  "", "" } ),
		new AchievementDescription( new List<string>{ "Great_Shogun",                "100", "Great Shogun",                  "", "" } ),
		new AchievementDescription( new List<string>{ "Honorable_Leader",            "100", "Honorable Leader",              "", "" } )
	};

}
