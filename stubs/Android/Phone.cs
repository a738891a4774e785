// Stand-in for the Java side's common ways of answering: UnitySendMessage a frame or two later, and what the phone shows, printed as `[device] ...`.
using System;
using UnityEngine;

namespace Android
{
	static class Phone
	{
		internal static void Send(string objectName, string method, string arg = "") => EngineLoop.Later(2, () => GameObject.Find(objectName)?.SendMessage(method, arg));
		internal static void Show(string line) => Console.WriteLine("[device] " + line);
	}
}
