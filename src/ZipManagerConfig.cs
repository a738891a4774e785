/*
 * Holds the version folder name inserted into the zip properties URL.
 */
using System;

public class ZipManagerConfig
{
    public const string Version = "1.1.12.unity4";
}
