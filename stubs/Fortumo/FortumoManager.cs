// Stand-in for the Fortumo carrier billing plugin: the payment never goes through, so SubscriptionFail comes a frame or two after Subscribe.
using System;
using UnityEngine;

public class FortumoManager
{
	public static FortumoManager Instance { get; } = new FortumoManager();

	public Action SubscriptionSuccess;
	public Action SubscriptionFail;

	public bool IsSupported() => true;

	public void Subscribe()
	{
		Console.WriteLine("[device] fortumo payment dialog: not paid");
		EngineLoop.Later(2, () => SubscriptionFail?.Invoke());
	}
}
