/*
 * Shows one modal information dialog at a time through a lazily created DialogDisplay singleton.
 * OpenDialog destroys any dialog already open and stores the caller's accept and dismiss
 * callbacks. It then builds the dialog class matching the InformationDialogType, with the private
 * OnAccepted and OnDismissed as its responses, and places an unrendered full-screen UILabel behind
 * it. When the dialog responds, CloseDialog tears down both objects before the stored callback
 * runs. OpenInputDialog adds text delivery: CloseDialog copies the input dialog's text into a
 * static field, and the string callbacks receive it.
 */
using UnityEngine;

namespace UIDialogs
{
	public class DialogDisplay
	{
		private DialogDisplay()
		{
		}

		/// <summary>
		/// Creates the single instance on the first call; later calls return the same object.
		/// </summary>
		public static DialogDisplay Instance()
		{
			if( ms_self == null )
			{
				ms_self = new DialogDisplay();
			}
			return ms_self;
		}

		/// <summary>
		/// Bridges the no-argument DialogResponse used by OpenDialog to the string callback,
		/// passing the text that CloseDialog saved.
		/// </summary>
		void OnDismissedForInput()
		{
			if( m_onInputDismissed != null )
			{
				m_onInputDismissed( ms_inputDialogText );
			}
		}

		void OnAcceptedForInput()
		{
			if( m_onInputAccepted != null )
			{
				m_onInputAccepted( ms_inputDialogText );
			}
		}

		public void OnGUI( bool repaint )
		{
			// The background is drawn only on repaint passes; the dialog receives every pass along
			// with the flag.
			if( repaint && ( m_background != null ) )
			{
				m_background.DrawNow();
			}

			if( m_activeDialog != null )
			{
				m_activeDialog.OnGUI( repaint );
			}
		}

		private void CloseDialog()
		{
			if( m_activeDialog != null )
			{
				if( m_activeDialog.IsInputDialog )
				{
					// The text must be copied before Destroy, because OnAccepted and OnDismissed
					// call CloseDialog before the stored callback that reads ms_inputDialogText.
					ms_inputDialogText = m_activeDialog.Text;
				}
				m_activeDialog.Destroy();
				m_activeDialog = null;
			}

			if( m_background != null )
			{
				m_background.Destroy();
				m_background = null;
			}
		}

		public void OpenInputDialog(InformationDialogType dialogType, DialogInputResponse onInputDismissed, DialogInputResponse onInputAccepted, string additionalInfo)
		{
			m_onInputDismissed = onInputDismissed;
			m_onInputAccepted = onInputAccepted;
			// OnDismissedForInput and OnAcceptedForInput become the stored DialogResponse
			// callbacks, so closing the dialog reaches the string callbacks.
			OpenDialog(dialogType, OnDismissedForInput, OnAcceptedForInput, additionalInfo);
		}

		public bool DialogActive()
		{
			return m_activeDialog != null;
		}

		public void DismissDialog()
		{
			if( m_activeDialog != null )
			{
				// Takes the same path as the dialog's own dismiss: close, then run the stored
				// dismiss callback.
				OnDismissed();
			}
		}

		public InformationDialog OpenDialog( InformationDialogType dialogType, DialogResponse onDismissed, DialogResponse onAccepted, string additionalInfo )
		{
			// If we have a prior dialog, kill it
			if( m_activeDialog != null )
			{
				// The replaced dialog is destroyed without running its callbacks or saving its
				// input text, and its callbacks are overwritten below.
				m_activeDialog.Destroy();
				m_activeDialog = null;
			}

			m_onAccepted = onAccepted;
			m_onDismissed = onDismissed;

			switch( dialogType )
			{
				case InformationDialogType.CantAccessStore:
					// Information-only dialogs receive OnAccepted alone and pass null for the
					// dismiss response.
					m_activeDialog = new CantAccessStoreInformationDialog( OnAccepted, additionalInfo );
					break;
				case InformationDialogType.CantMakePayments:
					m_activeDialog = new CantMakePaymentsInformationDialog( OnAccepted, additionalInfo );
					break;
				case InformationDialogType.TransactionCompleted:
					m_activeDialog = new TransactionCompletedInformationDialog( OnAccepted, additionalInfo );
					break;
				case InformationDialogType.TransactionFailed:
					m_activeDialog = new TransactionFailedInformationDialog( OnAccepted, additionalInfo );
					break;
				case InformationDialogType.FakeTransactionOption:
					// Look up the product
					foreach (InGameProduct i in InGamePurchasingInterface.Products)
					{
						if (i.ID == additionalInfo)
						{
							m_activeDialog = new FakeTransactionChoiceDialog(OnDismissed, OnAccepted, i);
							break;
						}
					}
					break;

				case InformationDialogType.SocialNetworkingError:
					m_activeDialog = new SocialNetworkingErrorDialog( OnAccepted, additionalInfo );
					break;

				case InformationDialogType.SocialNetworkingInput:
					m_activeDialog = new SocialNetworkingInputDialog( OnDismissed, OnAccepted, additionalInfo );
					break;

				case InformationDialogType.ConfirmApplicationQuit:
					m_activeDialog = new ConfirmApplicationExitDialog( OnDismissed, OnAccepted, additionalInfo );
					break;

				case InformationDialogType.ConfirmDisplaySettings:
					m_activeDialog = new ConfirmDisplaySettingsDialog( OnDismissed, OnAccepted, additionalInfo );
					break;

				default:
					// Unhandled types leave m_activeDialog null, so no background is made and null
					// is returned.
					Debug.LogWarning( "dialogType: " + dialogType + " not being handled in OpenDialog" );
					break;
			}

			// The old background is removed even when no new dialog was built.
			if( m_background != null )
			{
				m_background.Destroy();
				m_background = null;
			}

			if( m_activeDialog != null )
			{
				UIManager uiManager = LevelBase.TheLevelBase.UIManager;
				// Outside mobile run mode the background uses screen pixels for position and scale
				// and covers Screen.width by Screen.height; on mobile it covers the UI manager's
				// width and height.
				bool screenSpace = LevelBase.RunMode != RunMode.Mobile;

				// Placed at depth 10 and not rendered, but set to handle input events while the
				// dialog is up.
				m_background = new UILabel( 0.0f, 0.0f, 10.0f, ManagedTextureID.Unselectable_shared, uiManager ) {

					Origin = OriginType.TopLeft,
					HandlesInputEvents = true,
					Enabled = true, Render = false,
					ScreenPositioningX = screenSpace,
					ScreenPositioningY = screenSpace,
					ScreenScalingX = screenSpace,
					ScreenScalingY = screenSpace
				};

				m_background.SetSize(
					screenSpace ? Screen.width : uiManager.UIWidth,
					screenSpace ? Screen.height : uiManager.UIHeight
				);
			}

			return m_activeDialog;
		}

		void OnAccepted()
		{
			// Closing first means a callback can open a new dialog without it being torn down
			// afterwards.
			CloseDialog();

			if( m_onAccepted != null )
			{
				m_onAccepted();
			}
		}

		void OnDismissed()
		{
			CloseDialog();

			if( m_onDismissed != null )
			{
				m_onDismissed();
			}
		}

		private DialogInputResponse m_onInputDismissed;
		private DialogInputResponse m_onInputAccepted;
		/// <summary>
		/// Static, so it keeps the last input dialog's text after that dialog is destroyed.
		/// </summary>
		private static string ms_inputDialogText;
		private static DialogDisplay ms_self;
		private UILabel m_background;
		private InformationDialog m_activeDialog;
		private DialogResponse m_onDismissed;
		private DialogResponse m_onAccepted;
	}

	public class InformationDialog : ModalDialog
	{
		/// <summary>
		/// ModalDialog gets a quarter of the UI width and height as its first vector and half as
		/// its second; a 1024 by 768 UI gives (256, 192) and (512, 384).
		/// </summary>
		protected InformationDialog( DialogResponse onDismissed, DialogResponse onAccepted, string text, bool isInputField, bool smallButtons )
			: base(
				new Vector2( LevelBase.TheLevelBase.UIManager.UIWidth >> 2, LevelBase.TheLevelBase.UIManager.UIHeight >> 2 ),
				new Vector2( LevelBase.TheLevelBase.UIManager.UIWidth >> 1, LevelBase.TheLevelBase.UIManager.UIHeight >> 1 ),
				text, ManagedTextureID.levelmenu_resumeBackground,
				ManagedTextureID.mapAccept, ManagedTextureID.mapCancel,
				onDismissed, onAccepted,
				smallButtons, isInputField
			)
		{
		}
	}

	public class CantAccessStoreInformationDialog : InformationDialog
	{
		/// <summary>
		/// Shows the StoreAccessFailed string, three newlines, then additionalInfo, with only an
		/// accept callback.
		/// </summary>
		public CantAccessStoreInformationDialog( DialogResponse onAccept, string additionalInfo )
			: base( null, onAccept, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.StoreAccessFailed) + "\n\n\n" + additionalInfo, false, true )
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			// Text starts 10 in and 40 down, is 20 narrower than the label, and stops where the
			// accept button begins. With label Y 192, height 384 and accept Y 500, the overlap is
			// 576 - 500 = 76, so the height is 384 - 40 - 76 = 268. The dialogs below repeat this
			// layout.
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class CantMakePaymentsInformationDialog : InformationDialog
	{
		/// <summary>
		/// Same layout as the store dialog, using the NotEnoughExperience string followed by
		/// additionalInfo.
		/// </summary>
		public CantMakePaymentsInformationDialog( DialogResponse onAccept, string additionalInfo )
			: base( null, onAccept, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.NotEnoughExperience) + "\n\n\n" + additionalInfo, false, true )
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class TransactionFailedInformationDialog : InformationDialog
	{
		/// <summary>
		/// StoreTransactionFailed text plus additionalInfo, with an accept callback only.
		/// </summary>
		public TransactionFailedInformationDialog( DialogResponse onAccept, string additionalInfo )
			: base( null, onAccept, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString( LocalizedStringID.StoreTransactionFailed ) + "\n\n\n" + additionalInfo, false, true )
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class TransactionCompletedInformationDialog : InformationDialog
	{
		/// <summary>
		/// PurchaseSuccessful text plus additionalInfo, with an accept callback only.
		/// </summary>
		public TransactionCompletedInformationDialog( DialogResponse onAccept, string additionalInfo )
			: base( null, onAccept, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.PurchaseSuccessful) + "\n\n\n" + additionalInfo, false, true )
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class FakeTransactionChoiceDialog : InformationDialog
	{
		/// <summary>
		/// Wires both callbacks and formats the ConfirmTransaction string with the product's Name
		/// and Cost as arguments 0 and 1.
		/// </summary>
		public FakeTransactionChoiceDialog(DialogResponse onDismissed, DialogResponse onAccepted, InGameProduct product)
			: base(
				onDismissed,
				onAccepted,
				string.Format(LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.ConfirmTransaction), product.Name, product.Cost),
				false, true
			)
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class SocialNetworkingErrorDialog : InformationDialog
	{
		/// <summary>
		/// Shows only the localized SocialNetworkingError string, with an accept callback.
		/// </summary>
		public SocialNetworkingErrorDialog( DialogResponse onAccept, string additionalInfo )
			: base( null, onAccept, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.SocialNetworkingError), false, true )
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class SocialNetworkingInputDialog : InformationDialog
	{
		/// <summary>
		/// The only dialog built as an input field; additionalInfo is passed as its text, and the
		/// label uses the twitterBox background.
		/// </summary>
		public SocialNetworkingInputDialog( DialogResponse onDismissed, DialogResponse onAccepted, string additionalInfo )
			: base( onDismissed, onAccepted, additionalInfo, true, true )
		{
			m_label.BackgroundTextureID = ManagedTextureID.twitterBox;
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}

	public class ConfirmApplicationExitDialog : InformationDialog
	{
		/// <summary>
		/// Passes false for small buttons, then lays out a full-width bar 95 high with HugeSkin
		/// text centred across the whole label, and sets each button's origin to a bottom corner at
		/// (0, 0).
		/// </summary>
		public ConfirmApplicationExitDialog( DialogResponse onDismissed, DialogResponse onAccepted, string additionalInfo )
			: base( onDismissed, onAccepted, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.QuitToMainMenu), false, false )
		{
			m_label.TextSkin = UISkins.HugeSkin;
			m_label.BackgroundTextureID = ManagedTextureID.MainMenuBottomBar;

			m_label.Position = new Vector2( 0.0f, 0.0f );
			m_label.Origin = OriginType.BottomLeft;
			m_label.TextAnchor = TextAnchor.MiddleCenter;
			m_label.SetSize( LevelBase.TheLevelBase.UIManager.UIWidth, 95.0f );
			m_label.TextRect = new Rect( 0.0f, 0.0f, m_label.Width, m_label.Height );

			m_buttonAccept.Origin = OriginType.BottomRight;
			m_buttonAccept.Position = new Vector2( 0.0f, 0.0f );
			m_buttonReject.Origin = OriginType.BottomLeft;
			m_buttonReject.Position = new Vector2( 0.0f, 0.0f );
		}
	}

	public class ConfirmDisplaySettingsDialog : InformationDialog
	{
		/// <summary>
		/// Standard layout with both callbacks for the PC_Resolution_Confirm prompt.
		/// </summary>
		public ConfirmDisplaySettingsDialog( DialogResponse onDismiss, DialogResponse onAccept, string additionalInfo )
			: base( onDismiss, onAccept, LevelBase.TheLevelBase.LanguageManager.GetLocalizedString(LocalizedStringID.PC_Resolution_Confirm), false, true )
		{
			Vector2 textMargin = new Vector2( 10.0f, 40.0f );
			m_label.TextRect = new Rect( textMargin.x, textMargin.y, m_label.Width - ( textMargin.x * 2.0f ), m_label.Height - textMargin.y - ( ( m_label.Y + m_label.Height ) - m_buttonAccept.Y ) );
		}
	}
}
