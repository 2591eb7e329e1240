/*
 * Maps the members of an enum to JSON strings and back, using each member's EnumMember value when
 * present and its field name otherwise. The constructor builds both lookup tables once by
 * reflection, and Read and Write only consult them.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Util
{
  /// <summary>
  /// System.Text.Json doesn't care about [EnumMember(Value = "...")]. This converter does.
  /// </summary>
  public sealed class JsonEnumMemberConverter<TEnum> : JsonConverter<TEnum> where TEnum : struct, System.Enum
  {
    private readonly Dictionary<TEnum, string> _toString;
    private readonly Dictionary<string, TEnum> _fromString;

    public JsonEnumMemberConverter()
    {
      _toString = new Dictionary<TEnum, string>();
      // Names are matched case-insensitively on read, so "Foo" and "foo" resolve to the same
      // member; if two members share a name, the later field in reflection order wins.
      _fromString = new Dictionary<string, TEnum>(System.StringComparer.OrdinalIgnoreCase);

      foreach (FieldInfo field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
      {
        TEnum value = (TEnum)field.GetValue(null)!;

        // EnumMember-Attribut prüfen
        EnumMemberAttribute? attribute = field.GetCustomAttribute<EnumMemberAttribute>();
        string name = attribute?.Value ?? field.Name;

        _toString[value] = name;
        _fromString[name] = value;
      }
    }

    public override TEnum Read(
        ref Utf8JsonReader reader,
        System.Type typeToConvert,
        JsonSerializerOptions options)
    {
      if (reader.TokenType != JsonTokenType.String)
      {
        // Numbers, nulls and other non-string tokens yield default(TEnum), the zero value, instead
        // of throwing; unknown names below do the same.
        return default;
      }

      string? value = reader.GetString();
      return (value != null && _fromString.TryGetValue(value, out TEnum result) ? result : default)!;
    }

    public override void Write(
        Utf8JsonWriter writer,
        TEnum value,
        JsonSerializerOptions options)
    {
      if (_toString.TryGetValue(value, out string? str))
      {
        writer.WriteStringValue(str);
      }
      else
      {
        // Values with no declared field, such as combined flags or casts of undeclared numbers,
        // fall back to Enum.ToString.
        writer.WriteStringValue(value.ToString());
      }
    }
  }
}
