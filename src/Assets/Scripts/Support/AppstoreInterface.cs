/*
 * Store queries report no network and no payments, and the remaining calls do nothing.
 */
#region Using Statements
using UnityEngine;
#endregion

public class AppstoreInterface
{
	public static bool NetworkAvailable()
	{
		return false;
	}

	public static void Initialise()
	{
	}

	public static bool CanMakePayments()
	{
		return false;
	}

	public static void RequestProducts()
	{
	}

	public static void BuyProduct(string productsString)
	{
	}
}
