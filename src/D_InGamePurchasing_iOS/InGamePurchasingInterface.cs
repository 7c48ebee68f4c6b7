/*
 * Offers a fixed product table through the Steam interface and tracks one purchase at a time with
 * a shared static pending flag and a single stored callback. RequestProducts must run before
 * CanBuyProductsNow can return true or before ClosestProductForRequiredExperience can find
 * anything. BuyProduct sets the flag and stores the callback. The result later arrives through
 * TransactionComplete, TransactionCancelled, TransactionFailed or TransactionRemoved, and each of
 * these clears the flag. Only TransactionComplete credits experience to the profiles.
 */
using System.Collections.Generic;

public class InGamePurchasingInterface : AsynchronousInterface
{
	/// <summary>
	/// RequestProducts copies these entries into a new Products list and sorts it by the experience
	/// parsed from each ID, so the order here does not matter.
	/// </summary>
	private static readonly InGameProduct[] m_hardCodedProductList = new InGameProduct[6] {
		new InGameProduct("500 EXP", 	  "Increases your EXP by 500.", 	"USD 0.49", "GBP 0.29", "EUR 0.39", "RUB 15.99", "500xp_test"),
		new InGameProduct("2000 EXP",	  "Increases your EXP by 2000.", 	"USD 1.49", "GBP 0.99", "EUR 1.29", "RUB 49.99", "2000xp_test"),
		new InGameProduct("5000 EXP",	  "Increases your EXP by 5000.", 	"USD 2.99", "GBP 1.99", "EUR 2.49", "RUB 99.99", "5000xp_test"),
		new InGameProduct("10000 EXP",	  "Increases your EXP by 10000.", 	"USD 4.99", "GBP 2.99", "EUR 3.99", "RUB 164.99", "10000xp_test"),
		new InGameProduct("20000 EXP",	  "Increases your EXP by 20000.", 	"USD 7.49", "GBP 4.99", "EUR 5.99", "RUB 249.99", "20000xp_test"),
		new InGameProduct("30000 EXP",	  "Increases your EXP by 30000.", 	"USD 9.99", "GBP 6.99", "EUR 7.99", "RUB 329.99", "30000xp_test"),
	};

	public InGamePurchasingInterface()
	{
		SteamInterface.Initialise();
	}
	
	/// <summary>
	/// BuyProduct sets this flag. Every result handler, ProductRequestError, RemoveCallbacks and
	/// ResetTransaction clear it, and CanBuyProductsNow returns false while it is set.
	/// </summary>
	public static bool HasPendingTransaction { get; private set; }
	
	/// <summary>
	/// Stays null until RequestProducts runs, and every lookup here treats null as having no
	/// products.
	/// </summary>
	public static List<InGameProduct> Products {get; private set;}
	private static bool ConnectionAvailable
	{
		get { return SteamInterface.NetworkAvailable(); }
	}
	
	public override void RemoveCallbacks ()
	{
		HasPendingTransaction = false;
		TransactionResultCallback = null;
	}
	
	public static void ResetTransaction()
	{
		HasPendingTransaction = false;
		TransactionResultCallback = null;
	}
	
	/// <summary>
	/// Returns true only when payments are allowed, no purchase is pending, and RequestProducts has
	/// filled a non-empty list.
	/// </summary>
	public static bool CanBuyProductsNow()
	{
		bool result =    CanMakePayments() 
						&& !HasPendingTransaction 
						&& Products != null 
						&& Products.Count > 0;
		if (!result && Products != null)
		{
		}
		return result;
	}

	public static bool CanMakePayments()
	{
		return SteamInterface.CanMakePayments();
	}
	
	/// <summary>
	/// Rebuilds the list on each call, so repeated calls never duplicate entries. After sorting,
	/// 500xp_test is first and 30000xp_test is last.
	/// </summary>
	public static void RequestProducts()
	{
		Products = new List<InGameProduct>();
		for (int i = 0; i < m_hardCodedProductList.Length; ++i)
		{
			Products.Add(m_hardCodedProductList[i]);
		}
		Products.Sort(ProductSorter);
	}
	
	/// <summary>
	/// Chooses the smallest product that still covers the need. For 2500 required, 500 and 2000
	/// give negative differences and are skipped, and 5000 gives 2500 and beats the larger
	/// products. IDs without digits are ignored. The result is null when nothing covers the amount,
	/// for example 40000, or when Products is null.
	/// </summary>
	public static InGameProduct ClosestProductForRequiredExperience(int experienceRequired)
	{
		int closestExperienceDifferenceSoFar = int.MaxValue;
		InGameProduct closestProduct = null;

		if(Products != null)
		{
			foreach(InGameProduct product in Products)
			{
				int productExperienceValue = InGameProduct.ExperienceValue(product.ID);
				if(productExperienceValue > 0)
				{
					int difference = productExperienceValue - experienceRequired;
					if(difference >= 0 && difference < closestExperienceDifferenceSoFar)
					{
						closestExperienceDifferenceSoFar = difference;
						closestProduct = product;
					}
				}
			}
		}
		return closestProduct;
	}
	
	public delegate void OnTransactionResult(TransactionResult result, string description);
	private static OnTransactionResult TransactionResultCallback { get; set; }
	/// <summary>
	/// Stores the callback, replacing any earlier one, and marks a purchase pending before handing
	/// the ID string to Steam. The outcome comes later through a Transaction method, and this
	/// method returns true whatever happens.
	/// </summary>
	public static bool BuyProduct(string productsString, OnTransactionResult onResult)
	{
		TransactionResultCallback = onResult;
		HasPendingTransaction = true;
		SteamInterface.BuyProduct(productsString);
		return true;
	}
	
	public static void ProductRequestError(string errorString)
	{
		HasPendingTransaction = false;
	}
	
	private static InGameProduct ProductFromIdentifier(string id)
	{
		if (Products != null)
		{
			foreach (InGameProduct product in Products)
			{
				if (product.ID == id)
				{
					return product;
				}
			}
		}
		return null;
	}
	
	public static void TransactionComplete(string productIdentifier)
	{
		// The experience parsed from the ID is credited before the callback runs. The flag is
		// cleared only after the callback returns, and the callback itself stays stored until the
		// next BuyProduct or reset.
		ProfileManager.AddPurchasedExperienceToProfiles(productIdentifier, InGameProduct.ExperienceValue(productIdentifier));
		if (TransactionResultCallback != null)
		{
			TransactionResultCallback(TransactionResult.Completed, productIdentifier);
		}
		HasPendingTransaction = false;
	}
	
	public static void TransactionCancelled(string errorString)
	{
		if (TransactionResultCallback != null)
		{
			TransactionResultCallback(TransactionResult.Cancelled, errorString);
		}
		HasPendingTransaction = false;		
	}
	
	public static void TransactionFailed(string errorString)
	{
		if (TransactionResultCallback != null)
		{
			TransactionResultCallback(TransactionResult.Failed, errorString);
		}
		HasPendingTransaction = false;		
	}
	
	/// <summary>
	/// Clears the pending flag without invoking the stored callback.
	/// </summary>
	public static void TransactionRemoved(string productsString)
	{
		HasPendingTransaction = false;
	}
	
	/// <summary>
	/// Sorts in ascending order of parsed experience, so IDs without digits count as 0 and sort
	/// first.
	/// </summary>
	private static int ProductSorter(InGameProduct lhs, InGameProduct rhs)
	{		
		int lhsExperience = InGameProduct.ExperienceValue(lhs.ID);
		int rhsExperience = InGameProduct.ExperienceValue(rhs.ID);
		if (lhsExperience == rhsExperience) return 0;
		return lhsExperience < rhsExperience ? -1 : 1;
	}
	
	public static void ProductsRecieved(string productsString)
	{
	}
	
	public static void RecordTransaction(string productIdentifier)
	{
		// The check is on the active player profile, but the transaction is recorded on the
		// application profile.
		if (ProfileManager.ActivePlayerProfile != null)
        {
			ProfileManager.ApplicationProfile.RecordAppStoreTransaction(productIdentifier);
		}
	}
}
