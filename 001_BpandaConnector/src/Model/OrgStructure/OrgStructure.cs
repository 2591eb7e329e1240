using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	/// <summary>
	/// Title here is a plain string, unlike the localized titles of its elements.
	/// </summary>
	[DataContract]
	internal class OrgStructure
	{
		/// <summary>
		/// The title of the organizational structure
		/// </summary>
		[DataMember(Name = "title")]
		public string Title { get; set; }

		/// <summary>
		/// The list of organizational units
		/// </summary>
		[DataMember(Name = "units")]
		public List<OrgUnit> ListUnit { get; set; }

		/// <summary>
		/// The list of unit types
		/// </summary>
		[DataMember(Name = "types")]
		public List<ElementType> ListType { get; set; }

		/// <summary>
		/// The list of transitions
		/// </summary>
		[DataMember(Name = "transitions")]
		public List<OrgTransition> ListTransition { get; set; }

		/// <summary>
		/// The list of roles
		/// </summary>
		[DataMember(Name = "roles")]
		public List<OrgRole> ListRole { get; set; }

		/// <summary>
		/// The list of role types
		/// </summary>
		[DataMember(Name = "roletypes")]
		public List<ElementType> ListRoleType { get; set; }

		/// <summary>
		/// All lists start empty so building a structure needs no null checks;
		/// DataContractSerializer skips constructors, so deserialized lists may still be null.
		/// </summary>
		public OrgStructure()
		{
			ListUnit = [];
			ListType = [];
			ListTransition = [];
			ListRole = [];
			ListRoleType = [];
		}
	}
}
