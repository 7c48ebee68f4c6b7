/*
 * Represents one experience product with a fixed price string for each of four currencies. The
 * price shown follows the currency the Steam interface reports. The experience amount is read from
 * the digits in the product ID.
 */
using System.Text.RegularExpressions;

public class InGameProduct
{
	public InGameProduct()
	{
	}	
	public InGameProduct(string productName, string productDesc, string productCostUSD, string productCostGBP, string productCostEUR, string productCostRUB, string productID)
	{
		Name = productName;
		Desc = productDesc;
		CostUSD = productCostUSD;
		CostGBP = productCostGBP;
		CostEUR = productCostEUR;
		CostRUB = productCostRUB;
		ID = productID;
	}

	public string Name	{get; set;}
	public string Desc	{get; set;}
	public string CostUSD {get; private set;}
	public string CostGBP {get; private set;}
	public string CostEUR {get; private set;}
	public string CostRUB {get; private set;}
	/// <summary>
	/// Any currency other than GBP, EUR or RUB, including null, falls back to the USD price.
	/// </summary>
	public string Cost
	{
		get
		{
			string currency = SteamInterface.GetUserCurrency();
			if (currency == "GBP")
			{
				return CostGBP;
			}
			else if (currency == "EUR")
			{
				return CostEUR;
			}
			else if (currency == "RUB")
			{
				return CostRUB;
			}
			return CostUSD;
		}
	}
	public string ID	{get; set;}
	
	public static int ExperienceValue(string id)
	{
		// Splitting on every non-digit and joining the pieces keeps only the digits, so
		// "2000xp_test" becomes "2000" and returns 2000. An ID with no digits returns 0.
		string experienceValueString = string.Join(null, Regex.Split(id, @"[^\d]"));
		if (experienceValueString.Length > 0)
		{
			return int.Parse(experienceValueString);
		}
		return 0;
	}	
}
