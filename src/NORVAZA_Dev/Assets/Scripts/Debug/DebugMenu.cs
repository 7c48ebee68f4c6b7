/*
 * Immediate-mode debug menu. Callers register named callbacks with AddOption. On each GUI pass,
 * OnGUI lays the options out as square buttons in registration order, left to right, wrapping to a
 * new row past the screen's width. It runs an option's callback on the pass where its button is
 * clicked.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugMenu
{
	public delegate void OptionCallback();

	private readonly List< NameCallbackPair > m_options = new List< NameCallbackPair >();
	private readonly GUISkin m_skin;

	public DebugMenu( GUISkin skin )
	{
		m_skin = skin;
	}

	public void AddOption( string name, OptionCallback callback )
	{
		m_options.Add( new NameCallbackPair() { Name = name, Callback = callback } );
	}

	public void OnGUI()
	{
		// Width and height both derive from UIScale, so buttons stay square; for example, a scale
		// of 2 gives 200 by 200 buttons with 40 padding.
		float buttonWidth	= 100.0f * LevelBase.TheLevelBase.UIManager.UIScale;
		float buttonHeight	= buttonWidth;
		float buttonPadding	= 20.0f * LevelBase.TheLevelBase.UIManager.UIScale;
		float buttonX		= buttonPadding * 0.5f * LevelBase.TheLevelBase.UIManager.UIScale;
		float buttonY		= 100.0f * LevelBase.TheLevelBase.UIManager.UIScale;
		
		
		GUI.skin = m_skin;
		
		foreach( NameCallbackPair option in m_options )
		{
			if( GUI.Button( new Rect( buttonX, buttonY, buttonWidth, buttonHeight ), option.Name ) )
			{
				option.Callback();
			}

			buttonX += buttonWidth + buttonPadding;

			if( buttonX > Screen.width )
			{
				buttonY += buttonHeight + buttonPadding;
				buttonX = buttonPadding / 2.0f;
			}
		}
	}

	private struct NameCallbackPair
	{
		public string Name;
		public OptionCallback Callback;
	}
}
