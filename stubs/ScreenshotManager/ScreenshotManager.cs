// Stand-in for the ScreenshotManager plugin: Save writes the PNG as a new file in folder albumName under Application.persistentDataPath (the phone's gallery album).
using System.Collections;
using System.IO;
using UnityEngine;

public static class ScreenshotManager
{
	public static IEnumerator Save(string fileName, string albumName, bool callback, byte[] bytes)
	{
		string dir = Path.Combine(Application.persistentDataPath, albumName);
		Directory.CreateDirectory(dir);
		int n = 1;
		while (File.Exists(Path.Combine(dir, fileName + "_" + n + ".png"))) n++;
		File.WriteAllBytes(Path.Combine(dir, fileName + "_" + n + ".png"), bytes);
		yield return null;
	}
}
