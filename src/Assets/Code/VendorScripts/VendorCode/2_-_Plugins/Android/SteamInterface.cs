/*
 * Connects the game to Steam through a native plugin and the Steam microtransaction web API.
 * Static methods pass leaderboard, achievement and login calls to the plugin once Initialise has
 * succeeded, and native callbacks are routed to the UnityMessageInterface component. Purchases run
 * as a state machine held in static fields. BuyProduct records the product; Update then advances
 * the state each frame by fetching user info, starting the transaction and finalising it after
 * Steam's authorisation callback. WaitForRequest parses each XML reply and moves the state on, so
 * this component must keep running across scene loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class SteamInterface : MonoBehaviour
{
	/// <summary>
	/// Steps of one purchase. Update acts only on PurchaseRequested, InitialiseTransaction and
	/// FinaliseTransaction; the other values mark a request in flight or finished.
	/// </summary>
	private enum ProductPurchaseState : int
	{
		Invalid,
		PurchaseRequested,
		UserInfoRequested,
		InitialiseTransaction,
		TransactionInitialised,
		FinaliseTransaction,
		TransactionFinalised,
	};
		
	/// <summary>
	/// Steamworks call that returns true when the game was not launched through Steam and Steam
	/// will relaunch it, in which case the caller should quit.
	/// </summary>
	[DllImport( "steam_api", EntryPoint = "SteamAPI_RestartAppIfNecessary" )]
	static extern bool SteamAPI_RestartAppIfNecessary(uint appID);
	
	private const string SteamBattlesWebKey = "YOUR_STEAM_WEB_API_KEY";
	private const uint SteamBattlesAppID = 0;
	private const string SteamHighScoreLeaderboard = "Highscore";
	private const string SteamMicroTxn = "https://api.steampowered.com/ISteamMicroTxn/";
		
	[DllImport("SteamworksPlugin", EntryPoint="PluginInitialiseSteam")]
	private static extern bool PluginInitialiseSteam();	
	
	private delegate void UnityMessageCallbackDelegate(string message);
	
	[DllImport("SteamworksPlugin", EntryPoint="SetPlayerAuthenticatedCallback")]
	static extern void SetPlayerAuthenticatedCallback(UnityMessageCallbackDelegate callbackFunction);
	
	[DllImport("SteamworksPlugin", EntryPoint="SetLeaderboardEntryRetrievedCallback")]
	static extern void SetLeaderboardEntryRetrievedCallback(UnityMessageCallbackDelegate callbackFunction);	
	
	[DllImport("SteamworksPlugin", EntryPoint="SetAchievementUpdateSuccessCallback")]
	static extern void SetAchievementUpdateSuccessCallback(UnityMessageCallbackDelegate callbackFunction);	
	
	private delegate void MicroTxnAuthorisedCallbackDelegate(uint appID, ulong orderID, bool authorised);
	
	[DllImport("SteamworksPlugin", EntryPoint="SetMicroTxnAuthorisedCallback")]
	static extern void SetMicroTxnAuthorisedCallback(MicroTxnAuthorisedCallbackDelegate callbackFunction);	
	
	private delegate void GameOverlayActivatedCallbackDelegate(bool active);	
	
	[DllImport("SteamworksPlugin", EntryPoint="SetGameOverlayActivatedCallback")]
	static extern void SetGameOverlayActivatedCallback(GameOverlayActivatedCallbackDelegate callbackFunction);
	
	[DllImport("SteamworksPlugin", EntryPoint="HasCalled")]
	private static extern bool HasCalled();
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginPostInitialise")]
	private static extern void PluginPostInitialise();
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginUserLoggedOn")]
	private static extern bool PluginUserLoggedOn();
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginAuthenticateLocalPlayer")]
	private static extern bool PluginAuthenticateLocalPlayer();
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginUploadScore")]
	private static extern void PluginUploadScore(int score);
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginUnlockAchievement")]
	private static extern void PluginUnlockAchievement(string achievementID);	
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginRetrieveLeaderboardEntry")]
	private static extern void PluginRetrieveLeaderboardEntry();		
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginFindLeaderboard")]
	private static extern void PluginFindLeaderboard(string leaderboardName);	
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginClearAchievements")]
	private static extern void PluginClearAchievements();
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginRunCallbacks")]
	private static extern void PluginRunCallbacks();	
	
	[DllImport("SteamworksPlugin", EntryPoint="PluginShutdown")]
	private static extern void PluginShutdown();
    	

    /// <summary>
    /// Order ID sent with InitTxn, as decimal text; both the authorisation callback and the
    /// FinalizeTxn reply must match it.
    /// </summary>
    private static string m_sentOrderID;
	private static InGameProduct m_productToBuy;
	private static ProductPurchaseState m_purchaseState;
	/// <summary>
	/// Null until the first GetUserInfo reply parses. CanMakePayments, GetUserCurrency and both
	/// transaction steps read its currency.
	/// </summary>
	private static GetUserInfoResponse m_userInfoResponse;
	private static InitTxnResponse m_initTxnResponse;
	private static FinaliseTxnResponse m_finaliseTxnResponse;
	
	/// <summary>
	/// Delegates handed to native code are kept in static fields so the garbage collector cannot
	/// reclaim them while the plugin may still call them.
	/// </summary>
	[MarshalAs(UnmanagedType.FunctionPtr)]
	static readonly UnityMessageCallbackDelegate m_playerAuthenticatedCallbackDelegate = PlayerAuthenticated;
	static readonly UnityMessageCallbackDelegate m_leaderboardEntryReceivedCallbackDelegate = LeaderboardDetailsReceived;
	static readonly UnityMessageCallbackDelegate m_achievementUpdateSuccessCallbackDelegate = AchievementUpdateSuccess;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	static readonly MicroTxnAuthorisedCallbackDelegate m_microTxnAuthrisedCallbackDelegate = MicroTransactionAuthorised;
	[MarshalAs(UnmanagedType.FunctionPtr)]
	static readonly GameOverlayActivatedCallbackDelegate m_gameOverlayActivatedCallbackDelegate = GameOverlayActivated;
	
	/// <summary>
	/// Set only when PluginInitialiseSteam succeeds and cleared on quit; most plugin calls are
	/// skipped while it is false.
	/// </summary>
	private static bool	m_steamInitialised = false;


	/// <summary>
	/// Runs inside PluginRunCallbacks during Update. A declined authorisation reports a
	/// cancellation. An approval counts only when the app ID, and the order ID compared as decimal
	/// text, match what InitialiseTransactionWithSteam sent; Update then finalises on its next
	/// frame.
	/// </summary>
	static void MicroTransactionAuthorised(uint appID, ulong orderID, bool authorised)
	{
		UnityMessageInterface uni = GetUnityMessageInterface();
		if (uni != null)
		{
			if (authorised == false)
			{
				uni.TransactionCancelled("Cancelled");
			}
			else
			{
				if ((appID == SteamBattlesAppID) && (orderID.ToString() == m_sentOrderID))
				{
					m_purchaseState = ProductPurchaseState.FinaliseTransaction;
				}
				else
				{
					uni.TransactionFailed("Mismatching Order");
				}
			}
		}
	}
	
	/// <summary>
	/// Pauses the level while the Steam overlay is shown and unpauses it when the overlay closes,
	/// unless the level refuses the change.
	/// </summary>
	static void GameOverlayActivated(bool active)
    {
        if (Level.TheLevel && Level.TheLevel.CanChangePausedStatus(active))
        {
			Level.TheLevel.ChangePauseStatus(active);
		}
	}
	
   	/// <summary>
   	/// The three string callbacks pass the plugin's text on unchanged and drop it when no
   	/// UnityMessageInterface is found.
   	/// </summary>
   	static void PlayerAuthenticated(string player)
	{
		UnityMessageInterface uni = GetUnityMessageInterface();
		if (uni != null)
		{
			uni.PlayerAuthenticated(player);
		}		
	}
	
   	static void LeaderboardDetailsReceived(string scoreString)
	{
		UnityMessageInterface uni = GetUnityMessageInterface();
		if (uni != null)
		{
			uni.LeaderboardDetailsReceived(scoreString);
		}		
	}
	
   	static void AchievementUpdateSuccess(string result)
	{
		UnityMessageInterface uni = GetUnityMessageInterface();
		if (uni != null)
		{
			uni.AchievementUpdateSuccess(result);
		}
	}

    public static bool RestartAppIfNecessary()
	{
		if (SteamAPI_RestartAppIfNecessary(SteamBattlesAppID))
		{
			return true;
		}
		
		return false;	
	}
	
	public static void Initialise()
	{
		// Repeat calls do nothing after a success; a failed start leaves the flag false, so a
		// later call tries again.
		if (!m_steamInitialised)
		{
			m_purchaseState = ProductPurchaseState.Invalid;
			m_steamInitialised = PluginInitialiseSteam();
			if (m_steamInitialised)
			{
				PluginPostInitialise();
				
				SetPlayerAuthenticatedCallback(m_playerAuthenticatedCallbackDelegate);
				SetLeaderboardEntryRetrievedCallback(m_leaderboardEntryReceivedCallbackDelegate);
				SetAchievementUpdateSuccessCallback(m_achievementUpdateSuccessCallbackDelegate);
				SetMicroTxnAuthorisedCallback(m_microTxnAuthrisedCallbackDelegate);
				
				// Starts the lookup of the board named by SteamHighScoreLeaderboard; later uploads
				// and retrievals go through the plugin without naming a board.
				PluginFindLeaderboard(SteamHighScoreLeaderboard);
				
				SetGameOverlayActivatedCallback(m_gameOverlayActivatedCallbackDelegate);
			}
		}
	}
	
	public static bool AuthenticateLocalPlayer()
	{
		if (m_steamInitialised)
		{
			return PluginAuthenticateLocalPlayer();
		}

		return false;	
	}

	public static void UpdateLeaderboardScore(string leaderboardName, long score)
	{
		if (m_steamInitialised)
		{
			// The plugin takes an int, so the long score is narrowed and values beyond the int
			// range keep only their low 32 bits.
			PluginUploadScore((int)score);
		}		
	}
	
	public static void UpdateAchievementProgress(ApplicationProfile.AchievementID achievementID, float percentage)
	{
		if (m_steamInitialised)
		{
			// Achievements are all-or-nothing here: 99.5 is ignored, and 100 or more unlocks the
			// achievement named by the enum member's text.
			if (percentage >= 100.0f)
			{
				PluginUnlockAchievement(achievementID.ToString());
			}
		}
	}
	
	public static void RetrieveLeaderboardDetails()
	{
		if (m_steamInitialised)
		{
			PluginRetrieveLeaderboardEntry();
		}
	}
		
	public static void RetrieveAchievementsDetails()
	{
	}
	
	public static void OpenDashboard()
	{	
		// steam does not have a dashboard	
	}
	
	public static bool NetworkAvailable()
	{
		return m_steamInitialised;
	}
	
	public static bool CanMakePayments()
	{
		// True only once Steam is up, the user is logged on and a GetUserInfo reply with params
		// has been parsed; Update requests that reply by itself after start-up.
		if (m_steamInitialised && PluginUserLoggedOn() && (m_userInfoResponse != null) && (m_userInfoResponse.UserInfoParams != null))
		{
			return true;
		}	
		
		return false;
	}
	
	public static string GetUserCurrency()
	{
		if ((m_userInfoResponse != null) && (m_userInfoResponse.UserInfoParams != null))
		{
			return m_userInfoResponse.UserInfoParams.Currency;
		}
		
		// Default used until the user-info reply arrives.
		return "USD";
	}
		
	public static void BuyProduct(string productsString)
	{		
        if(InGamePurchasingInterface.Products != null)
        {
            // Linear search by ID that buys the first match; an unknown ID or a null product list
            // does nothing.
            foreach (InGameProduct product in InGamePurchasingInterface.Products)
			{
				if (product.ID == productsString)
				{
					BuyProduct(product);
					break;
				}
			}
		}
	}
	
	public static void BuyProduct(InGameProduct product)
	{
		// Only records the request, and Update performs the web steps on later frames. A call
		// during a purchase replaces the product and restarts from PurchaseRequested.
		m_productToBuy = product;
		m_purchaseState = ProductPurchaseState.PurchaseRequested;	
	}

	public static void ClearAchievements()
	{
		if (m_steamInitialised)
		{
			PluginClearAchievements();
		}
	}
	
	private void Awake()
	{
		// Make sure that the plugin always exists...wherever we go
		DontDestroyOnLoad(this);
	}
	
	void Update()
	{				
		if (m_steamInitialised == false)
		{
			return;
		}

		// Fetches user info at start-up so CanMakePayments can become true. Because
		// GetUserInfoFromSteam sets UserInfoRequested, a pending PurchaseRequested is not sent
		// twice in one frame.
		if ((m_userInfoResponse == null) && (m_purchaseState != ProductPurchaseState.UserInfoRequested))
		{
			GetUserInfoFromSteam();
		}
		
		// Plugin callbacks fire inside this call, including the authorisation callback that sets
		// FinaliseTransaction.
		PluginRunCallbacks();
		
		// Each handler moves the state forward before its request completes, so each state is
		// acted on only once.
		switch (m_purchaseState)
		{
			case ProductPurchaseState.PurchaseRequested:
				GetUserInfoFromSteam();
				break;	

			case ProductPurchaseState.InitialiseTransaction:
				InitialiseTransactionWithSteam();
				break;
				
			case ProductPurchaseState.FinaliseTransaction:
				FinaliseTransactionWithSteam();
				break;
		}
	}
	
	void OnApplicationQuit()
	{
		if (m_steamInitialised)
		{
			PluginShutdown();
			m_steamInitialised = false;
		}
	}
	
	private static UnityMessageInterface GetUnityMessageInterface()
	{
		// Returns null when the message object is absent or lacks the component; callers then skip
		// the notification.
		GameObject uni = LevelBase.UnityMessageInterfaceGameObject;		
		UnityMessageInterface ret = null;
		if (uni != null)
		{
			ret = uni.GetComponent<UnityMessageInterface>();
		}
		
		return ret;					
	}
	
	private void GetUserInfoFromSteam()
	{		
		// Without an active profile nothing is sent and the state is left unchanged, so a pending
		// purchase retries every frame.
		if (ProfileManager.ActivePlayerProfile != null)
		{		
			m_purchaseState = ProductPurchaseState.UserInfoRequested;
			string steamID = ProfileManager.ActivePlayerProfile.SocialGameNetworkAccount;
			string url = SteamMicroTxn + "GetUserInfo/V0001/?key=" + SteamBattlesWebKey + "&steamid="+steamID+"&appid="+SteamBattlesAppID+"&format=xml";
			WWW www = new WWW(url);
			StartCoroutine(WaitForRequest(www));
		}
	}
	
	private void InitialiseTransactionWithSteam()
	{	
		// The state moves first so Update cannot start a second InitTxn while this one is pending;
		// WaitForRequest also picks its parser from this state.
		m_purchaseState = ProductPurchaseState.TransactionInitialised;

		string url = SteamMicroTxn + "InitTxn/V0001/?key=" + SteamBattlesWebKey;				
        WWWForm postHeader = new WWWForm();       
		
		// The order ID comes from the ticks elapsed since a fixed reference time. The Steam ID is
		// shifted left 56 bits and OR-ed in, so only its lowest 8 bits reach the top byte. The
		// result is reduced to a 32-bit hash and written as decimal text, which may be negative.
		DateTime dt1970 = new DateTime(2001,1,1);
		DateTime current = DateTime.Now;
		TimeSpan span = current - dt1970;		
		long ticks = span.Ticks;
		
		// SocialGameNetworkAccount must be numeric text, or Convert.ToInt64 throws.
		long steamID = System.Convert.ToInt64(ProfileManager.ActivePlayerProfile.SocialGameNetworkAccount);
		long longShifted = steamID << 56;
		ticks |= longShifted;
		
		m_sentOrderID = ticks.GetHashCode().ToString();

		postHeader.AddField("orderid", m_sentOrderID);
		postHeader.AddField("steamid", ProfileManager.ActivePlayerProfile.SocialGameNetworkAccount);
		postHeader.AddField("appid", SteamBattlesAppID.ToString());
		postHeader.AddField("itemcount", "1");
		postHeader.AddField("language", "EN");
		// Currency and amount both come from the user-info reply, so this step needs
		// m_userInfoResponse with params, and m_productToBuy, to be set.
		postHeader.AddField("currency", m_userInfoResponse.UserInfoParams.Currency);
		// The item ID sent is the hash of the product ID string, written as decimal text.
		postHeader.AddField("itemid[0]", m_productToBuy.ID.GetHashCode().ToString());
		
		postHeader.AddField("qty[0]", "1");
		postHeader.AddField("amount[0]", GetCostOfProduct());
		postHeader.AddField("description[0]", m_productToBuy.Desc);
		postHeader.AddField("category[0]", "exp");
		postHeader.AddField("format", "xml");
		
        WWW secureREST = new WWW(url, postHeader); 		
		StartCoroutine(WaitForRequest(secureREST));
	}
	
	/// <summary>
	/// Strips the currency prefix and the decimal point from the price for the user's currency:
	/// "GBP 0.99" becomes "0.99" and then "099". Any currency other than GBP, EUR or RUB uses the
	/// USD price.
	/// </summary>
	private string GetCostOfProduct()
	{
		string ret = null;
		
		if (m_userInfoResponse.UserInfoParams.Currency == "GBP")
		{
			ret = m_productToBuy.CostGBP.Replace("GBP ", string.Empty);
			ret = ret.Replace(".", string.Empty);
			return ret;
		}

		if (m_userInfoResponse.UserInfoParams.Currency == "EUR")
		{
			ret = m_productToBuy.CostEUR.Replace("EUR ", string.Empty);
			ret = ret.Replace(".", string.Empty);	
			return ret;
		}	
		
		if (m_userInfoResponse.UserInfoParams.Currency == "RUB")
		{
			ret = m_productToBuy.CostRUB.Replace("RUB ", string.Empty);
			ret = ret.Replace(".", string.Empty);	
			return ret;
		}			
		
		ret = m_productToBuy.CostUSD.Replace("USD ", string.Empty);
		ret = ret.Replace(".", string.Empty);	
		return ret;
	}
	
	private void FinaliseTransactionWithSteam()
	{	
		// The state moves first so Update does not finalise twice, and the reply is parsed as
		// FinaliseTxnResponse.
		m_purchaseState = ProductPurchaseState.TransactionFinalised;
		
		string url = SteamMicroTxn + "FinalizeTxn/V0001/?key=" + SteamBattlesWebKey;
				
        WWWForm postHeader = new WWWForm();       

		postHeader.AddField("orderid", m_sentOrderID);
		postHeader.AddField("appid", SteamBattlesAppID.ToString());
		postHeader.AddField("format", "xml");
		
        WWW secureREST = new WWW(url, postHeader); 		
		StartCoroutine(WaitForRequest(secureREST));
	}

	private static XmlReader CreateXmlReader(TextReader textReader)
	{
		// DTDs are prohibited and no resolver is set. A reply carrying a DTD throws, which
		// WaitForRequest's catch reports, and no external resources are loaded.
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.ProhibitDtd = true;
		settings.XmlResolver = null;
		return XmlReader.Create(textReader, settings);
	}

    /// <summary>
    /// Yields until the request finishes, then picks the parser by the purchase state at that
    /// moment, so each request must set its state before it starts.
    /// </summary>
    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
		
		UnityMessageInterface uni = GetUnityMessageInterface();
		// With no message interface the reply is dropped without parsing and the state does not
		// advance.
		if (uni != null)
		{
			// check for errors
			if (www.error == null)
			{
				try
				{
					if (m_purchaseState == ProductPurchaseState.UserInfoRequested)
					{
						XmlSerializer serializer = new XmlSerializer(typeof(GetUserInfoResponse));
						using (TextReader textReader = new StringReader(www.text))
						{
							m_userInfoResponse = (GetUserInfoResponse)serializer.Deserialize(CreateXmlReader(textReader));
							// Moves to InitialiseTransaction only when a product is waiting; the
							// start-up fetch ends at Invalid.
							m_purchaseState = (m_productToBuy != null) ? ProductPurchaseState.InitialiseTransaction : ProductPurchaseState.Invalid;						
						}							
					}
					else if (m_purchaseState == ProductPurchaseState.TransactionInitialised)
					{
						XmlSerializer serializer = new XmlSerializer(typeof(InitTxnResponse));
						using (TextReader textReader = new StringReader(www.text))
						{
							m_initTxnResponse = (InitTxnResponse)serializer.Deserialize(CreateXmlReader(textReader));
							
							// On success nothing more happens here; the purchase waits for Steam's
							// authorisation callback in MicroTransactionAuthorised.
							if (m_initTxnResponse.Result == "Failure")
							{
								uni.TransactionFailed(m_initTxnResponse.Error.ErrorDescription);
							}							
						}							
					}
					else if (m_purchaseState == ProductPurchaseState.TransactionFinalised)
					{
						XmlSerializer serializer = new XmlSerializer(typeof(FinaliseTxnResponse));
						using (TextReader textReader = new StringReader(www.text))
						{
							m_finaliseTxnResponse = (FinaliseTxnResponse)serializer.Deserialize(CreateXmlReader(textReader));
							
							if (m_finaliseTxnResponse.Result == "Failure")
							{
								uni.TransactionFailed(m_finaliseTxnResponse.Error.ErrorDescription);
							}
							else if ((m_finaliseTxnResponse.FinaliseTxnParams.OrderID != m_sentOrderID) || (m_finaliseTxnResponse.FinaliseTxnParams.TransactionID != m_initTxnResponse.InitTxnParams.TransactionID))
							{
								uni.TransactionFailed("Mismatching Order");
							}
							else
							{
								uni.TransactionComplete(m_productToBuy.ID);																
							}										
						}							
					}					
				}
				catch (Exception e)
				{
					uni.ProductRequestError(www.text);
				}
			}
			else
			{
				uni.ProductRequestError(www.error);
			}
		}
    }
}
