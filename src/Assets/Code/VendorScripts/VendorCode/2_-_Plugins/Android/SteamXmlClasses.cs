/*
 * Describes, for XmlSerializer, the XML replies of the Steam microtransaction calls. Each reply
 * type maps a "response" root with "result" and "params" children, and the transaction replies add
 * "error". SteamInterface.WaitForRequest chooses the type from the purchase state, since all three
 * share the same root name. It then compares Result with "Failure".
 */
using System.Xml.Serialization;

/// <summary>
/// Read only when Result is "Failure"; if the element is absent the property stays null.
/// </summary>
public class ErrorParams
{
	[XmlElement("errorcode")]
    public string ErrorCode { get; set; }
	
	[XmlElement("errordesc")]
    public string ErrorDescription { get; set; }
}


public class UserInfoParams
{
	[XmlElement("state")]
    public string State { get; set; }
	
	[XmlElement("country")]
    public string Country { get; set; }
	
	/// <summary>
	/// Chooses which product price is charged and is sent as the transaction currency.
	/// </summary>
	[XmlElement("currency")]
    public string Currency { get; set; }
	
	[XmlElement("status")]
    public string Status { get; set; }
}

[XmlRoot("response")]
public class GetUserInfoResponse
{	
	[XmlElement("result")]
    public string Result { get; set; }
	
	[XmlElement("params")]
	public UserInfoParams UserInfoParams {get; set;}
}

public class InitTxnParams
{
	[XmlElement("orderid")]
    public string OrderID { get; set; }
	
	[XmlElement("transid")]
    public string TransactionID { get; set; }
}

[XmlRoot("response")]
public class InitTxnResponse
{	
	[XmlElement("result")]
    public string Result { get; set; }
	
	[XmlElement("params")]
	public InitTxnParams InitTxnParams {get; set;}
	
	[XmlElement("error")]
	public ErrorParams Error {get; set;}
}

public class FinaliseTxnParams
{
	[XmlElement("orderid")]
    public string OrderID { get; set; }
	
	[XmlElement("transid")]
    public string TransactionID { get; set; }
}

[XmlRoot("response")]
public class FinaliseTxnResponse
{	
	[XmlElement("result")]
    public string Result { get; set; }
	
	[XmlElement("params")]
	public FinaliseTxnParams FinaliseTxnParams {get; set;}
	
	[XmlElement("error")]
	public ErrorParams Error {get; set;}
}
