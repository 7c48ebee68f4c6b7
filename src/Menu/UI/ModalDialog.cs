using UnityEngine;

namespace UIDialogs
{
	/// <summary>
	/// A dialog showing a text (or a text field to type in) over a background, with an accept button and, when there is
	/// something to call on dismissal, a reject button.
	/// </summary>
	public class ModalDialog
	{
		private const float LabelDepth = 9.0f;
		private const float ButtonDepth = 8.0f;
		private const float ButtonMargin = 10.0f;
		private const float SmallButtonsFactor = 0.75f;
		private const int MaxInputLength = 140;

		protected UILabel m_label;
		protected UIButton m_buttonAccept;
		protected UIButton m_buttonReject;

		private readonly DialogResponse m_onDismissed;
		private readonly DialogResponse m_onAccepted;
		private string m_inputText;

		public ModalDialog( Vector2 position, Vector2 size, string text, ManagedTextureID background,
			ManagedTextureID accept, ManagedTextureID reject, DialogResponse onDismissed, DialogResponse onAccepted,
			bool smallButtons, bool isInputField )
		{
			UIManager uiManager = LevelBase.TheLevelBase.UIManager;

			m_onDismissed = onDismissed;
			m_onAccepted = onAccepted;
			IsInputDialog = isInputField;

			m_label = new UILabel( position.x, position.y, LabelDepth, background, uiManager ) {
				Origin = OriginType.TopLeft,
				HandlesInputEvents = true,
				Enabled = true
			};
			m_label.SetSize( size );
			m_label.MaximizeTextRectangle();
			Text = text;

			m_buttonAccept = new UIButton( 0.0f, 0.0f, ButtonDepth, accept, uiManager ) { Origin = OriginType.TopLeft, Enabled = true };
			m_buttonAccept.OnClicked += OnAcceptClicked;
			if( smallButtons )
			{
				m_buttonAccept.SetNewSize( SmallButtonsFactor );
			}

			if( onDismissed != null )
			{
				m_buttonReject = new UIButton( 0.0f, 0.0f, ButtonDepth, reject, uiManager ) { Origin = OriginType.TopLeft, Enabled = true };
				m_buttonReject.OnClicked += OnRejectClicked;
				if( smallButtons )
				{
					m_buttonReject.SetNewSize( SmallButtonsFactor );
				}
			}

			PositionButtons();
		}

		/// <summary>
		/// True if the dialog asks for a text to be typed in.
		/// </summary>
		public bool IsInputDialog { get; private set; }

		/// <summary>
		/// The text shown, or the text typed in for an input dialog.
		/// </summary>
		public string Text
		{
			get
			{
				return IsInputDialog ? m_inputText : m_label.Text;
			}
			set
			{
				if( IsInputDialog )
				{
					m_inputText = value;
				}
				else
				{
					m_label.Text = value;
				}
			}
		}

		/// <summary>
		/// Places the buttons along the bottom of the dialog: accept on the right, reject on the left, or accept
		/// in the middle when it is alone.
		/// </summary>
		protected virtual void PositionButtons()
		{
			float buttonsY = m_label.Y + m_label.Height - m_buttonAccept.Height - ButtonMargin;
			if( m_buttonReject != null )
			{
				m_buttonAccept.Position = new Vector2( m_label.X + m_label.Width - m_buttonAccept.Width - ButtonMargin, buttonsY );
				m_buttonReject.Position = new Vector2( m_label.X + ButtonMargin, m_label.Y + m_label.Height - m_buttonReject.Height - ButtonMargin );
			}
			else
			{
				m_buttonAccept.Position = new Vector2( m_label.X + 0.5f * ( m_label.Width - m_buttonAccept.Width ), buttonsY );
			}
		}

		/// <summary>
		/// Draws the text field of an input dialog; it has to see every GUI event to take the typing.
		/// </summary>
		public void OnGUI( bool repaint )
		{
			if( IsInputDialog )
			{
				UIManager uiManager = LevelBase.TheLevelBase.UIManager;
				Rect textRect = m_label.TextRect;
				textRect.x += m_label.X;
				textRect.y += m_label.Y;
				m_label.ToLeftTop( ref textRect, m_label.Origin );
				textRect.x += uiManager.UIWindowRect.x;
				textRect.y += uiManager.UIWindowRect.y;

				GUI.skin = UISkins.NormalSkin.Skin;
				m_inputText = GUI.TextField( textRect.Scale( uiManager.UIScale ), m_inputText ?? string.Empty, MaxInputLength );
			}
		}

		/// <summary>
		/// Answers the dialog as its reject button does (or as its accept button when it has no reject button).
		/// </summary>
		public void Dismiss()
		{
			if( m_onDismissed != null )
			{
				m_onDismissed();
			}
			else if( m_onAccepted != null )
			{
				m_onAccepted();
			}
			else
			{
				Destroy();
			}
		}

		public void Destroy()
		{
			m_label.Destroy();
			m_buttonAccept.Destroy();
			if( m_buttonReject != null )
			{
				m_buttonReject.Destroy();
			}
		}

		private void OnAcceptClicked( UIElement element, Vector2 position )
		{
			if( m_onAccepted != null )
			{
				m_onAccepted();
			}
			else
			{
				Destroy();
			}
		}

		private void OnRejectClicked( UIElement element, Vector2 position )
		{
			m_onDismissed();
		}
	}
}
