/*
 * Defines the value types of properties together with their uppercase wire names, plus a parser
 * that maps a string back to a kind. Each enum member carries its wire name twice, as EnumMember
 * value and as JsonPropertyName, and the enum names a custom System.Text.Json converter.
 * ValueTypeKindParser builds one case-insensitive lookup from both the member names and their
 * EnumMember values when the type initializes. It answers any blank or unknown string with
 * Unknown.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [System.Text.Json.Serialization.JsonConverter(typeof(Util.JsonEnumMemberConverter<ValueTypeKind>))]
    public enum ValueTypeKind
    {
        [EnumMember(Value = "INTEGER")]
        [System.Text.Json.Serialization.JsonPropertyName("INTEGER")]
        Integer = 0,
        [EnumMember(Value = "NUMERIC")]
        [System.Text.Json.Serialization.JsonPropertyName("NUMERIC")]
        Numeric = 1,
        [EnumMember(Value = "TEXT")]
        [System.Text.Json.Serialization.JsonPropertyName("TEXT")]
        Text = 2,
        [EnumMember(Value = "FORMATTED_TEXT")]
        [System.Text.Json.Serialization.JsonPropertyName("FORMATTED_TEXT")]
        FormattedText = 3,
        [EnumMember(Value = "LOCALIZEDSTRING")]
        [System.Text.Json.Serialization.JsonPropertyName("LOCALIZEDSTRING")]
        LocalizedString = 4,
        [EnumMember(Value = "SINGLE_SELECT")]
        [System.Text.Json.Serialization.JsonPropertyName("SINGLE_SELECT")]
        SingleSelect = 5,
        [EnumMember(Value = "MULTI_SELECT")]
        [System.Text.Json.Serialization.JsonPropertyName("MULTI_SELECT")]
        MultiSelect = 6,
        [EnumMember(Value = "DATE")]
        [System.Text.Json.Serialization.JsonPropertyName("DATE")]
        Date = 7,
        [EnumMember(Value = "TIME")]
        [System.Text.Json.Serialization.JsonPropertyName("TIME")]
        Time = 8,
        [EnumMember(Value = "DATETIME")]
        [System.Text.Json.Serialization.JsonPropertyName("DATETIME")]
        DateTime = 9,
        [EnumMember(Value = "BOOLEAN")]
        [System.Text.Json.Serialization.JsonPropertyName("BOOLEAN")]
        Boolean = 10,
        [EnumMember(Value = "CURRENCY")]
        [System.Text.Json.Serialization.JsonPropertyName("CURRENCY")]
        Currency = 11,
        [EnumMember(Value = "PLACE")]
        [System.Text.Json.Serialization.JsonPropertyName("PLACE")]
        Place = 12,
        [EnumMember(Value = "LOCATION")]
        [System.Text.Json.Serialization.JsonPropertyName("LOCATION")]
        Location = 13,
        [EnumMember(Value = "UNKNOWN")]
        [System.Text.Json.Serialization.JsonPropertyName("UNKNOWN")]
        Unknown = 99
    }

    public static class ValueTypeKindParser
    {
        /// <summary>
        /// Built once by the static initializer and only read afterwards.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, ValueTypeKind> Map = BuildMap();

        /// <summary>
        /// Returns Unknown for null, empty or whitespace-only input and for any string that has no
        /// entry.
        /// </summary>
        public static ValueTypeKind Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return ValueTypeKind.Unknown;
            }

            // The lookup ignores case, so 'single_select', 'SINGLE_SELECT' and 'SingleSelect' all
            // give SingleSelect, while 'Single Select' gives Unknown.
            return Map.TryGetValue(value, out var kind) ? kind : ValueTypeKind.Unknown;
        }

        private static Dictionary<string, ValueTypeKind> BuildMap()
        {
            // OrdinalIgnoreCase makes pairs such as 'Text' and 'TEXT' a single key. The indexer
            // assignments below therefore overwrite such entries with the same kind, where Add
            // would throw on the duplicate.
            var map = new Dictionary<string, ValueTypeKind>(StringComparer.OrdinalIgnoreCase);

            // Nimmt automatisch auch den EnumMember(Value="...") mit auf
            foreach (var field in typeof(ValueTypeKind).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                // Reading a static enum field needs no instance, hence the null argument.
                var kind = (ValueTypeKind)field.GetValue(null)!;

                // Immer: Name raw akzeptieren (z.B. "SingleSelect")
                map[field.Name] = kind;

                // Wenn du den Namen des Enum-Members im EnumMember hast,
                // nutze exakt diesen String als JSON-Wert.
                var em = field.GetCustomAttribute<EnumMemberAttribute>();
                if (!string.IsNullOrWhiteSpace(em?.Value))
                    map[em.Value] = kind;
            }

            return map;
        }
    }
}
