/*
 * Turns text into an ArchiMateRelationshipKind, ignoring case, by looking it up in a table that is
 * built once by reflection when the class is first used. Null or blank text and text with no match
 * both give Unknown, so bad input never raises an exception here.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.ArchiMate
{
    public static class ArchiMateRelationshipKindParser
    {
        private static readonly IReadOnlyDictionary<string, ArchiMateRelationshipKind> Map = BuildMap();

        public static ArchiMateRelationshipKind Parse(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return ArchiMateRelationshipKind.Unknown;
            }

            return Map.TryGetValue(value, out var kind) ? kind : ArchiMateRelationshipKind.Unknown;
        }

        private static Dictionary<string, ArchiMateRelationshipKind> BuildMap()
        {
            // Each enum member is keyed by its name and, when it carries a non-blank EnumMember
            // value, by that value too. Plain assignment overwrites, so when two keys collide, the
            // field processed later wins.
            var result = new Dictionary<string, ArchiMateRelationshipKind>(StringComparer.OrdinalIgnoreCase);
            var t = typeof(ArchiMateRelationshipKind);

            // The public static fields of an enum type are its members, so the instance field that
            // holds the underlying value is not picked up.
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var kind = (ArchiMateRelationshipKind)f.GetValue(null);
                result[f.Name] = kind;

                var attr = f.GetCustomAttribute<EnumMemberAttribute>();
                if (!string.IsNullOrWhiteSpace(attr?.Value))
                {
                    result[attr.Value] = kind;
                }
            }

            return result;
        }
    }
}
