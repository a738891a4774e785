// Stand-in for the Flurry analytics agent: each session start or end prints one line `[analytics] flurry NAME {k: v}`.
using System;

public class FlurryAgent
{
	string _apiKey;

	public void StartSession(string apiKey)
	{
		_apiKey = apiKey;
		Console.WriteLine("[analytics] flurry onStartSession {apiKey: " + apiKey + "}");
	}

	public void EndSession() => Console.WriteLine("[analytics] flurry onEndSession {apiKey: " + _apiKey + "}");
}
