using System.Collections.Generic;
using System.Runtime.Serialization;
using SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Risk;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.Competence
{
	/// <summary>
	/// Serialized under the wire name "key" for the id, unlike the org structure types, which use
	/// "id"; keep the name exact.
	/// </summary>
	[DataContract]
    internal class Competence
	{
		/// <summary>
		/// The id of this competence
		/// </summary>
		[DataMember(Name = "key")]
		public string Id { get; set; }

		/// <summary>
		/// The title of this competence
		/// </summary>
		[DataMember(Name = "title")]
		public LocalizedString Title { get; set; }

		/// <summary>
		/// The list of applied roles and organizational units
		/// </summary>
		[DataMember(Name = "resources")]
		public List<Resource> ListResource { get; set; } = [];
	}
}
