/*
 * Collects platform callbacks as typed messages in a static queue and hands them out one at a time
 * to the social, purchasing, metrics and level handlers. The public methods only add messages to
 * the queue, with two of them also setting flags at once. ProcessMessages takes at most one
 * message per call and dispatches it by type. The constructor adds a set of asynchronous
 * interfaces to a static list, and RemoveAsynchronousCallbacks then tells each of them to drop its
 * callbacks.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using UnityEngine;
#endregion

/// <summary>
/// Queues incoming platform messages and dispatches them one at a time to the matching interfaces.
/// </summary>
public class UnityMessageInterface : MonoBehaviour
{
	#region Private classes

	enum MessageType
	{
		PlayerAuthenticated,
		AchievementUpdateSuccess,
		AchievementUpdateFail,
		AchievementDescriptionsRecieved,

		LeaderboardScoreUpdateFail,
		LeaderboardScoreReceived,
		
		ProductRequestError,
		ProductsRecieved,
		TransactionComplete,
		TransactionCancelled,
		TransactionFailed,
		TransactionRemoved,
		RecordTransaction,
		
		ApplicationMessage,

		XAPKDownloader
	}

	/// <summary>
	/// Pairs a message kind with the raw string the platform passed in; both are fixed at
	/// construction.
	/// </summary>
	class UnityMessage
	{

		public UnityMessage(MessageType type, String messageString)
		{
			Type = type;
			String = messageString;
		}

		public String String { get; private set; }

		public MessageType Type { get; private set; }
	}

	#endregion

	/// <summary>
	/// Static, so messages queued through any instance are shared and drained by whichever instance
	/// calls ProcessMessages.
	/// </summary>
	private static readonly List<UnityMessage> ms_messages = new List<UnityMessage>();
	private static readonly List<AsynchronousInterface> ms_asynchronousInterfaces = new List<AsynchronousInterface>();

	/// <summary>
	/// Each construction adds another full set of interfaces to the shared static list and logs a
	/// launch event.
	/// </summary>
	public UnityMessageInterface()
	{
		ms_asynchronousInterfaces.Add(new InGamePurchasingInterface());
		ms_asynchronousInterfaces.Add(new SocialGameNetworkInterface());
		ms_asynchronousInterfaces.Add(new GameMetricsInterface());
		ms_asynchronousInterfaces.Add(new FaceBookInterface());
		ms_asynchronousInterfaces.Add(new TwitterInterface());

		GameMetricsInterface.LogEvent("Game Launched");
	}

	/// <summary>
	/// Set when the descriptions arrive rather than when they are processed, so it can be true
	/// while the message is still queued.
	/// </summary>
	public static bool AchievementDetailsRecieved { get; private set; }

	public static bool AppStoreProductsRecieved { get; set; }

	public static void RemoveAsynchronousCallbacks()
	{
		foreach (var asyncInterface in ms_asynchronousInterfaces)
		{
			asyncInterface.RemoveCallbacks();
		}
	}

	/// <summary>
	/// Takes messages first in, first out; the first entry is removed by reference, and an empty
	/// queue returns null.
	/// </summary>
	private static UnityMessage NextMessage()
	{
		if (ms_messages.Count > 0)
		{
			var message = ms_messages[0];
			ms_messages.Remove(message);
			return message;
		}
		return null;
	}

	public void PlayerAuthenticated(String player)
	{
		ms_messages.Add(new UnityMessage(MessageType.PlayerAuthenticated, player));
	}

	public void AchievementUpdateSuccess(String result)
	{
		ms_messages.Add(new UnityMessage(MessageType.AchievementUpdateSuccess, result));
	}

	public void AchievementUpdateFail(String result)
	{
		ms_messages.Add(new UnityMessage(MessageType.AchievementUpdateFail, result));
	}

	public void AchievementDescriptionsRecieved(String achievementDescriptions)
	{
		AchievementDetailsRecieved = true;
		ms_messages.Add(new UnityMessage(MessageType.AchievementDescriptionsRecieved, achievementDescriptions));
	}

	/// <summary>
	/// Queued under LeaderboardScoreReceived, which is the type the dispatcher sends on to the
	/// score handler.
	/// </summary>
	public void LeaderboardDetailsReceived(String scoreString)
	{
		ms_messages.Add(new UnityMessage(MessageType.LeaderboardScoreReceived, scoreString));
	}

	public void ProductRequestError(String errorString)
	{
		ms_messages.Add(new UnityMessage(MessageType.ProductRequestError, errorString));
	}

	public void ProductsRecieved(String productsString)
	{
		AppStoreProductsRecieved = true;
		ms_messages.Add(new UnityMessage(MessageType.ProductsRecieved, productsString));
	}

	public void TransactionComplete(String productString)
	{
		ms_messages.Add(new UnityMessage(MessageType.TransactionComplete, productString));
	}

	public void TransactionCancelled(String errorString)
	{
		ms_messages.Add(new UnityMessage(MessageType.TransactionCancelled, errorString));
	}

	public void TransactionFailed(String errorString)
	{
		ms_messages.Add(new UnityMessage(MessageType.TransactionFailed, errorString));
	}

	public void TransactionRemoved(String productString)
	{
		ms_messages.Add(new UnityMessage(MessageType.TransactionRemoved, productString));
	}

	public void RecordTransaction(String transactionString)
	{
		ms_messages.Add(new UnityMessage(MessageType.RecordTransaction, transactionString));
	}

	public void ApplicationMessage(String message)
	{
		ms_messages.Add(new UnityMessage(MessageType.ApplicationMessage, message));
	}
	
	public void XAPKDownloader(string message)
	{
		ms_messages.Add(new UnityMessage(MessageType.XAPKDownloader, message));
	}

	/// <summary>
	/// Handles one message per call, so a backlog of n messages needs n calls; passing true drops
	/// most purchase messages, because they have already left the queue.
	/// </summary>
	public void ProcessMessages(bool forLevel)
	{
		var message = NextMessage();
		if (message != null)
		{
			// Process message
			switch (message.Type)
			{
				case MessageType.PlayerAuthenticated:
					SocialGameNetworkInterface.AccountAuthenticationStateChange(message.String);
					break;
				case MessageType.AchievementDescriptionsRecieved:
					SocialGameNetworkInterface.CacheAchivementDescriptions(message.String);
					break;
				case MessageType.AchievementUpdateSuccess:
					SocialGameNetworkInterface.AchievementUpdateSuccess(message.String);
					break;
				case MessageType.AchievementUpdateFail:
					SocialGameNetworkInterface.AchievementUpdateFail(message.String);
					break;
				case MessageType.LeaderboardScoreUpdateFail:
					SocialGameNetworkInterface.LeaderboardScoreUpdateFail(message.String);
					break;
				case MessageType.LeaderboardScoreReceived:
					SocialGameNetworkInterface.LeaderboardScoreReceived(message.String);
					break;
				case MessageType.XAPKDownloader:
					GameMetricsInterface.LogEvent("Manually Downloaded XAPK Package: " + message.String);
					break;
				case MessageType.ProductsRecieved:
					if(!forLevel)
					{
						InGamePurchasingInterface.ProductsRecieved(message.String);
					}
					break;
				case MessageType.ProductRequestError:
					if(!forLevel)
					{
						InGamePurchasingInterface.ProductRequestError(message.String);
					}
					break;
				// Completed transactions are passed on even when forLevel is true.
				case MessageType.TransactionComplete:
					InGamePurchasingInterface.TransactionComplete(message.String);
					break;
				case MessageType.TransactionCancelled:
					if(!forLevel)
					{
						InGamePurchasingInterface.TransactionCancelled(message.String);
					}
					break;
				case MessageType.TransactionFailed:
					if(!forLevel)
					{
						InGamePurchasingInterface.TransactionFailed(message.String);
					}
	                break;
				case MessageType.TransactionRemoved:
					if(!forLevel)
					{
						InGamePurchasingInterface.TransactionRemoved(message.String);
					}
					break;
				case MessageType.RecordTransaction:
					if(!forLevel)
					{
						InGamePurchasingInterface.RecordTransaction(message.String);
					}
					break;
				case MessageType.ApplicationMessage:
					LevelBase.TheLevelBase.RecordApplicationMessage(message.String);
					break;
				default:
					break;
			}
		}
	}
}
