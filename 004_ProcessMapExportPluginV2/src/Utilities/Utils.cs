/*
 * Formats dates as UTC timestamps and builds WPF pack URIs for images embedded in the plugin's
 * assembly.
 */
using System;
using System.Windows.Media.Imaging;
using SOLNONEX.Innovator.ApplicationFramework.Public;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.Utilities;

public static class Utils
{
    private static readonly string PLUGIN_IDENTIFIER = FrameworkManager.GetIdentifier(typeof(ProcessMapExportComponent));

    public static string ConvertDateTimeToDcTime(DateTime dt)
    {
        // The sortable "s" pattern has no offset, so Z is appended after converting; for example,
        // 14:30 local time at UTC+2 gives 12:30:00 followed by Z.
        return dt.ToUniversalTime().ToString("s") + "Z";
    }
    public static BitmapImage GetBitmapImage(string imageName)
    {
        return new BitmapImage(new Uri(GetIcon(imageName)));
    }

    public static string GetIcon(string imageName)
    {
        return "pack://application:,,,/" + PLUGIN_IDENTIFIER + ";component/images/" + imageName;
    }
}
