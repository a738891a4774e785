using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Syvelix.BravaVo
{
	public static class IOUtils
	{
		// Unpacks every entry of the zip into the folder, overwriting older files. Runs on
		// ZipExtractor's thread, so it reports failure instead of throwing.
		public static bool Extract(string zipPath, string folder)
		{
			try
			{
				Directory.CreateDirectory(folder);
				ZipFile.ExtractToDirectory(zipPath, folder, true);
				return true;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("Zip extraction failed: " + e.Message);
				return false;
			}
		}

		// Gzip data (it starts with 1F 8B) is inflated; anything else is read as UTF-8, without
		// any zero bytes that end it.
		public static string DecompressJsonIfNeeded(byte[] bytes)
		{
			bool gzip = bytes.Length > 1 && bytes[0] == 0x1F && bytes[1] == 0x8B;
			int length = bytes.Length;
			while (!gzip && length > 0 && bytes[length - 1] == 0)
			{
				length--;
			}
			Stream stream = new MemoryStream(bytes, 0, length);
			using (StreamReader reader = new StreamReader(gzip ? new GZipStream(stream, CompressionMode.Decompress) : stream, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		public static string GetFileContent(string path)
		{
			return File.Exists(path) ? File.ReadAllText(path, Encoding.UTF8) : null;
		}
	}
}
