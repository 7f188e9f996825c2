/// <summary>
/// Supplies fixed ad unit name strings as static properties, plus IronSourceError, which pairs an
/// integer code with a description.
/// </summary>
public static class IronSourceAdUnits {

	public static string REWARDED_VIDEO{
		get{ 
			return "rewardedvideo";
		}
	}

	public static string INTERSTITIAL{
		get{ 
			return "interstitial";
		}
	}

	public static string OFFERWALL{
		get{ 
			return "offerwall";
		}
	}

	public static string BANNER{
		get{ 
			return "banner";
		}
	}
}

public class IronSourceError{

	private string description;
	private int code;

	public IronSourceError(int errorCode, string errorDescription) {
		code = errorCode;
		description = errorDescription;
	}

	public int getErrorCode(){
		return code;
	}

	public string getDescription(){
		return description;
	}

	/// <summary>
	/// Returns the same field as getErrorCode.
	/// </summary>
	public int getCode () {
		return code;
	}

	/// <summary>
	/// For example, code 508 with description "x" gives "508 : x".
	/// </summary>
	public override string ToString () {
		return code + " : " + description;
	}
}
