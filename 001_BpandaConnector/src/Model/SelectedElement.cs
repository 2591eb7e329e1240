/*
 * Serializable result entry whose id is derived from the element's id according to its type. For
 * PROCESS, a business identifier may replace the id, subject to a character check. ORG_UNIT ids
 * get an underscore prefix, and every other type keeps the id unchanged.
 */
using SOLNONEX.Innovator.Plugins.BpandaConnector.Util;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model
{
    [DataContract]
    internal class SelectedElement
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "type")]
        internal string Type { get; set; }

        public SelectedElement(string name, string id, string type, string businessIdentifier, bool useUuid)
        {
            Name = name;
            Id = id;
            // Trace for PROCESS without useUuid, with identifier X (36 chars) + '|' + 'P-100': if
            // X equals id, the result is 'P-100'; if X differs, the id stays as passed. A longer
            // identifier without '|' at position 36, or any identifier up to 36 chars, is used
            // whole. An empty identifier gives '_' + id.
            if (string.Equals(type, "PROCESS"))
            {
                bool isIdValid;
                if (!useUuid)
                {
                    if (!string.IsNullOrEmpty(businessIdentifier))
                    {
                        if (businessIdentifier.Length > 36)
                        {
                            var firstPartOfIdentifier = businessIdentifier.Substring(0, 36);

                            if (businessIdentifier.Substring(36, 1).Equals("|"))
                            {
                                var lastPart = businessIdentifier.Substring(37);
                                if (firstPartOfIdentifier.Equals(id))
                                {
                                    Id = lastPart;
                                }
                            }
                            else
                            {
                                Id = businessIdentifier;
                            }
                        }
                        else
                        {
                            Id = businessIdentifier;
                        }
                    }
                    else
                    {
                        Id = "_" + id;
                    }
                }
                else
                {
                    // With UUIDs in use, the result is '_' + id, which still passes through the
                    // check below.
                    Id = "_" + id;
                }

                // check if the id is valid:
                // - not null
                // - first character is a letter or an underscore
                // - all the characters are either a digit, a letter, a dash, or an underscore
                if (isIdValid = !string.IsNullOrEmpty(Id) && ('_' == Id[0] || (Id[0] > '@' && Id[0] < '[') || (Id[0] > '`' && Id[0] < '{')))
                {
                    foreach (var c in Id)
                    {
                        if (!isIdValid)
                        {
                            break;
                        }
                        isIdValid = isIdValid && (c == '-' || c == '_' || (c > '/' && c < ':') || (c > '@' && c < '[') || (c > '`' && c < '{'));
                    }
                }

                if (!isIdValid)
                {
                    // Any failed check falls back to '_' + id. For example, identifier '1-Proc'
                    // with id 'abc' gives '_abc'; this fallback is not checked again.
                    Id = "_" + id;
                }
            }
            else if (string.Equals(type, "ORG_UNIT"))
            {
                // Org units and roles get the underscore prefix whatever the value of useUuid.
                Id = "_" + Id;
            }
            Type = type;
        }
    }
}
