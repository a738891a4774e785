// Where the subscription offer came from, for analytics: "Init" (the app's own offers) unless a
// screen says otherwise; it goes back to "Init" once the offer is done with.
public static class SubscriptionUtils
{
	private const string DefaultOrigin = "Init";

	private static string _origin = DefaultOrigin;

	public static string Origin
	{
		get { return _origin; }
		set { _origin = value ?? DefaultOrigin; }
	}

	public static void ResetOrigin()
	{
		_origin = DefaultOrigin;
	}
}
