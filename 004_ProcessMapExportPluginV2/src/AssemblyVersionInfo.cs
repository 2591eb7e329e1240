/*
 * Holds the plugin's version numbers as constants and builds two dotted strings from them:
 * ShortInfo gives major.minor, here 16.1, and Info adds the patch level, here 16.1.1.
 */
using System;

internal static class AssemblyVersionInfo
{
    public const Int32 MAJOR_VERSION =  16;
    public const Int32 MINOR_VERSION =  1;
    public const Int32 PATCH_LEVEL =  1;
    public const Int32 BUGFIX_LEVEL =  0;

    public const String BUILD_NAME   = "16.1"; // empty string "" for no build suffix like "-rc3"

    public static readonly String ShortInfo = String.Format("{0}.{1}", MAJOR_VERSION, MINOR_VERSION);
    public static readonly String Info = String.Format("{0}.{1}.{2}", MAJOR_VERSION, MINOR_VERSION, PATCH_LEVEL);
    public static readonly String ProductName = "Innovator 16.1";
}
