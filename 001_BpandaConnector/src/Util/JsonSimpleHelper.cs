/*
 * Pretty-prints a JSON string in one pass by inserting line breaks and four-space indentation
 * around brackets and commas that lie outside string literals.
 */
using System.Linq;
using System.Text;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
  public class JsonSimpleHelper
  {
    /// <summary>
    ///   Indent 4 spaces
    /// </summary>
    private const string INDENT_STRING = "    ";

    /// <summary>
    ///   format Json
    /// </summary>
    /// <param name="str">json string</param>
    /// <returns>formated string </returns>
    public static string FormatJson(string str)
    {
      int indent = 0;
      // While inside a quoted string, brackets, commas and colons are copied without any added
      // breaks or spaces.
      bool quoted = false;
      StringBuilder sb = new StringBuilder();

      for (int i = 0; i < str.Length; ++i) {
        char ch = str[i];
        switch (ch) {
          case '{':
          case '[':
            sb.Append(ch);
            if (!quoted) {
              sb.AppendLine();
              foreach (int _ in Enumerable.Range(0, ++indent)) sb.Append(INDENT_STRING);
            };
            break;
          case '}':
          case ']':
            if (!quoted) {
              sb.AppendLine();
              foreach (int _ in Enumerable.Range(0, --indent)) sb.Append(INDENT_STRING);
            };
            sb.Append(ch);
            break;
          case '"':
            sb.Append(ch);
            bool escaped = false;
            int index = i;
            while (index > 0 && str[--index] == '\\') escaped = !escaped;
            if (!escaped) quoted = !quoted;
            break;
          case ',':
            sb.Append(ch);
            if (!quoted) {
              sb.AppendLine();
              foreach (int _ in Enumerable.Range(0, indent)) sb.Append(INDENT_STRING);
            };
            break;
          case ':':
            sb.Append(ch);
            if (!quoted) sb.Append(" ");
            break;
          default:
            // Existing whitespace is copied through, so input that is already indented keeps its
            // old spaces after the new indentation.
            sb.Append(ch);
            break;
        };
      };

      return sb.ToString();
    }
  }
}
