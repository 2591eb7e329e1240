/*
 * Walks every .svg file under the directory and its subfolders, removes each g element whose id is
 * "imageMapGroup", and saves the file in place; any file that throws while loading or saving is
 * skipped.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SOLNONEX.Innovator.Plugins.ProcessMapExport.BPanda.Graphic
{
    internal static class SvgCleaner
    {
        public static void RemoveImageMapGroups(string directoryPath)
        {
            foreach (string file in Directory.GetFiles(directoryPath, "*.svg", SearchOption.AllDirectories))
            {
                try
                {
                    XDocument svgDoc = XDocument.Load(file);
                    // Matching uses the root's default namespace, so prefixed g elements in other
                    // namespaces are not matched.
                    XNamespace svgNs = svgDoc.Root.GetDefaultNamespace();

                    // The matches are copied with ToList before removal because removing nodes
                    // while lazily enumerating Descendants would disturb the enumeration.
                    foreach (var g in svgDoc.Descendants(svgNs + "g")
                        .Where(e => (string)e.Attribute("id") == "imageMapGroup")
                        .ToList())
                    {
                        g.Remove();
                    }

                    svgDoc.Save(file);
                }
                catch (Exception)
                {
                    // Skip files that can't be processed
                }
            }
        }
    }
}
