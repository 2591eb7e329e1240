using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	/// <summary>
	/// Wire names are case-sensitive: keep "biDirectional" and "nameToSource" exactly as written,
	/// even though the property names differ.
	/// </summary>
	[DataContract]
	internal class OrgTransition
	{
		/// <summary>
		/// The id of the transition
		/// </summary>
		[DataMember(Name = "id")]
		public string Id { get; set; }

		/// <summary>
		/// The name of the transition when displayed from the source unit
		/// </summary>
		[DataMember(Name = "nameFromSource")]
		public LocalizedString NameFromSource { get; set; }

		/// <summary>
		/// The name of the transition when displayed from the target unit
		/// </summary>
		[DataMember(Name = "nameToSource")]
		public LocalizedString NameToSource { get; set; }

		/// <summary>
		/// Indicate if the transition is bidirectional
		/// </summary>
		[DataMember(Name = "biDirectional")]
		public bool Bidirectional { get; set; }

		/// <summary>
		/// The list of transition members
		/// </summary>
		[DataMember(Name = "members")]
		public List<OrgTransitionMember> ListMember { get; set; }

		/// <summary>
		/// Both names and the member list start empty so a new transition can be filled without
		/// null checks.
		/// </summary>
		public OrgTransition()
		{
			NameFromSource = new LocalizedString();
			NameToSource = new LocalizedString();
			ListMember = [];
		}
	}
}
