/*
 * Turns device traits (screen height, system memory and GPU name) into asset-name suffixes, folder
 * names and feature switches. Each enum value and each resolution level is an index into a
 * parallel static array, so enum order, array order and array length must stay in step.
 * GetResolutionLevel sorts the current screen height into level 0, 1 or 2, and the thumb, bundle,
 * video and embedded-thumb lookups all index their arrays with that level. Two results are stored
 * in PlayerPrefs, so later calls reuse what the first call decided.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.BravaVo
{
	public class PortabilityConstraints
	{
		public enum TextureCompression
		{
			None 	= 0,
			ATC		= 1,
			DXT		= 2,
			PVRTC	= 3,
			ETC		= 4,
			Alpha8	= 5
		}

		public enum TextureQuality
		{
			Normal	= 0,
			Half	= 1,
			Quarter	= 2
		}

		/// <summary>
		/// Indexed by the TextureCompression value: PVRTC (3) picks "_pvrtc". An enum member added
		/// without a matching entry here throws IndexOutOfRangeException.
		/// </summary>
		private static string[] _textureCompressionSuffixes = new string[]{ "", "_atc", "_dxt", "_pvrtc", "_etc", "_a8" };
		private static string[] _atlasTextureQualitySuffixes = new string[]{ "Normal", "Half", "Quarter" };
		private static string[] _textureQualitySuffixes = new string[]{ "", "_half", "_quarter" };
		/// <summary>
		/// Parallel to TextureQuality, so Half (1) gives a scale of 0.5.
		/// </summary>
		private static float[] _textureQualityScales = new float[]{ 1.0f, 0.5f, 0.25f };

		/// <summary>
		/// Height thresholds in descending order. GetResolutionLevel returns the first one the
		/// height reaches, so the order sets the level.
		/// </summary>
		private static int[] _resolutionRanges = new int[]{ 768, 480 };
		/// <summary>
		/// This array and the three suffix arrays below are indexed by GetResolutionLevel, which
		/// returns 0 to 2. Each therefore needs one more entry than _resolutionRanges has.
		/// </summary>
		private static string[] _embeddedThumbsResolutionFolders = new string[]{ "Normal", "Half", "Quarter" };
		private static string[] _thumbResolutionSuffixes = new string[]{ "", "_iPad", "_iPhone" };
		private static string[] _bundleResolutionSuffixes = new string[]{ "", "_half", "_quarter" };
		private static string[] _learnToDrawVideoQualitySuffixes = new string[]{ "", "_half", "_quarter" };

		/// <summary>
		/// Both limits are compared with SystemInfo.systemMemorySize, which Unity reports in
		/// megabytes.
		/// </summary>
		private const int MinMemoryForPlayOtherMP3 = 256; // 256MB limit
		private const int MinMemoryToUseEmptyScene = 1024; // 1024MB limit

		/// <summary>
		/// The constructor is private because the class is used only through its static members.
		/// </summary>
		private PortabilityConstraints(){}

		public static string GetTextureCompressionSuffix(TextureCompression compression)
		{
			return _textureCompressionSuffixes[(int)compression];
		}

		public static string GetAtlasTextureQualitySuffix(TextureQuality quality)
		{
			return _atlasTextureQualitySuffixes[(int)quality];
		}

		public static string GetTextureQualitySuffix(TextureQuality quality)
		{
			return _textureQualitySuffixes[(int)quality];
		}

		public static float GetTextureQualityScale(TextureQuality quality)
		{
			return _textureQualityScales[(int)quality];
		}

		public static void ShowGraphicCardInfo()
		{
			Debug.Log("SystemInfo.graphicsDeviceID: " +
				 SystemInfo.graphicsDeviceID);
			Debug.Log("SystemInfo.graphicsDeviceName: " +
				 SystemInfo.graphicsDeviceName);
			Debug.Log("SystemInfo.graphicsDeviceVendor: " +
				 SystemInfo.graphicsDeviceVendor);
			Debug.Log("SystemInfo.graphicsDeviceVendorID: " +
				 SystemInfo.graphicsDeviceVendorID);
			Debug.Log("SystemInfo.graphicsDeviceVersion: " +
				 SystemInfo.graphicsDeviceVersion);
			Debug.Log("SystemInfo.graphicsMemorySize: " +
				 SystemInfo.graphicsMemorySize);
			Debug.Log("SystemInfo.graphicsPixelFillrate: " +
				 SystemInfo.graphicsPixelFillrate);
			Debug.Log("SystemInfo.graphicsShaderLevel: " +
				 SystemInfo.graphicsShaderLevel);
			Debug.Log("Screen resulution: " +
				Screen.currentResolution.width + "x" + Screen.currentResolution.height);
		}

		public static bool CanIExecuteWhistle()
		{
			// The check is strict, so a device that reports exactly 256 MB returns false.
			return SystemInfo.systemMemorySize > MinMemoryForPlayOtherMP3;
		}

		public static bool UseEmptyScene()
		{
			// The check is inclusive, so a device that reports exactly 1024 MB uses the empty
			// scene.
			return SystemInfo.systemMemorySize <= MinMemoryToUseEmptyScene;
		}

		public static string GetThumbResolutionSuffix() {
			return _thumbResolutionSuffixes[GetResolutionLevel()];
		}

		public static string GetLearnToDrawVideoResolutionSuffix() {
			return _learnToDrawVideoQualitySuffixes[GetResolutionLevel()];
		}

		public static string GetBundleResolutionSuffix() {
			return _bundleResolutionSuffixes[GetResolutionLevel()];
		}

		public static string GetEmbeddedThumbsResolutionFolder() {
			return _embeddedThumbsResolutionFolders[GetResolutionLevel()];
		}

		/// <summary>
		/// Returns the index of the first threshold the height reaches, or 2 when it reaches none.
		/// For example, 800 gives 0, 600 gives 1 and 320 gives 2, so a lower level means a larger
		/// screen.
		/// </summary>
		public static int GetResolutionLevel() {
			int i = 0;
			for (; i < _resolutionRanges.Length; i++) {
				if (Screen.currentResolution.height >= _resolutionRanges[i]) {
					return i;
				}
			}

			return i;
		}

		/// <summary>
		/// Counts the opposite way to GetResolutionLevel: 1 is the smallest screen and 3 the
		/// largest. Boundaries are inclusive on the lower band, so 480 gives 1, 768 gives 2 and 769
		/// gives 3, while GetResolutionLevel puts 768 in its top level.
		/// </summary>
		public static int DeviceResolutionLevel() {
			if (Screen.currentResolution.height <= 480) {
				return 1; //half resolution
			} else if (Screen.currentResolution.height <= 768) {
				return 2;
			}
			return 3; //full resolution
		}

		/// <summary>
		/// Matches substrings of the lowercased GPU name, checked in this order, and the first
		/// match wins. A name that matches nothing gets the None suffix, which is the empty entry.
		/// </summary>
		public static string GetTextureCompressionSuffix()
		{
			string deviceName = SystemInfo.graphicsDeviceName;
			if (deviceName.ToLower().Contains("sgx"))
			{
				return PortabilityConstraints.GetTextureCompressionSuffix(PortabilityConstraints.TextureCompression.PVRTC);
			}
			if (deviceName.ToLower().Contains("adreno"))
			{
				return PortabilityConstraints.GetTextureCompressionSuffix(PortabilityConstraints.TextureCompression.ATC);
			}
			if (deviceName.ToLower().Contains("tegra") || deviceName.ToLower().Contains("geforce"))
			{
				return PortabilityConstraints.GetTextureCompressionSuffix(PortabilityConstraints.TextureCompression.DXT);
			}

			return PortabilityConstraints.GetTextureCompressionSuffix(PortabilityConstraints.TextureCompression.None);
		}

		public static void SendDeviceInformation() {

			// A PlayerPrefs flag limits the event to one send. Once the flag is set to 1, later
			// calls do nothing, and Save writes the flag to storage right away.
			if (PlayerPrefs.GetInt ("DeviceInfoSent", 0) == 0) {
				Dictionary<string, string> info = new Dictionary<string, string>();
				info.Add("DeviceModel", SystemInfo.deviceModel);
				info.Add("DeviceName", SystemInfo.deviceName);
				info.Add("GPU", SystemInfo.graphicsDeviceName);
				info.Add("Resolution", string.Format("{0}x{1}", Screen.currentResolution.width, Screen.currentResolution.height));
				AnalyticsManager.Instance.LogEvent("DeviceInfo", info, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO, true);

				PlayerPrefs.SetInt ("DeviceInfoSent", 1);
				PlayerPrefs.Save ();
			}
		}

		public static bool UseHighResolutionVideos ()
		{
			// The stored value has three states: -1 means not yet decided, 1 means high quality
			// and 0 means low.
			int storedSetting = PlayerPrefs.GetInt ("UseHighQualityVideos", -1);

			// Only the first call looks at the screen. Its result is stored, so later calls return
			// the stored choice even if the resolution changes.
			if (storedSetting == -1) {
				if (DeviceResolutionLevel () == 3) {
					//full resolution device - use high resolution videos
					PlayerPrefs.SetInt ("UseHighQualityVideos", 1);
					PlayerPrefs.Save ();
					return true;
				} else {
					//not a full resolution device - doesn't use high resolution videos
					PlayerPrefs.SetInt ("UseHighQualityVideos", 0);
					PlayerPrefs.Save ();
					return false;
				}
			}
			return (storedSetting == 1);
		}
	}
}
