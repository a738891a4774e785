/*
 * Bundle version folder used for the properties file and disabled mode.
 */
using UnityEngine;

public class BundlesManagerConfig
{
	public const string Version = "1.5.0.unity4.5";
}
