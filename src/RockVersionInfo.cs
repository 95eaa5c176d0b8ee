/*
 * Compile-time constants that describe the build: version strings, product metadata, configuration
 * labels and feature flags. Because they are const, they are copied into calling assemblies when
 * those compile, so changing them needs a rebuild of the callers too.
 */
using System.Reflection;

/// <summary>
/// Contains info about Rock framework assembly.
/// </summary>
public class RockVersionInfo
{
    public const string AssemblyVersion = "1.0.0.0";
    public const string AssemblyFileVersion = "1.0.0.0";
    public const string Product = "Rock.Unity framework";
    public const string Company = "ValneTia";
    public const string Trademark = "";
    public const string Copyright = "Copyright © 2017";
    public const string Culture = "";

    public const string Configuration = "Release, MONO: NetStandard20";
    public const string ConfigurationBasic = "Release, MONO: NetStandard20";
    public const string ConfigurationMisc = "";

    /// <summary>
    /// All the feature flags are off for this build.
    /// </summary>
    public const bool PreReleaseBuild = false;
    public const bool Editor = false;
    public const bool Assertions = false;
    public const bool Ads = false;
    public const bool Analytics = false;

    public const string BuildType = "Release";
    public const string Scripting = "MONO";
    public const string NetApi = "NetStandard20";
}
