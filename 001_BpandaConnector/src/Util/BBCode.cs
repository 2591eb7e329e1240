/*
 * Converts rich text between BBCode, WPF FlowDocument XAML and plain text. Each public method
 * returns null or empty input as it is and calls FlowDocUtils.IsFlowDocument to choose a path, so
 * XAML is never treated as BBCode tags. BBCode becomes plain text by string removal of tags, with
 * the working text held in a small struct passed by ref through every Remove call. FlowDocument
 * conversions parse the XAML and fall back to simpler extraction when parsing or export throws.
 * FlowToBBCodeText falls back to FlowToPlainText, and BBCodeToPlainText hands XAML input to
 * FlowToPlainText.
 */
using SOLNONEX.Innovator.Util.Document.BBCodeExport;
using SOLNONEX.Innovator.Util.Document;
using System.Text;
using SOLNONEX.Innovator.Util.Document.BBCodeImport;
using System.Windows.Documents;
using System.Windows.Markup;
using System;
using System.Security.Cryptography;
using System.Windows;
using SOLNONEX.Innovator.Util.ConfigurationFile;


namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
    /// <summary>
    /// This class helps with conversion between BBCode and FlowDocument
    /// </summary>
    class BBCode
    {
        /// <summary>
        /// Strips every exact open and close tag for value from b.result, and with alsoAttributes
        /// also opening tags that carry text after the name. The attribute pass cuts from the tag
        /// start through the next ']' and skips one character after the name. Example for "color":
        /// "[color=red]hi[/color]" first loses "[/color]". Then "[color" is found at 0, rest is the
        /// text from index 7, "red]hi", the bracket is at 3, and the result is "hi".
        /// </summary>
        private static void Remove(string value, ref p b, bool alsoAttributes = false)
        {
            //*** remove tag like [quote]value[quote/]
            string startTag = "[" + value + "]";
            string closeTag = "[/" + value + "]";
            b.result = b.result.Replace(startTag, "");
            b.result = b.result.Replace(closeTag, "");
            //*** remove likes like [quote author="..."]value[/quote]
            if (alsoAttributes)
            {
                string startAttritbuteTag = "[" + value;
                int pos = b.result.IndexOf(startAttritbuteTag);
                while (pos > -1)
                {
                    // Substring would throw if the start index ran past the end, so the loop stops
                    // when no character follows the tag name.
                    if (pos + startAttritbuteTag.Length + 1 > b.result.Length)
                        break;
                    string rest = b.result.Substring(pos + startAttritbuteTag.Length + 1);
                    int posCloseBracket = rest.IndexOf("]");
                    if (posCloseBracket > -1)
                    {
                        b.result = b.result.Substring(0, pos) + rest.Substring(posCloseBracket + 1);
                    }
                    else
                    {
                        // Without a closing bracket the same position would be found again
                        // forever, so the loop ends and leaves the rest of the text as it is.
                        break;
                    }
                    // The search restarts from the start because the string has just been
                    // shortened.
                    pos = b.result.IndexOf(startAttritbuteTag);
                }
            }

        }

        /// <summary>
        /// Converts formatted text (BBCode) to plain text
        /// </summary>
        /// <param name="bbcode">Formatted text (BBCode)</param>
        /// <returns>Plain text</returns>
        public static string BBCodeToPlainText(string bbcode)
        {
            // p is a struct, so its field must be assigned before b can be passed by ref.
            p b;
            b.result = bbcode;
            if (string.IsNullOrEmpty(b.result))
                return b.result;

            if (FlowDocUtils.IsFlowDocument(b.result))
                return FlowToPlainText(bbcode);

            // making plaintext from a BBCode string...
            // kind-of-strings (don't need to set color to me)
            Remove("b", ref b);
            Remove("i", ref b);
            Remove("u", ref b);
            Remove("s", ref b);
            Remove("*", ref b);
            // block elements 
            Remove("table", ref b);
            Remove("tr", ref b);
            Remove("td", ref b);
            Remove("ol", ref b);
            Remove("ul", ref b);
            Remove("li", ref b);
            // alignments (might be multidimensional in the future)
            Remove("center", ref b);
            Remove("justify", ref b);
            Remove("right", ref b);
            Remove("left", ref b);
            
            Remove("email", ref b);
            Remove("pre", ref b);

            // Bare open tags and closing tags are replaced first. The attribute pass then removes
            // forms such as "[url=...]" while keeping their inner text.
            Remove("color", ref b, true);
            Remove("spoiler", ref b, true);
            Remove("size", ref b, true);
            Remove("code", ref b, true);
            Remove("list", ref b, true);
            Remove("url", ref b, true);
            Remove("img", ref b, true);
            Remove("quote", ref b, true);
            Remove("metadata", ref b, true);

            // clear tags
            return b.result;
        }


        /// <summary>
        /// An empty input gives an empty FlowDocument with one Paragraph, built from the constant
        /// markup. XAML input is returned unchanged. Other text is converted by BBCodeImporter
        /// using Verdana and the configured global text size.
        /// </summary>
        public static string BBCodeToFlowText(string bbcode)
        {
            string result = bbcode;
            const string startFlow = "<FlowDocument xml:space=\"preserve\" " +
                                     "FontFamily=\"Verdana\" FontSize=\"14.6666666666667\" " +
                                     "PagePadding=\"5,0,5,0\" " +
                                     "AllowDrop=\"True\" " +
                                     "xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
                                     "<Paragraph " +
                                     "FontFamily=\"Verdana\" FontSize=\"14.6666666666667\" " +
                                     ">";
            const string endFlow = "</Paragraph></FlowDocument>";
            if (string.IsNullOrEmpty(result))
                return startFlow + endFlow;

            if (FlowDocUtils.IsFlowDocument(result))
                return result;

            string ff = "Verdana";
            string fs = SOLNONEX.Innovator.Util.ConfigurationFile.GlobalOptions.TextSize.ToString();
            string err;
            // The importer's error text is discarded, and the caller gets whatever string the
            // importer returns.
            result = BBCodeImporter.Convert(bbcode, ff, fs,out err);
            return result;
        }


        /// <summary>
        /// Text that is not XAML passes through unchanged. The first attempt repairs and parses the
        /// XAML and reads its text with RichTextPropertyGetter. If that throws, the document is
        /// parsed again and its full content range is read. If that also fails, the original XAML
        /// string is returned.
        /// </summary>
        public static string FlowToPlainText(string flowDocument)
        {
            if (string.IsNullOrEmpty(flowDocument))
            {
                return flowDocument;
            }

            if (!FlowDocUtils.IsFlowDocument(flowDocument))
            {
                return flowDocument;
            }


            try
            {
                var fl = new RichTextPropertyGetter((FlowDocument)XamlReader.Parse(FlowDocXML.Repair(flowDocument, true)));

                return fl.GetPlainText(true);
            }
            catch (Exception)
            {
            }

            // ParseXML is called outside the try, so an exception it throws reaches the caller.
            var d = FlowDocUtils.ParseXML(flowDocument);

            try
            {
                TextPointer startPointer = d.ContentStart;
                TextPointer endPointer = d.ContentEnd;
                var textRange = new TextRange(startPointer, endPointer);
                // TrimEnd drops trailing whitespace such as the break after the last paragraph.
                return textRange.Text.TrimEnd();
            }
            catch (Exception)
            {
                return flowDocument;
            }
        }

        /// <summary>
        /// Exports the parsed document to BBCode, removes empty justify pairs and trims the end.
        /// Any exception falls back to plain text, so the caller still gets readable text without
        /// formatting.
        /// </summary>
        public static string FlowToBBCodeText(string flowDocument)
        {
            if (string.IsNullOrEmpty(flowDocument))
            {
                return flowDocument;
            }

            if (!FlowDocUtils.IsFlowDocument(flowDocument))
            {
                return flowDocument;
            }

            try
            {
                var bbce = new BBCodeExporter(FlowDocUtils.ParseXML(flowDocument));
                return bbce.GetBBCode().Replace("[justify][/justify]", "").TrimEnd();
            }
            catch (Exception)
            {
                return FlowToPlainText(flowDocument);
            }
        }
        /// <summary>
        /// A mutable holder for the working string, passed by ref so each Remove call sees the
        /// replacements of the previous one.
        /// </summary>
        struct p
        {
            public string result;
        }
    }
}
