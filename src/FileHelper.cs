/*
 * Static file helpers for the download code: delete if present, rename that overwrites the target,
 * extension swap, file name from a URL, and a CRC32 of a file on disk.
 */
using System;
using System.IO;

using ICSharpCode.SharpZipLib.Checksum; 

public class FileHelper 
{
	public static void DeleteFile(string filePath)
	{
		if(File.Exists(filePath))
		{
			File.Delete(filePath);
		}
	}

	public static void RenameFile(string filePath, string newFilePath)
	{
		// The target is removed first because File.Move throws when the destination exists.
		DeleteFile(newFilePath);
		File.Move(filePath, newFilePath);
	}

	public static string ReplaceExtension(string path, string newExtension)
	{
		// A dot at index 0 is ignored: "clip.mp4" gives "clip.srt", while ".mp4" or "clip" gives
		// an empty string.
		var position = path.LastIndexOf(".");
		if (position > 0)
		{
			return path.Substring(0, position) + newExtension;
		}
		return string.Empty;
	}

	public static string GetFileNameFromURL(string url)
	{
		return Path.GetFileName(new Uri(url).AbsolutePath);
	}

	public static long GenerateCRC32(string filePath)
	{
		var crc = new Crc32();
		if (File.Exists(filePath)) 
		{
			using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read)) 
			{
				byte[] buffer = new byte[ 4096 ];
				int bytesRead;
				while ((bytesRead = fs.Read(buffer,0,buffer.Length)) > 0)
				{
					crc.Update(new ArraySegment<byte>(buffer, 0, bytesRead));
				}
			}
		}
		else 
		{
			UnityEngine.Debug.LogError("File not found at " + filePath);
		}

		return crc.Value;
	}
}
