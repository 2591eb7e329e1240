/*
 * Risk event whose serialized 'type' is fixed to CHANCE by overriding the base Type property.
 */
using Microsoft.Win32;
using System;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk
{
    [DataContract]
    internal class Chance : Event
    {
        [DataMember(Name = "type")]
        public override string Type { get; set; } = "CHANCE";
    }
}
