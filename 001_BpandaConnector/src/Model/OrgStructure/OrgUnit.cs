using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SOLNONEX.Innovator.Plugins.BpandaConnector.Model.OrgStructure
{
	/// <summary>
	/// The four id lists use field initializers, which run only when the object is constructed, so
	/// DataContractSerializer leaves lists missing from the input null.
	/// </summary>
	[DataContract]
	internal class OrgUnit : OrgElement
	{
		/// <summary>
		/// The unit type associated with this organizational unit
		/// </summary>
		[DataMember(Name = "type")]
		public string Type { get; set; }

		/// <summary>
		/// Indicate if the organizational unit is an internal or external company entity
		/// </summary>
		[DataMember(Name = "external")]
		public bool IsExternal { get; set; }

		/// <summary>
		/// The id of the parent organizational unit
		/// </summary>
		[DataMember(Name = "parentId")]
		public string ParentId { get; set; }

		/// <summary>
		/// The list of responsibles
		/// </summary>
		[DataMember(Name = "responsible")]
		public List<string> ListResponsible { get; set; } = [];

		/// <summary>
		/// The list of deputies
		/// </summary>
		[DataMember(Name = "deputy")]
		public List<string> ListDeputy { get; set; } = [];

		/// <summary>
		/// The list of members
		/// </summary>
		[DataMember(Name = "members")]
		public List<string> ListMember { get; set; } = [];

		/// <summary>
		/// The list of roles assigned to the organizational unit
		/// </summary>
		[DataMember(Name = "explicitRoleIds")]
		public List<string> ListRole { get; set; } = [];

		/// <summary>
		/// Type and ParentId stay null unless assigned; the base constructor sets the id, title and
		/// description.
		/// </summary>
		public OrgUnit(string id) : base(id)
		{
		}
	}
}
